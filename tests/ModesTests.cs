/*
 * Drives whole matches of each mode through a HostSession. The local player is steered with text
 * commands, while gems, deaths and positions are set directly on the controllers and pawns. The
 * arena tests call Match first, which fills the shared fields game, mode and me that Do, Robots,
 * Freeze, PickGems and Timer rely on. The tutorial tests set game and me themselves and leave mode
 * unset. Assertions read both the live objects and the screen text each command returns.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The gem contest (teamed map and solo map), survival and the tutorial, played from their scenes.
// Robots are frozen and parked off the field, laid pickups cleared, so only the test's deaths and gems count.
public class ModesTests {
    /// <summary>
    /// Shared state of the running test; xUnit makes a new instance per test, so nothing carries
    /// over between tests.
    /// </summary>
    HostSession game;
    GameMode_Arena mode;
    AIPlayer me;

    // Starts the map with guns for everyone (the menu's random-weapon toggle), past the spawn invincibility.
    void Match(string scene) {
        // Play.Session runs the callback before Start loads the scene, so the keys are in place
        // when the scene reads them; the prefs path is not needed.
        game = Play.Session(_ => { PlayerPrefs.SetInt("UsedRndWeapon", 1); PlayerPrefs.SetInt("RndWeapon", 1); });
        Assert.DoesNotContain("exception:", game.Start(scene));
        mode = game.Find<GameMode_Arena>();
        me = GameManager.Instance.GPlayer;
        foreach (var p in Object.FindObjectsOfType<APickup>()) {
            p.gameObject.SetActive(false);
        }
        // CancelInvoke stops all invokes scheduled on the DroppedsBuilder, so no new pickups are
        // laid during the test and Gems() finds only what the test's kills drop.
        Object.FindObjectOfType<DroppedsBuilder>().CancelInvoke();
        Freeze();
        Do("wait 3.5");
    }

    /// <summary>
    /// Rebuilt from the mode's player list on each access, so relived robots are included and
    /// indices follow the list's order.
    /// </summary>
    List<AIRobot> Robots => mode.PlayerList.OfType<AIRobot>().ToList();

    // Robots (also those relived) stand still far off the field.
    void Freeze() {
        // Only robots with a pawn are touched; each goes to x = -60 - 3 × PlayerID, e.g. IDs 1 and
        // 2 stand at -63 and -66, three units apart.
        foreach (var r in Robots.Where(r => null != r.Pawn)) {
            r.IsPauseAI = true;
            Place(r.Pawn, -60f - 3f * r.PlayerID, -60f);
        }
    }

    string Do(string command) {
        string screen = game.Execute(command);
        // A script failure thus fails the test at the command that caused it, not later.
        Assert.DoesNotContain("exception:", screen);
        Assert.DoesNotContain("[Error]", screen);
        return screen;
    }

    static void Place(AAgent pawn, float x, float z) {
        pawn.transform.position = new Vector3(x, 0f, z);
    }

    static void Kill(AIController victim, AIController killer) {
        // The damage is far above any health and is credited to the killer's pawn; the victim must
        // have a pawn or this throws.
        victim.Pawn.TakeDamage(99999, killer.Pawn, victim.Pawn.Location, Vector3.zero);
    }

    static List<APickup_Gems> Gems() {
        // Counts only gems whose HasHidden is false.
        return Object.FindObjectsOfType<APickup_Gems>().Where(g => !g.HasHidden).ToList();
    }

    // The local player walks over every gem lying on the field.
    void PickGems() {
        // The gem list is taken once before walking; the player's pawn is put on each gem and two
        // frames run before the next.
        foreach (var gem in Gems()) {
            Place(me.Pawn, gem.Location.x, gem.Location.z);
            Do("frames 2");
        }
    }

    string Timer() {
        var text = game.FindGameObject("TimedLimit/Times");
        // Null rather than text while the countdown display is inactive, which tests use to see a
        // countdown cancelled.
        return text.activeInHierarchy ? text.GetComponent<UnityEngine.UI.Text>().text : null;
    }

    [Fact]
    public void Contest_DeathDropsGemsCountdownAndVictory() {
        Match(ArenaSceneBuilder.SoloContend);
        // SceneKit.Get yields an object, so this fails only on a boxed true; false or any non-bool
        // value passes.
        Assert.False(SceneKit.Get(mode, "HasTeamed") is true);
        var victim = Robots[0];
        // 35 gems: the death drops 6 gems within 0.5 to 1.5 of (4, 2) and leaves the robot 5, and
        // picking all 6 gives the player 30, so each carries 5.
        victim.ChangeMoneys(35);
        // Level, score and hero are taken before death to show that the relive keeps them.
        int level = victim.CurrentLevel, score = victim.CurrentScore, hero = victim.Pawn.PawnID;
        Place(victim.Pawn, 4f, 2f);
        Kill(victim, me);
        Do("wait 0.5");
        var gems = Gems();
        Assert.Equal(6, gems.Count);
        Assert.All(gems, g => Assert.InRange((g.Location - new Vector3(4f, 0f, 2f)).magnitude, 0.5f, 1.5f));
        Assert.Equal(5, victim.CurrentGems);

        PickGems();
        Assert.Equal(30, me.CurrentGems);
        // The player leads the ranking with 30 gems while a robot has a higher score, so ranking
        // goes by gems, not score.
        Assert.Same(me, mode.RankingList[0]);
        Assert.Contains(Robots, r => r.CurrentScore > me.CurrentScore);
        string screen = Do("frames 1");
        Assert.Contains("Gems: \"x 30\"", screen);
        Assert.Contains("Rank1: Rank=\"<color=#ffff00>1</color>\"  Name=\"<color=#ffff00>" + me.PlayerName, screen);

        // the dead come back three seconds after death, as they were
        Assert.Null(victim.Pawn);
        // After the 0.5 s and the pickup frames, 2.5 s more passes the three seconds of death.
        Do("wait 2.5");
        Assert.True(victim.Pawn.IsAlive);
        Assert.Equal(new[] { level, score, 5, hero }, new[] { victim.CurrentLevel, victim.CurrentScore, victim.CurrentGems, victim.Pawn.PawnID });
        // The relived robot is back on the field, so it is parked again before the countdown.
        Freeze();

        // 30 + 70 = 100 gems start the countdown: 1 s later it reads 00:10, 5 s later 00:05, and 6
        // s after that the match is over.
        me.ChangeMoneys(70);
        Do("wait 1");
        Assert.Equal("00:10", Timer());
        Do("wait 5");
        Assert.Equal("00:05", Timer());
        screen = Do("wait 6");
        Assert.True(mode.IsGameOver);
        Assert.Contains("Title: Victory!", screen);
        screen = Do("wait 3");
        Assert.Contains("buttons: [BtnHome]", screen);
        Assert.DoesNotContain("Retry", screen);
    }

    [Fact]
    public void Contest_LocalPlayerRelivesWithLevelExpScoreGemsAndResearch() {
        Match(ArenaSceneBuilder.SoloContend);
        Do("key 3");
        Do("wait 1");
        Do("card 0");
        Do("wait 1");
        // By here the player is level 6 with two research records; experience and 42 gems are
        // added so the relive has more to keep.
        me.ChangeExper(7f);
        me.ChangeMoneys(42);
        var before = new List<int>();
        me.ReasearchComp.CopyRecord(ref before);
        int level = me.CurrentLevel, exper = me.CurrentExper, score = me.CurrentScore;
        Assert.Equal(6, level);
        Assert.Equal(2, before.Count);

        Kill(me, Robots[0]);
        string screen = Do("frames 5");
        Assert.Contains("Countdown", screen);
        // 42 gems drop 6 gems of 5 each, leaving 42 - 30 = 12, which the relive must keep.
        Assert.Equal(6, Gems().Count);
        Do("wait 3");
        Assert.True(me.Pawn.IsAlive);
        var after = new List<int>();
        me.ReasearchComp.CopyRecord(ref after);
        Assert.Equal(before, after);
        Assert.Equal(new[] { level, exper, score, 12 }, new[] { me.CurrentLevel, me.CurrentExper, me.CurrentScore, me.CurrentGems });
        // Match stores RndWeapon 1, and (1 + 1) % 5 = 2 is the weapon RobotTests calls Guns.
        Assert.Equal(2, me.Pawn.CurrWeapon.WeaponID);
        Vector3 at = me.Pawn.Location;
        // The move shows that input still drives the relived pawn.
        Do("move 1 0");
        Assert.True(me.Pawn.Location.x > at.x + 0.5f);
    }

    [Fact]
    public void Contest_CountdownCancelledBelowWinningCountAndATieLoses() {
        Match(ArenaSceneBuilder.SoloContend);
        var leader = Robots[0];
        // 100 gems start a countdown, which reads 00:09 two seconds later.
        leader.ChangeMoneys(100);
        Do("wait 2");
        Assert.Equal("00:09", Timer());
        Assert.Same(leader, mode.RankingList[0]);
        // The kill drops 6 gems of 5, so 100 - 30 = 70 remain; that is below the winning count, so
        // the countdown goes and Timer() returns null.
        Kill(leader, me);
        Do("wait 1");
        Assert.Null(Timer());
        Assert.Equal(70, leader.CurrentGems);

        // The player and the second robot both reach 100 gems and tie at the top, and the match
        // ends as a loss, not a victory.
        me.ChangeMoneys(100);
        Robots[1].ChangeMoneys(100);
        string screen = Do("wait 12");
        Assert.True(mode.IsGameOver);
        Assert.Contains("Title: \"Game Over\"", screen);
        Assert.DoesNotContain("Retry", Do("wait 3"));
    }

    [Fact]
    public void GemDrops_NoneBelowFiveAndFewerWithGemResearch() {
        Match(ArenaSceneBuilder.SoloContend);
        var poor = Robots[0];
        // With 4 gems, below 5, nothing drops and the robot keeps all 4.
        poor.ChangeMoneys(4);
        Kill(poor, me);
        Do("wait 0.5");
        Assert.Empty(Gems());
        Assert.Equal(4, poor.CurrentGems);

        var saver = Robots[1];
        // With the gem research, 50 gems drop only 5 gems of 5 each and leave 25.
        saver.DOCheatResearch((int)EREASEARCH_UPGRADE.GEM_UP);
        saver.ChangeMoneys(50);
        Kill(saver, me);
        Do("wait 0.5");
        Assert.Equal(5, Gems().Count);
        Assert.Equal(25, saver.CurrentGems);
    }

    [Fact]
    public void Teams_ColoursNoFriendlyFireAndTheTeamSumDecides() {
        // Arena_Contend is the teamed map, and the player starts in its west part, x below -9.
        Match("Arena_Contend");
        Assert.True(me.Pawn.Location.x < -9f);
        var red = mode.PlayerList.Where(p => 0 == p.TeamID).ToList();
        var blue = mode.PlayerList.Where(p => 1 == p.TeamID).ToList();
        Assert.Equal(3, red.Count);
        Assert.Equal(3, blue.Count);
        Assert.All(red, p => Assert.Equal(Color.red, p.PlayerColor));
        Assert.All(blue, p => Assert.Equal(Color.blue, p.PlayerColor));
        // Each pawn carries the same team as its controller.
        Assert.All(mode.PlayerList, p => Assert.Equal(p.TeamID, p.Pawn.TeamID));
        var allies = red.OfType<AIRobot>().ToList();
        // The robots on the player's side are all of the very hard type.
        Assert.All(allies, a => Assert.Equal(EAI_TYPE.VERY_HARD, a.AIType));

        // the shots fly through the ally in front into the enemy behind
        Place(me.Pawn, -3f, 2f);
        // All three stand on x = -3: the player at z 2 fires toward the ally at 0.5 and the enemy
        // at -1 behind it.
        Place(allies[0].Pawn, -3f, 0.5f);
        Place(blue[0].Pawn, -3f, -1f);
        // Fire is held for 30 frames between down and up.
        Do("fire down");
        Do("frames 30");
        Do("fire up");
        Do("wait 1");
        Assert.Equal(allies[0].Pawn.MaxHealth, allies[0].Pawn.Health);
        Assert.True(blue[0].Pawn.Health < blue[0].Pawn.MaxHealth);

        ((AIPlayer)blue[0]).ChangeMoneys(60);
        allies[0].ChangeMoneys(50);
        allies[1].ChangeMoneys(50);
        string screen = Do("wait 1");
        Assert.Equal("00:10", Timer());
        Assert.Contains("Rank1: Rank=\"\"  Name=Red  Score=100", screen);
        Assert.Contains("Rank2: Rank=\"\"  Name=Blue  Score=60", screen);
        Assert.Contains("Title: Victory!", Do("wait 11"));
    }

    [Fact]
    public void Survival_RelivedGetPlayerRestartAndRobotsANewHero() {
        Match("Arena_Survival");
        var restarted = new List<AIController>();
        // Records every controller sent with the PlayerRestart message, in order.
        Messenger<AIController>.AddListener(MessageTypes.PlayerRestart, restarted.Add);
        var heroes = Robots.Select(r => r.Pawn.PawnID).ToList();
        var victim = Robots[0];
        // 40 gems drop 6 gems and leave 10, which the relive keeps.
        victim.ChangeMoneys(40);
        foreach (var r in Robots) {
            Kill(r, me);
        }
        Do("wait 0.5");
        Assert.Equal(6, Gems().Count);
        Assert.Equal(10, victim.CurrentGems);
        Do("wait 2.6");
        // Sequence equality demands that each robot restarted once, in the mode's list order.
        Assert.Equal(Robots, restarted);
        Assert.All(Robots, r => Assert.True(r.Pawn.IsAlive));
        // At least one robot came back with a different PawnID.
        Assert.NotEqual(heroes, Robots.Select(r => r.Pawn.PawnID).ToList());
        Assert.Equal(10, victim.CurrentGems);
        Freeze();

        Kill(me, victim);
        Do("wait 3.1");
        // The player is relived too and recorded last, after the robots.
        Assert.Same(me, restarted.Last());
        Assert.True(me.Pawn.IsAlive);
        // 100 gems start the countdown that ends in Victory within the 12 s.
        me.ChangeMoneys(100);
        Assert.Contains("Title: Victory!", Do("wait 12"));
        Assert.Contains("SurvivalTime: 00:20", Do("wait 3"));   // the game clock since the start, not the wall clock
    }

    [Fact]
    public void Tutorial_WeaponBeanRobotThenNoLongerNewAndVictory() {
        // Built without Match: a plain session on the tutorial scene, with no weapon keys set and
        // mode unset.
        game = Play.Session();
        game.Start("NewGuide");
        me = GameManager.Instance.GPlayer;
        // The weapon hint is absent after one second and shown after the second.
        Assert.DoesNotContain("Tuto_SelectWeap", Do("wait 1"));
        string screen = Do("wait 1");
        Assert.Contains("Tuto_SelectWeap: Hint=\"Pick a weapon\"", screen);
        Assert.Contains("[Card0]", screen);

        // Picking a card ends the weapon step and starts the move step, which shows only the move
        // stick.
        screen = Do("card 0");
        Assert.DoesNotContain("Tuto_SelectWeap", screen);
        Assert.Contains("Tuto_MoveRole", screen);
        Assert.Contains("JoyMove", screen);
        Assert.DoesNotContain("JoyRotate", screen);
        Assert.DoesNotContain("BtnFire", screen);

        // The walk ends the move step and scores 10, and the tutorial robot appears with PawnID
        // 1000.
        screen = Do("move 0 1 50");
        Assert.DoesNotContain("Tuto_MoveRole", screen);
        Assert.Equal(10, me.CurrentScore);
        var idiot = game.FindGameObject("Tuto_IdiotAI").GetComponent<AAgent>();
        Assert.True(idiot.gameObject.activeInHierarchy);
        Assert.Equal(1000, idiot.PawnID);
        // The kill step shown decides the attack: the aim stick if the joystick version is on
        // screen, the fire button otherwise.
        bool joy = screen.Contains("Tuto_KillEnemyJoy");
        Assert.Contains(joy ? "JoyRotate" : "BtnFire", screen);
        // NewUser stays non-zero until the robot falls.
        Assert.NotEqual(0, PlayerPrefs.GetInt("NewUser", 1));

        // walk up to the robot and hit it until it falls
        for (int i = 0; i < 10 && idiot.IsAlive; i++) {
            Vector3 d = idiot.Location - me.Pawn.Location;
            // Invariant culture writes the numbers with a dot whatever the machine's culture.
            string dir = d.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + d.z.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (d.magnitude > 1.8f) {
                // Walks only beyond 1.8; the third number is (distance - 1.6) × 15 cut to an int,
                // e.g. 4.0 away gives 36.
                Do("move " + dir + " " + (int)((d.magnitude - 1.6f) * 15f));
            }
            if (joy) {
                Do("aim " + dir + " 30");
            }
            else {
                Do("fire down");
                Do("frames 30");
                Do("fire up");
            }
            Do("wait 1");
        }
        // Once killed, the robot is deactivated and NewUser is cleared to 0.
        Assert.False(idiot.gameObject.activeInHierarchy);
        Assert.Equal(0, PlayerPrefs.GetInt("NewUser", 1));
        screen = Do("wait 3");
        Assert.Contains("Title: Victory!", screen);
        // The finished tutorial shows a score of 888 and all three stars.
        Assert.Contains("CurrScore: 888", screen);
        Assert.Contains("PanelStars: (Star1)  (Star2)  (Star3)", screen);
    }

    [Fact]
    public void Tutorial_GunsAutoAimAtTheRobot() {
        game = Play.Session();
        int card = -1;
        // Each restart offers the cards again; up to nine tries until AllUpMap holds the guns
        // upgrade, whose index is the card to pick.
        for (int i = 0; i < 9 && 0 > card; i++) {     // a new tutorial until guns are offered
            game.Start("NewGuide");
            me = GameManager.Instance.GPlayer;
            Do("wait 2");
            card = System.Array.IndexOf(me.RMModifier.AllUpMap, (int)EREASEARCH_UPGRADE.WEAPON_GUNS);
        }
        Do("card " + card);
        Do("move 0 1 50");                              // north to the bean; the robot lies east
        var idiot = game.FindGameObject("Tuto_IdiotAI").GetComponent<AAgent>();
        // Fire with no aim command, so the hit shows the gun turning toward the robot by itself.
        Do("fire down");
        Do("frames 30");
        Do("fire up");
        Do("wait 1");
        Assert.True(idiot.Health < idiot.MaxHealth);
    }
}
