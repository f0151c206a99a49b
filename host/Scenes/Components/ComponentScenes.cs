// Sandbox scenes for the components that only scenes and prefabs hold: the capture point (Army_Swap), a trigger
// volume, steering movement, a spring, the sniper line and obstacles. Each holds its components with the fields
// the inspector would set, and "soldiers" (plain AActors with a collider on the pawn layer) that the tests move.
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

    // A soldier-like actor; its team is given by whoever possesses it (the test).
    static AActor Soldier(string name, float x) {
        var actor = Make<AActor>(name);
        actor.gameObject.layer = Layers.Pawn;
        actor.transform.position = new Vector3(x, 0f, 0f);
        actor.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1f, 0.8f);
        return actor;
    }

    // The point at the origin (trigger radius 2) with its two influence sliders on the HUD; soldiers at x 6 and -6.
    static void Capture() {
        var point = Make<Capture_Flag>("CapturePoint");
        var area = point.gameObject.AddComponent<SphereCollider>();
        area.radius = 2f;
        area.isTrigger = true;
        Set(point.gameObject.AddComponent<Capture_Trigger>(), "affectedTarget", point);
        var controll = point.gameObject.AddComponent<Capture_Controll>();
        Set(controll, "affectedTarget", point);
        Transform hud = Make("HUD_Capture").transform;
        Set(controll, "Influence0", Influence("Influence0", hud));
        Set(controll, "Influence1", Influence("Influence1", hud));
        Soldier("SoldierA", 6f);
        Soldier("SoldierB", -6f);
    }

    static Capture_Controll.TInfluence Influence(string name, Transform hud) {
        var slider = Make<Slider>(name, hud);
        return new Capture_Controll.TInfluence { hudSlider = slider, hudImage = Make<Image>("Fill", slider.transform) };
    }

    // A 4 x 4 trigger volume at the origin owned by no team; a soldier at x 6.
    static void Volume() {
        var volume = Make<AVolume>("Volume");
        var box = volume.gameObject.AddComponent<BoxCollider>();
        box.size = new Vector3(4f, 2f, 4f);
        box.isTrigger = true;
        Soldier("Soldier", 6f);
    }

    // A pawn at the origin steering to the goal at x 6 (Arrive, prioritised), driven as its agent would.
    static void Steering() {
        var goal = Make("Goal").transform;
        goal.position = new Vector3(6f, 0f, 0f);
        var move = Make<SteeringMovementComponent>("Pawn");
        move.MaxMoveSpeed = 3f;
        Set(move, "StopDist", 0.05f);
        Set(Make<Steering_Arrive>("Arrive", move.transform), "SlowRadius", 2f);
        move.gameObject.AddComponent<SteeringPilot>().Goal = goal;
    }

    // A follower 2 behind its leader, held by a critically damped spring (position and rotation).
    static void Spring() {
        var leader = Make("Leader").transform;
        var follower = Make("Follower").transform;
        follower.position = new Vector3(0f, 0f, -2f);
        var spring = Make<SpringComponent>("Spring");
        spring.Connect2Target(leader, follower);
    }

    static void Sniper() {
        var line = Make<LineRenderer>("SniperLine");
        line.positionCount = 2;
        line.gameObject.AddComponent<Trajectory_Sniper>();
    }

    // A crate that can be broken at the origin and a wall that cannot at z 4, both on the wall layer.
    static void Obstacle() {
        Block("Crate", 0f, true);
        Block("Wall", 4f, false);
    }

    static void Block(string name, float z, bool canBeDamaged) {
        var block = Make<AObstacle>(name);
        block.gameObject.layer = Layers.Wall;
        block.transform.position = new Vector3(0f, 0.5f, z);
        block.bCanBeDamaged = canBeDamaged;
        block.IsWorldGeometry = true;
        block.IsProjectileTarget = true;
        Set(block, "bCreatures", false);
        block.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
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
