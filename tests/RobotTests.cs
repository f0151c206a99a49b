/*
 * Tests the robot AI in parts. Arena starts a match, disables every robot's AI and parks every
 * pawn off the map. Robot and Target then take robots out of the shared idle list, one as a live
 * AI and the other as a still target. Arena must come first in each test, since it refills idle
 * and a taken robot is removed so it cannot serve twice. Until steps the game frame by frame while
 * polling a condition, and Doing and Evals read which goals the robot's Thinker runs and weighs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Robot AI with the robots the arena's game mode spawns (free-for-all: one very hard, six low): the robots and
// the player are frozen off the map, the pickups cleared; each test brings the robots it plays with back onto the map
// on one team (the other low robots serve as targets).
public class RobotTests {
    /// <summary>
    /// Goal numbers for Doing and weapon IDs for Arena and the WeaponID checks; weapons 3 and 4
    /// have no name here, but Attack loops through all five.
    /// </summary>
    const int Aggression = 1, Explore = 2, Wander = 3, Pickup = 4;
    const int Gloves = 0, Throw = 1, Guns = 2;
    // the survival arena's robots: one very hard, two middle, four low (the mode gives all the very hard goals)
    const string Survival = "Arena_Survival";
    /// <summary>
    /// Static and refilled by each Arena call, so the tests cannot run side by side; Play's
    /// assembly attribute turns parallel runs off.
    /// </summary>
    static List<AIRobot> idle;

    // every soldier carries the weapon: the menu's random weapon, the last match's pick the one before
    static HostSession Arena(int weapon = Guns, string scene = "Arena_FreeAll") {
        var game = Play.Session(_ => {
            PlayerPrefs.SetInt("UsedRndWeapon", 1);
            // (weapon + 4) % 5 is the index one below: Guns 2 stores 1, as ModesTests does, and
            // Gloves 0 stores 4.
            PlayerPrefs.SetInt("RndWeapon", (weapon + 4) % 5);
        });
        game.Start(scene);
        idle = Object.FindObjectsOfType<AIRobot>().ToList();
        foreach (var r in idle) {
            // All robots stay off until Robot turns one back on; a robot taken by Target is left
            // off.
            r.AIEnable = false;
        }
        // Every pawn in the manager, the player included, is stopped and put at (-60, -60).
        foreach (AAgent pawn in PawnManager.Instance.AllLists) {
            pawn.StopMovement();
            Put(pawn, -60f, -60f);
        }
        Object.FindObjectOfType<DroppedsBuilder>().CancelInvoke();
        foreach (var p in Object.FindObjectsOfType<APickup>()) {
            p.gameObject.SetActive(false);
        }
        game.Execute("wait 3.2"); // the spawn shields wear off
        return game;
    }

    // a robot of the match on the test's team, its goals dropped, its AI back on, put at (x, z) as if spawned there
    static AIRobot Robot(EAI_TYPE type, float x, float z) {
        // First idle robot of the type; First throws if none is left, e.g. a second VERY_HARD in
        // the free-for-all, which has one.
        AIRobot robot = idle.First(r => type == r.AIType);
        idle.Remove(robot);
        // The same team goes on the controller, the pawn and the vision trigger, so robots taken
        // here share team 20 while targets keep their own.
        robot.TeamID = robot.Pawn.TeamID = robot.GetComponentInChildren<Trigger_Vision>().TeamID = 20;
        // The robot starts from (x, z) with no goals, and InitSpot is set there too; the Explore
        // test measures wander distance from it.
        robot.ThinkerPtr.RemoveAllSubgoals();
        robot.AIEnable = true;
        Put(robot.Pawn, x, z);
        robot.InitSpot = At(x, z);
        return robot;
    }

    static AAgent Target(float x, float z) {
        // The first idle low robot; its AI stays disabled.
        AAgent pawn = idle.First(r => r.IsAILow).Pawn;
        idle.Remove((AIRobot)pawn.Controller);
        Put(pawn, x, z);
        return pawn;
    }

    static void Health(float x, float z) => DroppedsBuilder.Instance.DropHealth(At(x, z));
    static Vector3 At(float x, float z) => new Vector3(x, 0f, z);
    static void Put(AAgent pawn, float x, float z) => pawn.transform.position = At(x, z);
    static float Dist(AAgent a, Vector3 p) => (a.Location - p).Size2D();
    static bool Doing(AIRobot robot, int goal) => !robot.ThinkerPtr.IsNotPresent(goal);
    /// <summary>
    /// Drops the first seven characters of each evaluator's type name to match the names in the
    /// expected strings.
    /// </summary>
    static string Evals(AIRobot robot) => string.Join(" ", robot.ThinkerPtr.EvalList.Select(e => e.GetType().Name.Substring(7)));
    /// <summary>
    /// Passes MaxHealth × rate, rounded, minus current health, e.g. for 100 max and 100 current at
    /// rate 0.7 it passes -30.
    /// </summary>
    static void Hurt(AAgent pawn, float rate) => pawn.ChangeHealth(Mathf.RoundToInt(pawn.MaxHealth * rate) - pawn.Health);

    // runs the loop until done (at most `seconds`); whether it got done
    static bool Until(HostSession game, float seconds, System.Func<bool> done) {
        // At most seconds / fixedDeltaTime frames, e.g. 75 for 1.5 s at a 0.02 step. done is
        // checked before each frame and again for the result, so a condition already true costs no
        // frame.
        for (int i = 0; i < seconds / Time.fixedDeltaTime && !done(); i++) {
            game.Frames(1);
        }
        return done();
    }

    [Fact]
    public void Thinker_ArbitratesBetweenTheGoalsItsDifficultyGives() {
        var game = Arena();
        var hard = Robot(EAI_TYPE.VERY_HARD, 11f, 11f);
        var low = Robot(EAI_TYPE.LOW, -11f, 11f);
        // The very hard robot weighs three goals and the low one two; with nobody in sight the
        // hard one explores and the low one wanders.
        Assert.Equal("Aggression Explore Pickup", Evals(hard));
        Assert.Equal("Aggression Wander", Evals(low));
        Assert.True(Until(game, 1.5f, () => Doing(hard, Explore)));
        Assert.True(Until(game, 1f, () => Doing(low, Wander)));

        Target(low.Pawn.Location.x + 4f, low.Pawn.Location.z); // a soldier in sight: fight (pickups: below)
        Assert.True(Until(game, 1.5f, () => Doing(low, Aggression)));
        Play.NoExceptions();
    }

    [Fact]
    public void Analyzer_NoticesSoldiersInRangeWallsBlockTheShotAndItLocksTheBest() {
        var game = Arena();
        var robot = Robot(EAI_TYPE.LOW, 0f, 3f);
        robot.ThinkerPtr.EvalList.Clear(); // a sentry: only looks
        var hidden = Target(0f, 9f); // 6 away behind the wall at z 6
        var open = Target(6.5f, 3f);
        var far = Target(-9f, 3f); // beyond the vision of 8
        game.Execute("wait 0.5");
        var seen = robot.AnalyzerPtr.NoticedList;
        // Noticed entries are keyed by ActorID; the hidden target is in vision but not shootable.
        Assert.True(seen[hidden.ActorID].WithinVision && !seen[hidden.ActorID].WithinShootable);
        Assert.True(seen[open.ActorID].WithinShootable);
        Assert.False(seen[far.ActorID].WithinVision);
        // Only the open target can be shot, and both the analyzer and the pawn lock it.
        Assert.Same(open, robot.AnalyzerPtr.LockedTarget);
        Assert.Same(open, robot.Pawn.LockedTarget);

        Put(open, 20f, 3f); // gone from sight: remembered where last seen
        game.Execute("wait 0.5");
        Assert.False(seen[open.ActorID].WithinVision);
        Assert.Equal(At(6.5f, 3f), seen[open.ActorID].LastSensedPosition);
        // With the open target out of sight, the lock moves to the hidden one, which is seen but
        // not shootable.
        Assert.Same(hidden, robot.AnalyzerPtr.LockedTarget);

        hidden.TakeDamage(99999, null, hidden.Location, Vector3.zero); // dead: forgotten
        game.Execute("wait 0.5");
        Assert.False(seen.ContainsKey(hidden.ActorID));
        Assert.Null(robot.AnalyzerPtr.LockedTarget);
        Play.NoExceptions();
    }

    [Fact]
    public void Goals_HuntTheTargetThenStrikeAndSidestep() {
        var game = Arena(Gloves, Survival);
        var robot = Robot(EAI_TYPE.MIDDILE, -4f, -12f); // gloves: reach 1.6
        // The target stands 5 units east of the robot, on the same z.
        var target = Target(1f, -12f);
        int health = target.Health;
        Vector3 struck = Vector3.zero, toTarget = Vector3.zero;
        float sidestep = 0f;
        for (int i = 0; i < 200 && sidestep < 1.2f; i++) {
            Vector3 targetAt = target.Location;
            game.Frames(1);
            // On the first frame the target's health drops, the robot's spot and the unit
            // direction to the target's position before that frame are kept; the hit must come
            // within 2.1.
            if (Vector3.zero == toTarget && target.Health < health) {
                struck = robot.Pawn.Location;
                toTarget = (targetAt - struck).normalized;
                Assert.InRange(Dist(robot.Pawn, targetAt), 0f, 2.1f);
            }
            else if (Vector3.zero != toTarget) {
                // The y of the cross product of the unit direction with the robot's displacement
                // is the distance moved across that line. Walking straight at the target adds
                // nothing, so 1.2 sideways ends the loop.
                sidestep = Mathf.Abs(Vector3.Cross(toTarget, robot.Pawn.Location - struck).y);
            }
        }
        Assert.True(sidestep >= 1.2f);
        Play.NoExceptions();
    }

    [Fact]
    public void Attack_EveryWeaponFiresAtTheTarget_TheVeryHardGunnerInBursts() {
        // One start spot per weapon index; the gun run also places a very hard robot at (0, -12).
        float[] xs = { -12f, 12f, -12f, 12f, -1.5f }, zs = { -12f, -12f, 12f, 12f, 0f };
        for (int weapon = 0; weapon < 5; weapon++) {
            var game = Arena(weapon);
            var robots = new List<AIRobot> { Robot(EAI_TYPE.LOW, xs[weapon], zs[weapon]) };
            if (Guns == weapon) {
                robots.Add(Robot(EAI_TYPE.VERY_HARD, 0f, -12f));
            }
            // Each target stands 3 units toward the centre on x: from -12 to -9, from 12 to 9,
            // from -1.5 to 1.5, and from 0 to 3.
            var targets = robots.Select(r => Target(r.Pawn.Location.x + (r.Pawn.Location.x > 0f ? -3f : 3f), r.Pawn.Location.z)).ToList();
            int[] burst = new int[2], from = new int[2];
            bool fired = false;
            for (int f = 0; f < 200; f++) {
                game.Frames(1);
                fired |= robots[0].Pawn.IsFiring;
                for (int i = 0; i < robots.Count; i++) {
                    int ammo = robots[i].Pawn.CurrWeapon.AmmosComp.TotalRemainingAmmoForHUD;
                    // from holds the ammo left when the firing streak began (the maximum while
                    // firing, 0 otherwise), so burst is the most spent in one streak: 30 at the
                    // start and 25 at the end gives 5.
                    from[i] = robots[i].Pawn.IsFiring ? Mathf.Max(from[i], ammo) : 0;
                    burst[i] = Mathf.Max(burst[i], from[i] - ammo);
                }
            }
            Assert.Equal(weapon, robots[0].Pawn.CurrWeapon.WeaponID);
            Assert.True(fired);
            if (Throw != weapon) { // the bombs may land wide
                Assert.All(targets, t => Assert.True(t.Health < t.MaxHealth, weapon.ToString()));
            }
            if (Guns == weapon) {
                Assert.True(robots[1].ReasearchComp.HasGatlin); // picked on its way to level 6
                Assert.True(burst[0] <= 2 && 5 <= burst[1], burst[0] + " " + burst[1]); // a single shot, a clip
            }
            Play.NoExceptions();
        }
    }

    [Fact]
    public void Explore_VisitsWayPointsAndWander_StaysNearTheSpawn() {
        var game = Arena();
        var hard = Robot(EAI_TYPE.VERY_HARD, 5f, -2f);
        var low = Robot(EAI_TYPE.LOW, 0f, 0f); // open all round
        var wayPoints = Object.FindObjectsOfType<WayPoint>().Select(w => w.transform.position).ToList();
        var visited = new HashSet<Vector3>();
        float farthest = 0f;
        // Stops once the very hard robot has come within 0.8 of two distinct way points, or after
        // 1000 frames, while tracking the low robot's farthest distance from InitSpot.
        for (int i = 0; i < 1000 && visited.Count < 2; i++) {
            game.Frames(1);
            visited.UnionWith(wayPoints.Where(p => Dist(hard.Pawn, p) < 0.8f));
            farthest = Mathf.Max(farthest, Dist(low.Pawn, low.InitSpot));
        }
        Assert.Equal(2, visited.Count);
        Assert.InRange(farthest, 2f, 7.5f); // Wander_Radius 5, then overshoots
        Play.NoExceptions();
    }

    [Fact]
    public void Pickup_HealthBeatsTheFightOnlyBelowSixTenths() {
        var game = Arena(Guns, Survival);
        var robot = Robot(EAI_TYPE.MIDDILE, 0f, -12f);
        var target = Target(4f, -12f);
        Health(-3f, -12f);
        Hurt(robot.Pawn, 0.7f); // fight 0.7 > health (1 - 0.7) * 1.5
        Assert.True(Until(game, 1.5f, () => Doing(robot, Aggression)));
        // Over a full second the pickup must never be chosen while the fight weighs more.
        Assert.False(Until(game, 1f, () => Doing(robot, Pickup)));
        Hurt(robot.Pawn, 0.5f); // health 0.75 > fight 0.5
        Assert.True(Until(game, 1.5f, () => Doing(robot, Pickup)));
        // Health back above half shows that the pickup was reached.
        Assert.True(Until(game, 3f, () => robot.Pawn.HealthRate > 0.5f));
        Put(target, robot.Pawn.Location.x + 4f, robot.Pawn.Location.z); // the shots pushed it off
        Assert.True(Until(game, 1.5f, () => Doing(robot, Aggression)));
        Play.NoExceptions();
    }

    [Fact]
    public void Aggression_GoesRoundWallsToTheSensedSpotButLeavesTheHiddenPlayerToVeryHard() {
        var game = Arena(Guns, Survival);
        var north = Robot(EAI_TYPE.MIDDILE, 0f, 3f);
        // The target stands at (0, 9), behind the wall at z 6 from the north robot.
        Target(0f, 9f);
        var mid = Robot(EAI_TYPE.MIDDILE, -1.5f, -3f);
        var hard = Robot(EAI_TYPE.VERY_HARD, 1.5f, -3f);
        AAgent player = GameManager.Instance.GPlayer.Pawn;
        Put(player, 0f, -9f);
        // The player stands at (0, -9), given far more health so it stays alive as the hidden
        // target.
        player.ChangeHealth(100000);
        game.Execute("wait 2");
        // The north robot leaves its spot to go round the wall, the middle robot stays near its
        // spot with no shot, and the very hard robot goes after the player.
        Assert.True(Dist(north.Pawn, At(0f, 3f)) > 3f);
        Assert.True(Dist(mid.Pawn, At(-1.5f, -3f)) < 2f && !mid.AnalyzerPtr.IsTargetWithinShootable);
        Assert.True(Dist(hard.Pawn, At(1.5f, -3f)) > 3f);
        Play.NoExceptions();
    }

    [Fact]
    public void Navigation_WalksTheShortPathRoundTheWallAndUnreachablePointsAreGivenUp() {
        var game = Arena();
        // All way points are turned off, so the one added inside the wall is the only spot Explore
        // can choose.
        foreach (var w in Object.FindObjectsOfType<WayPoint>()) {
            w.gameObject.SetActive(false);
        }
        var inWall = new GameObject("InWall");
        inWall.AddComponent<WayPoint>().transform.position = At(0f, 6f); // the only way point, in the wall
        var robot = Robot(EAI_TYPE.VERY_HARD, 0f, 3f);
        // This local idle hides the static list within the test.
        bool chose = false, idle = false;
        for (int i = 0; i < 50; i++) {
            game.Frames(1);
            chose |= Doing(robot, Explore);
            idle |= !Doing(robot, Explore);
        }
        Assert.True(chose && idle && Dist(robot.Pawn, At(0f, 3f)) < 0.1f); // gave up and chose again

        inWall.SetActive(false);
        new GameObject("Behind").AddComponent<WayPoint>().transform.position = At(0f, 9f); // 6 through the wall
        float walked = 0f;
        for (int i = 0; i < 300 && Dist(robot.Pawn, At(0f, 9f)) > 0.3f; i++) {
            Vector3 before = robot.Pawn.Location;
            game.Frames(1);
            // Path length summed frame by frame; straight through the wall would be 6, so 10.4 to
            // 12.5 shows the detour.
            walked += Dist(robot.Pawn, before);
            // The box with |x| under 3 and z within 0.5 of 6 is the wall, which the pawn must not
            // enter.
            Assert.False(Mathf.Abs(robot.Pawn.Location.x) < 3f && Mathf.Abs(robot.Pawn.Location.z - 6f) < 0.5f, "in the wall");
        }
        Assert.True(Dist(robot.Pawn, At(0f, 9f)) <= 0.3f);
        Assert.InRange(walked, 10.4f, 12.5f);
        Play.NoExceptions();
    }

    [Fact]
    public void Difficulty_HarderLooksMoreOftenAndSeesPickupsFarther() {
        var game = Arena();
        var robots = new[] { Robot(EAI_TYPE.LOW, -6f, -10f), Robot(EAI_TYPE.VERY_HARD, -4.24f, -14.24f) }; // 6 from the pickup at (0, -10)
        // Distinct TimeLastSensed values count how often each robot looked at the target in 200
        // frames.
        var looks = new[] { new HashSet<float>(), new HashSet<float>() };
        foreach (var robot in robots) {
            robot.ThinkerPtr.EvalList.Clear(); // sentries: only look
        }
        var target = Target(0f, -12f);
        Health(0f, -10f);
        for (int f = 0; f < 200; f++) {
            game.Frames(1);
            for (int i = 0; i < 2; i++) {
                Robot_Analyzer.NoticedTarget seen;
                if (robots[i].AnalyzerPtr.NoticedList.TryGetValue(target.ActorID, out seen)) {
                    looks[i].Add(seen.TimeLastSensed);
                }
            }
        }
        Assert.True(looks[0].Count < looks[1].Count, string.Join(" ", looks.Select(l => l.Count)));
        // Only the very hard robot finds the health pickup 6 away.
        Assert.Equal(new[] { false, true }, robots.Select(r => null != r.FindNearestHealth()));
        Play.NoExceptions();
    }

    // Two minutes of a free-for-all, the player invincible: the robots keep moving and killing, none goes into a wall.
    [Fact]
    public void Match_RobotsKeepFightingForTwoMinutes_NoneGoesIntoAWall() {
        var game = Play.Session();
        game.Start("Arena_FreeAll");
        game.Execute("wait 3.2");                      // the spawn shield wears off before the cheat
        Assert.DoesNotContain("error:", game.Execute("card 1"));
        game.Execute("key 1");
        var seen = new HashSet<AIRobot>();
        int kills = 0;
        string last = null;
        int before = 0;
        for (int second = 1; second <= 120; second++) {
            // Where(seen.Add) lets through only robots not seen before, so each gets the kill
            // handler once, however often it is found.
            foreach (AIRobot r in Object.FindObjectsOfType<AIRobot>().Where(seen.Add)) {   // shielded for their first 3 s
                r.OnNotify_AgentDied += (victim, killer) => kills++;
            }
            // 50 frames per outer step, each step counted as one second.
            for (int i = 0; i < 50; i++) {
                game.Frames(1);
                foreach (AAgent pawn in PawnManager.Instance.AllLists.Where(p => p.IsAlive)) {
                    // A radius-0 sphere half a unit above each live pawn tests whether that point
                    // lies inside geometry on the TraceWall layers.
                    Assert.False(Physics.CheckSphere(pawn.Location + Vector3.up * 0.5f, 0f, Layers.TraceWall), pawn.name + " inside a wall");
                }
            }
            if (60 == second) {
                // Kills are noted at 60 s, and by the end at least one more must have happened.
                before = kills;
            }
            // From 60 s on, every 10 s the robot lines of the robots command must differ from the
            // last, so the robots' state keeps changing.
            if (0 == second % 10 && 60 <= second) {
                string robots = string.Join("\n", game.Execute("robots").Split('\n').Where(l => l.StartsWith("note: robot")));
                Assert.Contains("note: robot", robots);
                Assert.NotEqual(last, robots);
                last = robots;
            }
        }
        Assert.True(kills > before, "no kill after 60 s");
    }

    [Fact]
    public void Difficulty_HarderKillerGainsMoreAndRobotsPickResearchAsTheyLevelUp() {
        var game = Arena();
        var low = Robot(EAI_TYPE.LOW, -11f, 11f);
        var hard = Robot(EAI_TYPE.VERY_HARD, 11f, 11f);
        var picked = new List<EREASEARCH_UPGRADE>();
        low.OnNotify_DoReasearch += (ctl, research) => picked.Add(research);
        int level = low.CurrentLevel, lowScore = low.CurrentScore, hardScore = hard.CurrentScore;

        // Each killer gets one low target, put far apart at x -60 and 60.
        var victim = Target(-60f, 0f);
        victim.TakeDamage(99999, low.Pawn, victim.Location, Vector3.zero);
        victim = Target(60f, 0f);
        victim.TakeDamage(99999, hard.Pawn, victim.Location, Vector3.zero);
        game.Execute("frames 1");
        Assert.Equal(2 * (low.CurrentScore - lowScore), hard.CurrentScore - hardScore); // x (type + 1): 2 and 4
        // One kill takes the low robot up one level, and it picks exactly one research.
        Assert.Equal(level + 1, low.CurrentLevel);
        Assert.Single(picked);
        Play.NoExceptions();
    }
}
