// Sandbox scenes for the components that only scenes and prefabs hold: the capture point (Army_Swap), a trigger
// volume, steering movement, a spring, the sniper line and obstacles. Each holds its components with the fields
// the inspector would set, a HUD with the sticks it answers (a HUDJoysticksRegion, as in the arena) and texts that
// show the component's state. The player's soldier is a stand-in (SandboxWalker, SandboxShooter): the game's own
// soldier needs its controller, GameManager and the whole match.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Weapons;
using SteeringBehaviour;
using static SceneKit;

public static class ComponentScenes {
    public static bool TryBuild(string sceneName) {
        switch (sceneName) {
            case "Sandbox_Capture": Capture(); return true;
            case "Sandbox_Volume": Volume(); return true;
            case "Sandbox_Steering": Steering(); return true;
            case "Sandbox_Spring": Spring(); return true;
            case "Sandbox_Sniper": Sniper(); return true;
            case "Sandbox_Obstacle": Obstacle(); return true;
        }
        return false;
    }

    static Transform hud;

    // The HUD: the sticks and fire button asked for (the others hidden), and the readout texts below.
    static HUDJoysticksRegion Hud(bool move, bool aim, bool fire) {
        hud = Make("HUD").transform;
        var region = Make<HUDJoysticksRegion>("JoysticksRegion", hud);
        Set(region, "etcJoyMove", Shown(Make<ETCJoystick>("JoyMove", region.transform), move));
        Set(region, "etcJoyRotate", Shown(Make<ETCJoystick>("JoyRotate", region.transform), aim));
        Set(region, "etcJoyBtnFire", Shown(Make<ETCButton>("BtnFire", region.transform), fire));
        return region;
    }

    static T Shown<T>(T control, bool shown) where T : Component {
        control.gameObject.SetActive(shown);
        return control;
    }

    static ETCJoystick Stick(HUDJoysticksRegion region, string field) {
        return (ETCJoystick)Get(region, field);
    }

    static void Readout(string name, Func<string> read) {
        Make<SandboxReadout>(name, hud).Read = read;
    }

    public static string At(Vector3 p) {
        return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", p.x, p.z);
    }

