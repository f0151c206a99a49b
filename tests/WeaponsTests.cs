/*
 * Drives whole matches through a host session to test movement, aiming, each weapon, their
 * projectiles and research upgrades. Each test calls Match first, which stores the session in the
 * static Game field that Do, Fire and the other helpers then use. Match picks the weapon through
 * saved preferences, starts the scene, turns robot AI off and places robots and player. Commands
 * go through Do, which fails the test on any error text. Fire records the projectiles that fly
 * during a command, and the assertions then check paths, health, ammunition and HUD slots.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static EREASEARCH_UPGRADE;

// Moving and aiming, the weapons, their projectiles and the research on them. The main menu's random-weapon
// option hands the player the weapon; the robots' AI is kept off and they are placed by hand.
public class WeaponsTests {
    /// <summary>
    /// Weapon indices passed to Match, which turns them into the random-weapon preference.
    /// </summary>
    const int Gloves = 0, Throw = 1, Guns = 2, Bows = 3, Staff = 4;
    /// <summary>
    /// Static and replaced by every Match call, so a helper used before Match has no session to act
    /// on.
    /// </summary>
    static HostSession Game;
    static AIPlayer Me => GameManager.Instance.GPlayer;
    static ASoldier Player => (ASoldier)Me.Pawn;
    static Weapon Held => Player.CurrWeapon;
    static List<AProjectile> Flying => Singleton<ProjectileManager>.Instance.AllLists;
    /// <summary>
    /// Single throws unless exactly one of the player's projectiles is flying, so it is read right
    /// after a single shot.
    /// </summary>
    static AProjectile Mine => Flying.Single(p => p.OwnerID == Player.ActorID);

    // The player at (-3, 0) facing +x, the first robots (enemies first, the easiest first) at the (x, z) pairs, the
    // others far off; then their spawn protection runs out.
    static ASoldier[] Match(int weapon, params float[] xz) => Match("Arena_FreeAll", weapon, xz);

    static ASoldier[] Match(string scene, int weapon, params float[] xz) {
        // The preferences are set inside the session's setup callback, so the menu's random-weapon
        // option sees them when the scene starts.
        Game = Play.Session(p => {
            PlayerPrefs.SetInt("UsedRndWeapon", 1);
            PlayerPrefs.SetString("PlayerName", "Bob");
            // Shifts the index by four modulo five, so Gloves (0) is stored as 4, Throw (1) as 0
            // and Staff (4) as 3.
            PlayerPrefs.SetInt("RndWeapon", (weapon + 4) % 5);
        });
        Game.Start(scene);
        // Only robots that already have a pawn count. Ordering by "same team" puts false first, so
        // enemies come before mates, and AIType orders each group.
        var robots = Object.FindObjectsOfType<AIRobot>().Where(r => null != r.Pawn)
            .OrderBy(r => r.TeamID == Me.TeamID).ThenBy(r => r.AIType).ToList();
        for (int i = 0; i < robots.Count; i++) {
            // Robots past the given pairs are lined up along x 12, four apart in z. With one pair,
            // robot 1 goes to z -9 and robot 2 to z -5.
            robots[i].Pawn.transform.position = 2 * i < xz.Length ? new Vector3(xz[2 * i], 0f, xz[2 * i + 1]) : new Vector3(12f, 0f, 4f * i - 13f);
        }
        Stand(-3f, 0f, Vector3.right);
        Do("wait 3.2");
        // Only as many soldiers as there are (x, z) pairs are returned, in the order above.
        return robots.Take(xz.Length / 2).Select(r => (ASoldier)r.Pawn).ToArray();
    }

    static void Stand(float x, float z, Vector3 facing) {
        Player.transform.position = new Vector3(x, 0f, z);
        // The true flag is passed on to RotateLocalTo so the player faces the new direction before
        // the next command runs.
        Player.RotationComp.RotateLocalTo(facing, true);
    }

    // a command as the player types it: no error, nothing thrown (the robots that came in meanwhile get no AI either)
    static string Do(string command) {
        // AI is switched off before every command because robots can spawn between calls.
        foreach (var r in Object.FindObjectsOfType<AIRobot>()) {
            r.AIEnable = false;
        }
        // The returned screen text is what tests match HUD lines against, such as the ammo
        // summaries.
        string screen = Game.Execute(command);
        Assert.DoesNotContain("error:", screen);
        Assert.DoesNotContain("[Error]", screen);
        return screen;
    }

    static void Research(params EREASEARCH_UPGRADE[] ids) {
        foreach (var id in ids) {
            // Cheat research applies each upgrade to the player at once and in the given order.
            // Later upgrades stack on earlier ones unless a weapon switch resets them.
            Me.DOCheatResearch((int)id);
        }
    }

    static int Lit(string clip) {
        // Inactive children are searched as well, but only the clip whose own object is active
        // counts. First throws if that clip is not shown.
        var c = Player.GetComponentsInChildren<HUDMagClip_Base>(true).First(x => x.name == clip && x.gameObject.activeSelf);
        // A slot is lit when its image is any colour but gray.
        return ((List<Image>)SceneKit.Get(c, "AmmoImages")).Count(i => Color.gray != i.color);
    }

    static int Ammo => Held.AmmosComp.TotalRemainingAmmoForHUD;
    static int Effects(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name + "(Clone)");
    static float Dist(Vector3 a, Vector3 b) => Vector3Extensions.Size2D(a - b);
    static bool Hurt(AActor a) => a.Health < a.MaxHealth;
    static float Facing(Vector3 dir) => Vector3.Angle(Player.RotationComp.SideForward, dir);

    // the player's (or all) projectiles flying during a command and some seconds after: prefab and path, in order
    static List<(string Name, List<Vector3> Path)> Fire(string command, float seconds = 2f, bool mine = true) {
        var shots = new List<(string, List<Vector3>)>();
        var now = new Dictionary<AProjectile, List<Vector3>>();
        System.Action sample = () => {
            // Projectiles that went inactive or left the manager's list are dropped. A pooled
            // projectile that flies again is then recorded as a new shot.
            foreach (var p in now.Keys.Where(p => !p.IsActive || !Flying.Contains(p)).ToList()) {
                now.Remove(p);
            }
            foreach (var p in Flying.Where(p => p.IsActive && (!mine || p.OwnerID == Player.ActorID))) {
                if (!now.ContainsKey(p)) {
                    // A new entry is added in the order projectiles are first seen. The shots list
                    // and the dictionary share the same path list.
                    shots.Add((p.name.Replace("(Clone)", ""), now[p] = new List<Vector3>()));
                }
                // One position is recorded per frame, so Path[0] is where the projectile was first
                // seen.
                now[p].Add(p.Location);
            }
        };
        Engine.OnFrameUpdate += sample;
        try {
            Do(command);
            Do("wait " + seconds);
        }
        finally {
            // Unhooking in finally keeps a failed command from leaving the sampler on the static
            // frame event for later tests.
            Engine.OnFrameUpdate -= sample;
        }
        return shots;
    }

    [Fact]
    public void MoveAndAim_LocksTheNearestEnemy_SetsTheLandingPoint() {
        // The enemy starts far off at (12, 12) so the movement checks run without a lock target.
        var enemy = Match(Throw, 12f, 12f)[0];
        Do("move -1 0 300");
        Assert.Equal(-15.5f, Player.Location.x, 2);                     // stopped at the west wall (x -17 to -16)
        Vector3 start = Player.Location;
        Do("move 1 0");
        Assert.InRange(Player.Location.x - start.x, 1.65f, 1.8f);       // 3.5 a second for 25 frames
        // While moving, the player turns toward the stick direction.
        Assert.True(Facing(Vector3.right) < 5f);
        Player.SetFrozen(true);
        start = Player.Location;
        Do("move 0 1");
        // A frozen player ignores the move stick entirely.
        Assert.Equal(start, Player.Location);
        Player.SetFrozen(false);

        enemy.transform.position = Player.Location + new Vector3(4f, 0f, 1f);
        Do("wait 0.5");
        // The enemy is placed 4 along x and 1 along z from the player, close enough to be locked
        // within half a second.
        Assert.Same(enemy, Player.LockedTarget);
        Assert.True(Facing(enemy.Location - Player.Location) < 5f);
        Research(C_TRACEMISSILE);                                      // missiles fall where the stick points
        var missile = Fire("aim 0 -0.5 10").Single().Path;
        // The stick at length 0.5 pointing toward -z puts the landing point behind the player,
        // halfway between MinFireRange and FireRange.
        Assert.True(Dist(missile.Last(), Player.Location + Vector3.back * Mathf.Lerp(Player.MinFireRange, Player.FireRange, 0.5f)) < 1.6f);
        Player.TakeDamage(10000, enemy, Player.Location, Vector3.zero);
        // Execute is called directly here because an error is expected once the player is dead.
        Assert.Equal("error: the move joystick is not shown", Game.Execute("move 1 0"));
    }

    [Fact]
    public void Gloves_PunchesHurtInReachThenEnd() {
        // The first robot stands 1.2 in front of the player, inside punching reach. The second
        // stands 3.5 away, outside it.
        var r = Match(Gloves, -1.8f, 0f, 0.5f, 0f);
        Do("fire down");
        Do("fire up");
        // Releasing the button does not end the punch at once.
        Assert.True(Player.IsFiring);
        Do("wait 0.6");
        Assert.True(Hurt(r[0]) && !Hurt(r[1]));
        Assert.False(Player.IsFiring);                                  // the fists are back
        int hp = r[0].Health;
        r[0].transform.position = new Vector3(-1.8f, 0f, 0f);          // back in reach after the push
        Research(C_KNIFE, B_TRACK);                                    // homing knives cut on contact, then come back
        Do("fire down");
        Do("fire up");
        Do("wait 2");
        Assert.True(r[0].Health < hp && !Player.IsFiring);
    }

    [Fact]
    public void Throw_BombBlowsUpWhereItLands_AmmoComesBack() {
        var r = Match(Throw, 3.5f, 0f, 6.5f, 0f);
        // The throw weapon starts with all three clip slots lit.
        Assert.Equal(3, Lit("Clip_Bomber"));
        // One bomb in 0.8 seconds, and it blasts the near robot at 3.5 while the one at 6.5 is
        // untouched.
        Assert.Single(Fire("aim 1 0 10", 0.8f));
        Assert.True(Hurt(r[0]) && !Hurt(r[1]));
        // With the throw at 148, this throw and the next one use all three rounds, so the second
        // summary shows 0/3. The throw at 152 then launches nothing.
        Do("aim 1 0 1");
        // The optional Charger line is allowed because the summary may show a charger above the
        // ammo line.
        Assert.Matches("Clip_Bomber \\(Bob\\)\n(  Charger.*\n)?  Ammos: 0/3 lit", Do("aim 1 0 1"));
        Do("aim 1 0 1");
        Assert.Equal(2, Flying.Count(p => p.OwnerID == Player.ActorID)); // none left for a fourth
        // After 1.6 more seconds one round has come back.
        Assert.Matches("Clip_Bomber \\(Bob\\)\n(  Charger.*\n)?  Ammos: 1/3 lit", Do("wait 1.6"));
        Research(WEAPON_BOW, WEAPON_THROW);                            // to the one-round bow and back: the empty slots show
        Assert.Matches("Clip_Bomber \\(Bob\\)\n(  Charger.*\n)?  Ammos: 1/3 lit", Do("frames 1"));
    }

    [Fact]
    public void Guns_EmptyTheMagazineThenReload() {
        var r = Match(Guns, 2.5f, 0f)[0];
        var reloads = new List<string>();
        // Each reload notification logs its time and the clip's lit slots at that moment.
        Held.OnNotify_AmmoReload += (a, t) => reloads.Add(t + " " + Lit("Clip_Revolver"));
        Do("fire down");
        // Holding fire for 1.4 seconds empties the six-round revolver.
        Assert.Contains("Clip_Revolver (Bob)\n  Ammos: 0/6 lit", Do("wait 1.4"));
        Assert.Equal(new[] { "1.2 0" }, reloads);                       // 1.2 s from an empty clip
        Assert.Contains("Clip_Revolver (Bob)\n  Ammos: 3/6 lit", Do("wait 0.6")); // lit again slot by slot
        // The gun is still reloading, and the robot at 2.5 has lost more than 60 health from the
        // first magazine.
        Assert.True(Held.IsReloading && r.Health < r.MaxHealth - 60);
        Do("fire up");
        Do("wait 1.1");
        Assert.False(Held.IsReloading);
        // Once reloading ends, all six slots are lit again.
        Assert.Equal(6, Lit("Clip_Revolver"));
        Do("fire down");
        Do("fire up");
        Research(WEAPON_THROW, WEAPON_GUNS);                           // to the three-round throw and back
        // One shot is fired, and after switching weapons and back the clip still shows 5/6, so the
        // ammo count survives the switch.
        Assert.Contains("Clip_Revolver (Bob)\n  Ammos: 5/6 lit", Do("frames 1"));
    }

    [Fact]
    public void Bow_ChargeSetsRangeAndDamage() {
        var r = Match(Bows, 3f, 0f)[0];
        // The charge slider is found by its parent's name, so inactive HUD parts are searched too.
        var bar = Player.GetComponentsInChildren<Slider>(true).First(c => c.transform.parent.name == "Clip_Charge");
        var charge = new List<float>();
        // Values are sampled only while the bar is visible, that is while the bow charges.
        System.Action sample = () => { if (bar.gameObject.activeInHierarchy) charge.Add(bar.value); };
        Do("aim 1 0 0");
        // An aim held for zero frames fires an uncharged arrow, which gives the low end of range
        // and damage.
        TProjectileData tap = Mine.BaseData;
        (float range, float damage) = (tap.MaxLimitDistance, tap.HitDamage);
        Do("wait 0.5");
        Engine.OnFrameUpdate += sample;
        Do("aim 1 0 40");
        Engine.OnFrameUpdate -= sample;
        TProjectileData full = Mine.BaseData;
        // An uncharged arrow has a tenth of the full arrow's range and damage.
        Assert.Equal(0.1f, range / full.MaxLimitDistance, 3);
        Assert.Equal(0.1f, damage / full.HitDamage, 3);
        // The charge never drops while the bow is drawn.
        Assert.Equal(charge.OrderBy(c => c), charge);
        Assert.Equal(30, charge.Count(c => c < 1f));                   // full after the 0.6 s fire interval
        Do("wait 0.5");
        Assert.True(Hurt(r));
    }

    [Fact]
    public void Staff_FireballBursts_FlameBurnCastsWhileHeld() {
        // Two robots stand close together, one at (1, 0) and one at (1, 1.2), so the fireball's
        // burst reaches both.
        var r = Match(Staff, 1f, 0f, 1f, 1.2f);
        Do("aim 1 0 10");
        Do("wait 0.5");
        Assert.True(Hurt(r[0]) && Hurt(r[1]));
        Assert.Equal(1, Effects("FX_FlameTiny"));
        int hp = r[0].Health;
        Research(T_ANTI_GRAVITY, SPEC_FLAMEBURN);                      // anti-gravity, flame burn
        Do("aim 1 0 45");
        // One flame-burn effect for each of the two robots.
        Assert.Equal(2, Effects("FX_FlameBurn4"));
        // The flame burn costs ammo while held, and two rounds remain after it.
        Assert.Equal(2, Ammo);
        Assert.All(r, x => Assert.NotNull(x.BuffsComp.GetBuff_BurnFire()));
        Assert.True(r[0].Health < hp - 100);
    }

    [Fact]
    public void Research_Barrages_Sniper_Trajectories() {
        Match(Bows);
        Research(B_FORWARD_3, B_BACKWARD, B_LEFT_RIGHT);               // forward 3, backward, left and right
        // The direction is taken from the first to the third sample, before any bending. Three
        // forward, two sideways and one backward give 0, 0, 0, 90, 90, 180.
        var angles = Fire("aim 1 0 40").Select(s => Mathf.Round(Vector3.Angle(s.Path[2] - s.Path[0], Vector3.right)));
        Assert.Equal(new float[] { 0, 0, 0, 90, 90, 180 }, angles.OrderBy(a => a));
        Research(SPEC_SNIPER);
        float damage = Held.FireComp.HitDamage;
        Do("aim 1 0 40");
        // With the sniper upgrade, a shot does six times the fire component's damage.
        Assert.Equal(6 * damage, Mine.BaseData.HitDamage, 1);
        // The wait lets the sniper arrow leave, so each Single below sees only the new arrow.
        Do("wait 2");
        // Each path-shape test checks a trajectory by its extreme coordinates and its end point,
        // after its upgrade is added to the ones before.
        var bends = new (EREASEARCH_UPGRADE Id, System.Func<List<Vector3>, bool> Path)[] {
            (T_CURVE, p => p.Max(v => Mathf.Abs(v.z)) > 1.5f && p.Last().x > 4f),
            (T_BOOMERANG, p => p.Max(v => v.x) > 3f && p.Last().x < -1f),
            (T_POLYLINE, p => p.Min(v => v.z) < -1f && p.Max(v => v.z) > 1f && p.Last().x > 4f),
            (T_AROUND, p => p.Min(v => v.x) < -5f && p.Min(v => v.z) < -3f && p.Max(v => v.z) > 3f),
        };
        foreach (var b in bends) {
            Research(b.Id);
            // The upgrade name is the assertion message, so a failure names the trajectory.
            Assert.True(b.Path(Fire("aim 1 0 40").Single().Path), b.Id.ToString());
        }
    }

    [Fact]
    public void Research_Bullets_AddOns_Stats_Specialisations() {
        var r = Match(Guns, 1.5f, 0f)[0];
        Research(C_LASERBEAM, ADDIT_SHOCKED);                          // laser beam, shock on hit
        // Before firing, the robot has no shock buff.
        Assert.Null(r.BuffsComp.GetBuff_Shock());
        Assert.Equal("Proj_LASERBEAM", Fire("fire down", 0.5f)[0].Name);
        Do("fire up");
        Assert.NotNull(r.BuffsComp.GetBuff_Shock());
        Do("wait 1");
        // The projectile data is read before the stat upgrades, and the assertions show this same
        // object then carries the new range and speeds.
        TProjectileData data = Held.ProjectileComp.ProjData;
        Research(B_STRONGER, B_RANGES, B_AMMOCLIP, B_TRACK);           // stronger, ranges, ammo clip, track
        // The factors add up: 30 × (1 + 0.5 − 0.7 − 0.15) = 30 × 0.65 = 19.5.
        Assert.Equal(30f * (1f + 0.5f - 0.7f - 0.15f), Held.FireComp.HitDamage, 3);
        Assert.Equal((9f, 9f), (Held.FireRange, data.MaxLimitDistance));
        Assert.Equal((5f, 5f), (data.InitialMoveSpeed, data.MaxMoveSpeed)); // 18 - 10 - 5, but 5 at least
        // The ammo-clip upgrade lights 21 slots.
        Assert.Equal(21, Lit("Clip_Revolver"));
        Research(B_COFFEE);                                            // coffee: damage half at least
        // Coffee halves the fire interval to 0.1 s. Damage falls only as far as its floor, half of
        // 30, which is 15.
        Assert.Equal(15f, Held.FireComp.HitDamage);
        Assert.Equal(0.1f, Held.FireInterval, 3);
        Research(SPEC_SHOTGUN);                                        // shotgun: three pellets a shot
        // The shotgun cuts the magazine to four rounds.
        Assert.Equal(4, Held.AmmosComp.AmmoMagSize);
        // A wait of zero still counts every pellet spawned by the command itself.
        Assert.Equal(3, Fire("fire down", 0f).Count);
        Do("fire up");
        Research(B_FORWARD_3);                                         // forward 3 (damage x 0.81), then dead
        Player.TakeDamage(10000, r, Player.Location, Vector3.zero);
        // After the death, the wait lets the retry button appear before it is pressed.
        Do("wait 3.5");
        Do("press BtnRetry");
        Do("wait 3");
        Research(B_STRONGER);                                          // the new soldier's gun is the old one, reset
        // Only the new upgrade applies (30 × 1.5 = 45), so the research before the death was
        // cleared.
        Assert.Equal(30f * 1.5f, Held.FireComp.HitDamage, 3);
    }

    [Fact]
    public void Research_SuperBomb_Dynamite_MissileBarrages() {
        var r = Match(Throw, 0.5f, 0f)[0];
        Research(C_SUPERSBOMB);
        Do("fire down");
        // The super bomb is thrown on release, and 2.2 seconds cover its flight and blast.
        Assert.Equal("Proj_SUPERSBOMB", Fire("fire up", 2.2f).Single().Name);
        // The robot at 0.5 is hurt, and the thrower 3.5 away is not.
        Assert.True(Hurt(r) && !Hurt(Player));
        Research(C_DYNAMITE);
        var dynamite = Fire("aim 1 0 10").Select(x => x.Name).ToList();
        Assert.Equal("Proj_DYNAMITE", dynamite[0]);
        // The dynamite comes first in the list, and two or three small bombs follow it.
        Assert.InRange(dynamite.Count(n => n == "Proj_SMALL_BOMB"), 2, 3);

        Research(C_TRACEMISSILE);
        Assert.Equal("Proj_TRACEMISSILE", Fire("aim 1 0 10").Single().Name);
        Research(B_FORWARD_3);                                         // forward 3: one missile, 2.4 times as hard
        Assert.Single(Fire("aim 1 0 10", 0f));
        Assert.Equal(Held.FireComp.HitDamage * 2.4f, Mine.BaseData.HitDamage, 2);
        Do("wait 2");
        Research(B_LEFT_RIGHT);                                        // left and right: two more, two rounds more
        // Nine rounds before the barrage, and firing the three missiles uses three of them.
        Assert.Equal(9, Ammo);
        Assert.Equal(3, Fire("aim 1 0 10", 0f).Count);
        Assert.Equal(6, Ammo);
    }

    [Fact]
    public void Projectiles_Home_BounceOffWalls_Pierce() {
        var r = Match(Bows, 2f, 1.2f, 12f, 0f);
        Research(B_TRACK);                                             // track: turns to an enemy within 1.5
        // The first robot stands 1.2 off the arrow's straight line, so a hit means the arrow
        // turned toward it.
        Fire("aim 1 0 40", 1f);
        Assert.True(Hurt(r[0]));
        Research(B_BOUNCE);                                            // bounce: off the wall (z 5.5) at 45 degrees
        r[0].transform.position = new Vector3(12f, 0f, 4f);
        Stand(-2f, 2f, new Vector3(1f, 0f, 1f));
        List<Vector3> path = Fire("aim 1 1 40").Single().Path;
        // The highest z sample is taken as the point where the arrow bounced.
        Vector3 turn = path.OrderByDescending(p => p.z).First();
        Assert.InRange(turn.z, 4.8f, 5.5f);
        // After the bounce, x keeps growing while z falls, so the arrow came off the wall instead
        // of stopping.
        Assert.True(path.Last().x > turn.x + 1f && path.Last().z < turn.z - 1f);
        Research(B_TOOTHPICKS);                                        // toothpicks: through every pawn
        r[0].transform.position = new Vector3(0f, 0f, 0f);
        r[1].transform.position = new Vector3(2f, 0f, 0f);
        int[] hp = r.Select(x => x.Health).ToArray();
        Stand(-3f, 0f, Vector3.right);
        Fire("aim 1 0 40", 1f);
        // Both robots stand in line with the shot, so damage to the second shows the arrow went
        // through the first.
        Assert.True(r[0].Health < hp[0] && r[1].Health < hp[1]);
    }

    [Fact]
    public void Projectiles_EndAtRange_LasersStopAtWalls_SabersCut() {
        var r = Match(Staff, 4f, 1f)[0];                               // beside the end of the fireball's range
        Fire("aim 1 0 10", 1f);
        Assert.True(Hurt(r));
        // The blast is at (4, 0, 0), on the line of fire, and not on the robot at z 1, so the
        // fireball burst at the end of its range.
        Assert.True(Dist(Object.FindObjectOfType<AExplosion>().transform.position, new Vector3(4f, 0f, 0f)) < 0.2f);
        Research(WEAPON_GUNS, C_LASERBEAM);                            // a laser at the wall (z 5.5)
        r.transform.position = new Vector3(-2f, 0f, 7.5f);
        Stand(-2f, 2f, Vector3.forward);
        int hp = r.Health;
        Do("fire down");
        Do("frames 12");
        // The beam's impact point stops between z 5 and 5.5, short of the robot at 7.5.
        Assert.InRange(Mine.GetComponentInChildren<LaserBeam>().LaserImpact.position.z, 5f, 5.5f);
        Do("fire up");
        Do("wait 0.5");
        // The robot behind the wall takes no damage.
        Assert.Equal(hp, r.Health);
        Research(WEAPON_GLOVES, C_LIGHTSABER);                         // a light saber cuts every 0.1 s
        r.transform.position = new Vector3(-0.8f, 0f, 2f);
        Stand(-2f, 2f, Vector3.right);
        int hits = 0;
        // Every damage notification counts as one cut.
        r.OnNotify_TakeDamage += (a, b, c, d, e, f) => hits++;
        Do("fire down");
        Do("fire up");
        Do("wait 0.5");
        Assert.InRange(hits, 6, 8);                                    // two blades, 3 or 4 cuts each
    }

    [Fact]
    public void Explosions_SpareSelfAndTeamWhenFlagged() {
        // Four pairs place four robots. Enemies are sorted first, so r[3] is the teammate, which
        // the next line checks.
        var r = Match("Arena_Contend", Throw, 4f, 0f, 12f, 12f, 12f, -12f, 3.5f, -1f);
        ASoldier enemy = r[0], mate = r[3];
        Assert.Equal(Me.TeamID, mate.TeamID);
        // 0 stands for the plain bomb with no research, and the gas bomb is added on the second
        // pass.
        foreach (var bomb in new EREASEARCH_UPGRADE[] { 0, C_GASBOMB }) { // a bomb spares the team, a gas bomb the thrower too
            Research(bomb > 0 ? new[] { bomb } : new EREASEARCH_UPGRADE[0]);
            Stand(-3f, 0f, Vector3.right);
            enemy.transform.position = new Vector3(4f, 0f, 0f);
            int[] hp = { Player.Health, mate.Health, enemy.Health };
            Do("aim 1 0 10");
            // The player moves next to the landing spot after throwing, into the blast.
            Player.transform.position = new Vector3(3f, 0f, 1f);
            Do("wait 0.8");
            // Only the plain bomb hurts the thrower.
            Assert.Equal(0 == bomb, Player.Health < hp[0]);
            Assert.True(mate.Health == hp[1] && enemy.Health < hp[2]);
        }
        // One blast is still shown from each pass.
        Assert.Equal(2, Effects("FX_BombExplode"));                    // ExplosionManager shows a blast for 5 s
        Do("wait 5.2");
        Assert.Equal(0, Effects("FX_BombExplode"));
    }

    [Fact]
    public void CurseBombs_DropOnSomeHitsAndSpareTheVictim() {
        var r = Match(Guns, -2f, 0f)[0];
        ((AIPlayer)r.Controller).DOCheatResearch((int)CURSES_BOMB);
        var hurt = new List<(AActor Who, int HitType)>();
        // The hit type is the two digits above the last two of the type code. For example, 1234
        // gives 12.
        AActor.ENotify_TargetDamage log = (who, by, amount, type, at, push) => hurt.Add((who, type / 100 % 100));
        Player.OnNotify_TakeDamage += log;
        r.OnNotify_TakeDamage += log;
        // Passing false records every projectile, the robot's dropped bombs included, and only the
        // drop bombs are kept.
        var bombs = Fire("fire down", 2f, false).Where(s => s.Name == "Proj_DROP_BOMB").ToList();
        Do("fire up");
        Do("wait 2");
        // At least one bomb, but fewer bombs than the robot's hits.
        Assert.InRange(bombs.Count, 1, hurt.Count(h => h.Who == r) - 1); // a hit in three, on average
        Assert.All(bombs, b => Assert.True(b.Path.Last().y < 0.1f));   // thrown down onto the floor
        // The robot takes only bullet damage, so its own bombs never hurt it.
        Assert.All(hurt.Where(h => h.Who == r), h => Assert.Equal((int)EWEAPON_BULLET.BULLET, h.HitType));
        Assert.Contains(hurt, h => h.Who == Player && (int)EWEAPON_BULLET.BOMB == h.HitType);
    }
}