    // A soldier-like actor of a team, walked by a HUD stick.
    static AActor Soldier(string name, float x, int team, Color color, ETCJoystick stick) {
        var actor = Make<AActor>(name);
        actor.gameObject.layer = Layers.Pawn;
        actor.transform.position = new Vector3(x, 0f, 0f);
        actor.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1f, 0.8f);
        var walker = actor.gameObject.AddComponent<SandboxWalker>();
        walker.TeamID = team;
        walker.TeamColor = color;
        walker.Bind(stick);
        return actor;
    }

    // The point at the origin (trigger radius 2) with its two influence sliders on the HUD; the soldier of team 0
    // at x 4 walks with the aim stick, the two of team 1 at x -4 (z 0 and z 2.5) with the move stick.
    static void Capture() {
        var region = Hud(true, true, false);
        var point = Make<Capture_Flag>("CapturePoint");
        var area = point.gameObject.AddComponent<SphereCollider>();
        area.radius = 2f;
        area.isTrigger = true;
        Set(point.gameObject.AddComponent<Capture_Trigger>(), "affectedTarget", point);
        var controll = point.gameObject.AddComponent<Capture_Controll>();
        Set(controll, "affectedTarget", point);
        Set(controll, "Influence0", Influence("Influence0", hud));
        Set(controll, "Influence1", Influence("Influence1", hud));
        AActor blue = Soldier("Soldier0", 4f, 0, Color.blue, Stick(region, "etcJoyRotate"));
        AActor red = Soldier("Soldier1", -4f, 1, Color.red, Stick(region, "etcJoyMove"));
        AActor mate = Soldier("Soldier2", -4f, 1, Color.red, Stick(region, "etcJoyMove"));
        mate.transform.position += new Vector3(0f, 0f, 2.5f);
        Readout("Owner", () => -1 == point.CapturedTeamID ? "none" : "team " + point.CapturedTeamID);
        Readout("Team0", () => "at " + At(blue.transform.position));
        Readout("Team1", () => "at " + At(red.transform.position));
        Readout("Team1Mate", () => "at " + At(mate.transform.position));
    }

    static Capture_Controll.TInfluence Influence(string name, Transform hud) {
        var slider = Make<Slider>(name, hud);
        return new Capture_Controll.TInfluence { hudSlider = slider, hudImage = Make<Image>("Fill", slider.transform) };
    }

    // A 4 x 4 trigger volume at the origin owned by no team; a soldier at x -6 walks with the move stick.
    static void Volume() {
        var region = Hud(true, false, false);
        var volume = Make<AVolume>("Volume");
        var box = volume.gameObject.AddComponent<BoxCollider>();
        box.size = new Vector3(4f, 2f, 4f);
        box.isTrigger = true;
        AActor soldier = Soldier("Soldier", -6f, -1, Color.white, Stick(region, "etcJoyMove"));
        string events = "none";
        int stays = 0;
        volume.OnNotify_OnEnter += a => { events = ("none" == events ? "" : events + ", ") + "enter " + a.name; stays = 0; };
        volume.OnNotify_OnStay += a => stays++;
        volume.OnNotify_OnLeave += a => { events += ", stay x" + stays + ", leave " + a.name; stays = 0; };
        Readout("Events", () => events + (0 < stays ? ", stay x" + stays : ""));
        Readout("Inside", () => 0 == volume.AllVision.Count ? "none" : string.Join(", ", volume.AllVision.ConvertAll(a => a.name)));
        Readout("SoldierAt", () => At(soldier.transform.position));
    }

    // A pawn at the origin steering to the goal (Arrive, prioritised), driven as its agent would, and a shy one at
    // (6, -3) keeping apart from it (Separation); the goal starts at x 6 and walks with the move stick.
    static void Steering() {
        var region = Hud(true, false, false);
        var goal = Make("Goal").transform;
        goal.position = new Vector3(6f, 0f, 0f);
        goal.gameObject.AddComponent<SandboxWalker>().Bind(Stick(region, "etcJoyMove"));
        var move = Make<SteeringMovementComponent>("Pawn");
        move.MaxMoveSpeed = 3f;
        Set(move, "StopDist", 0.05f);
        Set(Make<Steering_Arrive>("Arrive", move.transform), "SlowRadius", 2f);
        move.gameObject.AddComponent<SteeringPilot>().Goal = goal;
        var shy = Make<SteeringMovementComponent>("Shy");
        shy.transform.position = new Vector3(6f, 0f, -3f);
        Make<Steering_Separation>("Separation", shy.transform);
        shy.gameObject.AddComponent<SteeringPilot>().Goal = goal;
        Readout("PawnAt", () => At(move.Location) + " speed " + move.Velocity.magnitude.ToString("0.00", CultureInfo.InvariantCulture));
        Readout("ShyAt", () => At(shy.Location));
        Readout("GoalAt", () => At(goal.position));
    }

    // A follower 2 behind its leader, held by a critically damped spring (position and rotation), and a tail 4 behind
    // whose own spring is connected to the leader alone; the leader walks and turns with the move stick, the fire
    // button resets the follower's spring.
    static void Spring() {
        var region = Hud(true, false, true);
        var leader = Make("Leader").transform;
        leader.gameObject.AddComponent<SandboxWalker>().Bind(Stick(region, "etcJoyMove"));
        var follower = Make("Follower").transform;
        follower.position = new Vector3(0f, 0f, -2f);
        var spring = Make<SpringComponent>("Spring");
        spring.Connect2Target(leader, follower);
        ((ETCButton)Get(region, "etcJoyBtnFire")).onDown.AddListener(spring.Reset);
        var tail = Make<SpringComponent>("Tail");
        tail.transform.position = new Vector3(0f, 0f, -4f);
        tail.Connect2Target(leader, null);
        Readout("LeaderAt", () => Facing(leader));
        Readout("FollowerAt", () => Facing(follower));
        Readout("TailAt", () => Facing(tail.transform));
    }

    static string Facing(Transform t) {
        return At(t.position) + " facing " + Mathf.RoundToInt(t.eulerAngles.y) % 360;
    }

    // The sniper line of a shooter at the origin: the aim stick points it, the fire button zooms in (down) and out (up).
    static void Sniper() {
        var region = Hud(false, true, true);
        var line = Make<LineRenderer>("SniperLine");
        line.positionCount = 2;
        var sniper = line.gameObject.AddComponent<Trajectory_Sniper>();
        var caller = line.gameObject.AddComponent<SniperCaller>();
        caller.Bind(Stick(region, "etcJoyRotate"), (ETCButton)Get(region, "etcJoyBtnFire"));
        Readout("Line", () => !line.enabled ? "hidden" : string.Format(CultureInfo.InvariantCulture,
            "shown, width {0:0.000}, from {1} to {2}", line.startWidth, Point(line.GetPosition(0)), Point(line.GetPosition(1))));
    }

    static string Point(Vector3 p) {
        return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", p.x, p.y, p.z);
    }

    // A crate that can be broken at x -2 and a wall that cannot at x 2, both on the wall layer; a shooter at z -4
    // walks with the move stick, turns with the aim stick and fires the game's bullet with the fire button.
    static void Obstacle() {
        var region = Hud(true, true, true);
        AObstacle crate = Block("Crate", -2f, true);
        AObstacle wall = Block("Wall", 2f, false);
        var projectiles = Pooled<FactoryProjectiles>("FactoryProjectiles");
        projectiles.TRACE_FLOOR = Layers.TraceFloor;
        projectiles.TRACE_BULLET = Layers.TraceFloor | Layers.TraceWall;
        Pooled<ExplosionManager>("ExplosionManager");
        var shooter = Make<SandboxShooter>("Shooter");
        shooter.transform.position = new Vector3(0f, 0f, -4f);
        shooter.gameObject.AddComponent<SandboxWalker>().Bind(Stick(region, "etcJoyMove"));
        shooter.Bind(Stick(region, "etcJoyRotate"), (ETCButton)Get(region, "etcJoyBtnFire"));
        Readout("CrateHealth", () => crate.Health + (crate.IsAlive ? "" : " (broken)"));
        Readout("WallHealth", () => wall.Health + (wall.IsAlive ? "" : " (broken)"));
        Readout("ShooterAt", () => Facing(shooter.transform));
        Readout("Bullet", () => shooter.BulletState);
    }

    static AObstacle Block(string name, float x, bool canBeDamaged) {
        var block = Make<AObstacle>(name);
        block.gameObject.layer = Layers.Wall;
        block.transform.position = new Vector3(x, 0.5f, 0f);
        block.bCanBeDamaged = canBeDamaged;
        block.IsWorldGeometry = true;
        block.IsProjectileTarget = true;
        Set(block, "bCreatures", false);
        block.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
        return block;
    }

    static T Pooled<T>(string name) where T : Component {
        GameObject go = Make(name);
        go.AddComponent<PathologicalGames.SpawnPool>();
        return go.AddComponent<T>();
    }
}

// Stands in for the agent that owns a SteeringMovementComponent: each tick it steers to Goal and updates the
// movement, as AAgent.TickAI does.
public class SteeringPilot : MonoBehaviour {
    public Transform Goal;

    void FixedUpdate() {
        var move = GetComponent<SteeringMovementComponent>();
        move.TargetPos = Goal.position;
        move.MoveTowards(Goal.position - transform.position);
        move.UpdateComponent(Time.fixedDeltaTime);
    }
}

// Stands in for the player's soldier as GameInput_Touch moves it: while the stick is held it walks in the stick's
// direction (x, y on the ground's x, z) at Speed and faces that way. On start it gives its actor the team its
// controller would on possession.
public class SandboxWalker : MonoBehaviour {
    public float Speed = 5f;
    public int TeamID = -1;
    public Color TeamColor = Color.white;

    void Start() {
        var actor = GetComponent<AActor>();
        if (null != actor) {
            actor.TeamID = TeamID;
            actor.PlayerColor = TeamColor;
        }
    }

    public void Bind(ETCJoystick stick) {
        stick.onMove.AddListener(dir => {
            var d = new Vector3(dir.x, 0f, dir.y);
            if (0f < d.sqrMagnitude) {
                transform.position += d.normalized * Speed * Time.deltaTime;
                transform.rotation = Quaternion.LookRotation(d);
            }
        });
    }
}

// Writes a component's state into its HUD text each frame, as a HUD region would.
public class SandboxReadout : MonoBehaviour {
    public Func<string> Read;

    void Update() {
        GetComponent<Text>().text = Read();
    }

    void Awake() {
        gameObject.AddComponent<Text>();
    }
}

// Plays the sniper line as its caller would: the aim stick points it from the shooter, the fire button zooms in
// while held (as the sniper research's hawk eye does) and out on release.
public class SniperCaller : MonoBehaviour {
    Vector3 aim = Vector3.right;

    public void Bind(ETCJoystick stick, ETCButton fire) {
        var sniper = GetComponent<Trajectory_Sniper>();
        stick.onMove.AddListener(dir => {
            if (0f < dir.sqrMagnitude) {
                aim = new Vector3(dir.x, 0f, dir.y).normalized;
                sniper.SetPosition(transform.position, transform.position + aim * 10f);
            }
        });
        fire.onDown.AddListener(() => {
            sniper.SetPosition(transform.position, transform.position + aim * 10f);
            sniper.PlayZoomIn(1f);
        });
        fire.onUp.AddListener(() => sniper.PlayZoomOut());
    }
}

// Stands in for the player's gun: the aim stick turns the shooter, the fire button fires the game's bullet
// (ProjectileManager and FactoryProjectiles) ahead, and each tick updates the flying projectiles, as GameMode does.
public class SandboxShooter : MonoBehaviour {
    public string BulletState = "none";
    AProjectile bullet;

    public void Bind(ETCJoystick stick, ETCButton fire) {
        stick.onMove.AddListener(dir => {
            if (0f < dir.sqrMagnitude) {
                transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.y));
            }
        });
        fire.onDown.AddListener(Fire);
    }

    void Start() {
        Singleton<ProjectileManager>.Instance.Initialize();
    }

    void Fire() {
        Vector3 muzzle = transform.position + transform.forward * 0.5f + Vector3.up * 0.5f;
        bullet = Singleton<ProjectileManager>.Instance.Spawn(GamePrefabs.Projectiles.Bullet, muzzle, transform.rotation);
        bullet.InitializeComponent(new TProjectileData {
            TRACE_BULLET = Layers.TraceFloor | Layers.TraceWall, PrefabBullet = EWEAPON_BULLET.BULLET,
            Trajectory = EWEAPON_TRAJECTORY.LINEAR, InitialMoveSpeed = 20f, MaxMoveSpeed = 20f, MaxLimitDistance = 10f,
            HitDamage = 400f,
        });
        bullet.ProcessRun(transform.forward);
    }

    void FixedUpdate() {
        Singleton<ProjectileManager>.Instance.UpdateAll(Time.fixedDeltaTime);
        if (null != bullet) {
            BulletState = (bullet.IsActive ? "flying at " : "stopped at ") + ComponentScenes.At(bullet.transform.position);
            bullet = bullet.IsActive ? bullet : null;
        }
    }
}
