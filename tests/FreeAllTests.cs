/*
 * Plays whole free-for-all matches through one static host session and checks the arena's
 * singletons as well as the printed screen. Match and Retry set up a playable match: pick a card,
 * wait out the spawn shield, then switch invincibility on with cheat key 1. Die switches it off
 * again before a robot's lethal hit and waits for the over panel. Hit calls TakeDamage directly,
 * as a weapon hit does, so kills, credit and drops happen without any aiming. Each test seeds
 * saved progress when it opens a session, and tests that set the static ad flags clear them again
 * in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using static EREASEARCH_UPGRADE;

// The free-for-all arena from weapon choice to game over, retry and home, played through the host.
public class FreeAllTests {
    /// <summary>
    /// Each test reassigns this and every helper reads it, so no helper works before a session has
    /// been started.
    /// </summary>
    static HostSession game;
    /// <summary>
    /// Read fresh on each use because Retry puts a new player object in place.
    /// </summary>
    static AIPlayer Player { get { return GameManager.Instance.GPlayer; } }
    static int Money { get { return PlayerPrefsManager.Instance.PlayerMoney; } }

    // Runs a typed command; no script may have thrown.
    static string Do(string command) {
        string screen = game.Execute(command);
        // Errors are checked after every command, so a failure points at the first command that
        // follows a thrown exception.
        Assert.Empty(game.Errors);
        return screen;
    }

    // A match: a gun, bow or staff picked (no side effects); after the spawn shield (3 s) the player is made
    // invincible (cheat key 1) so that the robots cannot end it; key 1 again before the player is hit.
    static void Match(int gems = 0, int hero = 0) {
        game = Play.Session(_ => {
            Play.Progress(0, gems);
            PlayerPrefs.SetString("PlayerName", "Bob");
            PlayerPrefs.SetInt("HeroUsed", hero);
        });
        game.Start("Arena_FreeAll");
        Do("wait 1");
        // Picks the first offered card whose id is at or above WEAPON_GUNS, that is, a weapon
        // card.
        Do("card " + Array.FindIndex(Player.RMModifier.AllUpMap, id => (int)WEAPON_GUNS <= id));
        Do("wait 2.5");
        Do("key 1");
    }

    static List<AIRobot> Robots() {
        // Dead robots and robots without a pawn are left out, so the count drops on a kill and
        // rises again on a respawn.
        return Object.FindObjectsOfType<AIRobot>().Where(r => null != r.Pawn && r.Pawn.IsAlive).ToList();
    }

    /// <summary>
    /// A level-1 robot gives the known 10 experience and 5 gems; First throws if no such robot is
    /// alive.
    /// </summary>
    static AIRobot LowRobot() { return Robots().First(r => 1 == r.CurrentLevel); }

    static void Hit(AIController victim, AIController by, int damage, int dmgType = 0) {
        victim.Pawn.TakeDamage(damage, by.Pawn, Vector3.zero, Vector3.zero, dmgType);   // as a weapon hit does
    }

    static void KillTwo() { Robots().Take(2).ToList().ForEach(r => Hit(r, Player, 99999)); }

    // A robot kills the player; returns the screen once the over panel has played out.
    static string Die() {
        Do("key 1");
        // Key 1 turns invincibility back off first; without that step the lethal hit would not end
        // the match.
        Hit(Player, Robots()[0], 99999);
        return Do("wait 3.5");
    }

    static void Retry(string button = "BtnRetry") {
        Do("press " + button);
        Do("wait 1");
        // After a retry any card is taken, unlike in Match; the shield wait and cheat key follow
        // as before.
        Do("card 0");
        Do("wait 2.5");
        Do("key 1");
    }

    static void Shown(string screen, params string[] parts) {
        Assert.All(parts, part => Assert.Contains(part, screen));
    }

    // Whether the text shows within 3 s (the info line queues its messages).
    static bool Shows(string text) {
        // Polls one frame at a time and stops as soon as the text appears; the last check reports
        // whether it showed within the 150 frames.
        for (int i = 0; i < 150 && !game.Texts().Contains(text); i++) {
            game.Frames(1);
        }
        return game.Texts().Contains(text);
    }

    // As a research card does.
    static void Research(EREASEARCH_UPGRADE research) { Player.DoResearch((int)research); }

    /// <summary>
    /// Casting the research id to the enum gives its name, which serves as the localisation key of
    /// the message shown.
    /// </summary>
    static string Name(int research) { return XLocalization.Get(((EREASEARCH_UPGRADE)research).ToString()); }

    [Fact]
    public void WeaponChoice_CardGivesTheWeapon_RandomToggleRotates() {
        game = Play.Session();
        game.Start("Arena_FreeAll");
        Assert.Contains("[Card2]", Do("wait 1"));
        int[] offered = Player.RMModifier.AllUpMap.Take(3).ToArray();
        // The three offered cards are distinct weapon research ids from 51 to 55, and the chosen
        // weapon id is the card id minus 51, so card 53 gives weapon 2.
        Assert.All(offered, id => Assert.InRange(id, 51, 55));
        Assert.Equal(3, offered.Distinct().Count());

        Do("card 1");
        Assert.True(Shows(Name(offered[1])));
        Assert.Equal(offered[1] - 51, Player.Pawn.CurrWeapon.WeaponID);
        Assert.Contains(offered[1], Player.ReasearchComp.aRecordValue);
        Assert.DoesNotContain("[Card", Do("wait 1"));

        // A later session with three games played and the random toggle on skips the card and
        // starts on weapon 0. Each restart of the arena then moves one weapon along, wrapping
        // after 5, while the robots keep weapon 0.
        game = Play.Session(_ => Play.Progress(gamesPlayed: 3));
        game.Start("MainMenu");
        Do("toggle on");
        Do("press BtnPlay");
        Assert.DoesNotContain("[Card", Do("wait 1"));
        Assert.Equal(0, Player.Pawn.CurrWeapon.WeaponID);
        for (int n = 1; n <= 5; n++) {
            game.Start("Arena_FreeAll");
            Assert.Equal(n % 5, Player.Pawn.CurrWeapon.WeaponID);
        }
        Assert.All(Robots(), r => Assert.Equal(0, r.Pawn.CurrWeapon.WeaponID));
        Do("show");
    }

    [Fact]
    public void Kills_GiveExperienceScoreGemsAndHud_RobotsComeBackTwoEveryThreeSeconds() {
        Match();
        Hit(LowRobot(), Player, 99999);
        string screen = Do("wait 1");
        Assert.Equal(10, Player.CurrentExper);          // GiveExper(level 1) = 10, x1 for the player: 1000 points
        Shown(screen, "Gems: \"x 5\"", "Score: 1000", "ExpBar: 0.67");    // 10 of the 15 to level 2
        screen = Do("key 5");                           // +2000; the board ranks as of the last tick
        int rank = GameManager.Instance.GMode.RankingList.IndexOf(Player) + 1;
        Assert.InRange(rank, 1, 7);
        // The \S* around each value lets colour tags wrap it. The rank is read from the ranking
        // list, so the check holds wherever the player placed.
        Assert.Matches("RankSelf: Rank=\\S*#" + rank + "\\S*  Name=\\S*Bob\\S*  Score=\\S*3000", screen);
        Shown(screen, "Rank1: Rank=\"<color=#ffff00>1</color>\"", "Rank2: Rank=\"<color=#00ff00>2</color>\"");

        foreach (int face in new[] { 1, 0 }) {          // a potion on one face of three (a hit rolls for curse bombs first)
            int potions = Object.FindObjectsOfType<APickup_Health>().Length;
            AIRobot victim = Robots()[0];
            Vector3 spot = victim.Pawn.Location;
            // Searches seeds 0 to 998 for the first whose next three draws of Random.Range(0, 3)
            // all equal the face, then reseeds with it. That way, whichever of those draws the
            // drop code uses gives the chosen face: face 1 drops nothing, and face 0 drops one
            // potion at the victim's x.
            Random.InitState(Enumerable.Range(0, 999).First(seed => {
                Random.InitState(seed);
                return Enumerable.Range(0, 3).All(_ => face == Random.Range(0, 3));
            }));
            Hit(victim, Player, 99999);
            var drops = Object.FindObjectsOfType<APickup_Health>().Skip(potions).ToList();
            Assert.Equal(0 == face ? 1 : 0, drops.Count);
            Assert.All(drops, d => Assert.Equal(spot.x, d.Location.x, 2));
        }

        Robots().ForEach(r => Hit(r, Player, 99999));
        game.Frames(1);
        Assert.Empty(Robots());
        var spawned = new List<float>();
        // Records the time whenever the live count grows, for at most 300 frames or until three
        // robots have come back. The gaps, rounded to 0.1 s, must be 1 s and then 2 s.
        for (int i = 0; i < 300 && spawned.Count < 3; i++) {
            game.Frames(1);
            if (Robots().Count > spawned.Count) {
                spawned.Add(Time.time);
            }
        }
        Assert.Equal(new[] { 1.0, 2.0 }, spawned.Skip(1).Select((t, i) => Math.Round(t - spawned[i], 1)));

        Do("wait 3");                                   // past the spawn shield
        AIRobot bomber = Robots()[0];
        int score = bomber.CurrentScore;
        Hit(bomber, bomber, 99999);                     // its own plain bomb: no kill to credit
        Assert.Equal(score, bomber.CurrentScore);
        Do("wait 1");
    }

    [Fact]
    public void LevelUp_ShowsResearchCards_PendingLevelsReopen_MaxIs25() {
        Match();
        string screen = Do("key 2");                    // cheat: +1 level
        Assert.Equal(2, Player.CurrentLevel);
        Shown(screen, "Level: \"Lv 2\"", "[Card0]");
        int id = Player.RMModifier.AllUpMap[0];
        string icon = TDataTable_Reasearch.Instance.GetIcon(id);
        Assert.Matches("Card0\n  \\[Card0]\n  Face: .*Icon=Icons/" + icon + "\n", screen);   // the card's face
        Do("card 0");
        Assert.Contains(id, Player.ReasearchComp.aRecordValue);
        Assert.DoesNotContain("[Card", Do("wait 1"));
        Assert.True(Shows(Name(id)));

        Do("key 3");                                    // +5 levels: five picks, the panel reopens after each flip
        for (int i = 0; i < 5; i++) {
            Assert.Contains("[Card1]", Do("card 1"));
            screen = Do("wait 1");
        }
        Assert.DoesNotContain("[Card", screen);
        // Seven records: the weapon from Match, the level-2 card and the five picks.
        Assert.Equal(7, Player.ReasearchComp.aRecordValue.Count);

        // Four more jumps of +5 would take level 7 to 27; the level stops at 25 and the HUD shows
        // MAX.
        for (int i = 0; i < 4; i++) {
            Do("key 3");
        }
        Assert.Contains("Level: MAX", Do("key 2"));
        Assert.Equal(25, Player.CurrentLevel);
        Do("show");
    }

    [Fact]
    public void Research_ChangesTheSoldier_HeroGeniusHealsOnKills() {
        Match(hero: 1);                                 // Boxer: 400 HP, armour 1 (+1 mastery), HP_UP, genius KILL_ADDHP
        Do("key 1");
        var soldier = (ASoldier)Player.Pawn;
        Assert.Equal(500, soldier.MaxHealth);
        Research(HP_UP);
        Assert.Equal(600, soldier.MaxHealth);
        Research(ADD_MOVESPEED);
        Assert.Equal(3.5f, soldier.MoveComp.MaxMoveSpeed);     // +0.5

        AIRobot robot = LowRobot();
        int hp = soldier.Health;
        Hit(Player, robot, 100);
        Assert.Equal(hp - 94, soldier.Health);          // armour 1: x 1/1.06
        Research(ARMOR_UP);
        Hit(Player, robot, 100, 20000);                 // a bullet
        Assert.Equal(hp - 94 - 70, soldier.Health);     // armour 1 + 6: x 1/1.42
        Research(DMG_MELEES);
        Hit(Player, robot, 100, 20000);
        Hit(Player, robot, 100);                        // melee: -35 %
        hp -= 94 + 70 + 70 + 45;
        Assert.Equal(hp, soldier.Health);

        Research(GEM_UP);
        Research(EXPR_UP);
        Hit(robot, Player, 99999);
        // GEM_UP raises the reward for a level-1 kill from 5 gems to 6.
        Assert.Equal(6, Player.CurrentGems);
        Assert.Equal(2, Player.CurrentLevel);           // 10 x 1.5 = 15, the exact step to level 2
        Assert.Equal(0, Player.CurrentExper);
        // The kill heals 100 plus up to 300 more, in proportion to the health missing out of 600.
        // For example, at 300 health it heals 100 + 0.5 × 300 = 250, and the int cast truncates
        // any fraction.
        Assert.Equal(hp + (int)(100 + (1 - hp / 600f) * 300), soldier.Health);

        Research(LVUP_ADDHP);
        hp = soldier.Health;
        Hit(Player, Robots()[0], 300, 20000);           // 211 through the armour
        Do("key 2");
        // LVUP_ADDHP heals 300 on the level up from key 2, so health ends 300 above what the 211
        // hit left.
        Assert.Equal(hp - 211 + 300, soldier.Health);

        Research(SPEC_FLAMEBURN);                       // each specialisation replaces the last
        Research(SPEC_SNIPER);
        Research(SPEC_GATLIN);
        AIRobot target = Robots()[0];
        // The damage type is built from the current weapon's fire component. No burn buff and a
        // zero sniper value show that only the gatling specialisation is left.
        Hit(target, Player, 10, WeaponHelper.CombDamageType(soldier.CurrWeapon.FireComp));
        Assert.Null(target.Pawn.BuffsComp.GetBuff_BurnFire());
        Assert.Equal(0f, Player.ReasearchComp.Value(SPEC_SNIPER));
        Do("show");
    }

    [Fact]
    public void PlayerDeath_CreditsTheKiller_PanelCountsScoreStarsBestAndGems() {
        Match(gems: 7);
        Hit(LowRobot(), Player, 99999);
        Do("key 5");                                    // cheat: +2000 score
        AIRobot killer = Robots().First();
        int killerScore = killer.CurrentScore;
        Do("key 1");
        Hit(Player, killer, 100);
        Assert.Matches("HealthBar \\(Bob\\)\n  200\n  TeamName: Bob", Do("frames 1"));

        Hit(Player, killer, 99999);
        // Killing the player credits the robot with 1000 times its type plus one, e.g. 2000 for
        // type 1.
        Assert.Equal(killerScore + 100 * 10 * ((int)killer.AIType + 1), killer.CurrentScore);
        Assert.True(Camera.main.GetComponent<Grayscale>().enabled);
        // The over panel waits about a second after the death: it is absent at 0.98 s, and two
        // frames later its score counter reads 0.
        Assert.DoesNotContain("Panel_OverGame", Do("wait 0.98"));
        Assert.Contains("CurrScore: 0", Do("frames 2"));    // counts up from 0 a second after the death
        Shown(Do("wait 3.5"), "Title: \"Game Over\"", "CurrScore: 3000", "(NewRecord)",
            "PanelStars: (Star1)", "GiveGems=\"x 5\"", "buttons: [BtnRetry] [BtnHome]");   // 1 star: 2000 <= 3000 < 5000
        // 12 is the 7 seeded gems plus 5 for the single level-1 kill.
        Assert.Equal(12, Money);
        Assert.Equal(3000, PlayerPrefs.GetInt("ARENA_FREEALL_BestScore"));
        Assert.Equal(1, PlayerPrefs.GetInt("KilledCount"));
        Do("show");
    }

    [Fact]
    public void Retry_StartsANewSoldierAndWeaponChoice_HomeShowsTheResultsInTheMenu() {
        Match(gems: 3);
        // One below the unlock count, so this match's single kill brings it to 20 and opens
        // Survival.
        PlayerPrefs.SetInt("KilledCount", 19);
        Hit(LowRobot(), Player, 99999);
        AIPlayer first = Player;
        Die();

        Do("press BtnRetry");
        Assert.NotSame(first, Player);
        // Retry builds a new player and a full field of seven robots, and counts a second begun
        // game.
        Assert.Equal(7, Robots().Count);
        Assert.Equal(2, PlayerPrefs.GetInt("TotalBegunPlayCount"));
        string screen = Do("wait 1");
        Assert.Contains("[Card0]", screen);
        Assert.DoesNotContain("Panel_OverGame", screen);
        Do("card 0");
        Do("wait 2.5");
        Do("key 1");
        Die();
        screen = Do("press BtnHome");
        Assert.StartsWith("== MainMenu ==", screen);
        // The menu shows the best of 1000 from the first match's one kill, and 3 + 5 gems.
        Shown(screen, "BestScore=1000", "GemNums=8");
        Assert.Equal(20, PlayerPrefs.GetInt("KilledCount"));
        Do("press BtnRight");
        screen = Do("press BtnRight");                  // Survival opens at 20 kills
        Assert.Contains("Survival", screen);
        Assert.DoesNotContain("Kills needed", screen);
        Assert.Equal(1, PlayerPrefs.GetInt("ARENA_SURVIVAL_Unlocked"));
        Do("show");
    }

    [Fact]
    public void HudExit_EndsAsALossWithoutRetry_KeepsAHigherBest() {
        Match();
        PlayerPrefs.SetInt("ARENA_FREEALL_BestScore", 5000);
        Hit(LowRobot(), Player, 99999);
        Do("press BtnExit");
        string screen = Do("wait 3.5");
        Shown(screen, "Title: \"Game Over\"", "CurrScore: 1000");
        // Exiting still ends the match as Game Over but offers only Home. The 1000 scored stays
        // below the seeded best of 5000, so no record is set.
        Assert.DoesNotContain("NewRecord", screen);
        Assert.Contains("buttons: [BtnHome]", screen);
        Assert.True(Player.Pawn.IsAlive);
        Assert.Equal(5000, PlayerPrefs.GetInt("ARENA_FREEALL_BestScore"));
        // The kill's gems are still paid, although the player never died.
        Assert.Equal(5, Money);
        Assert.Equal(1, PlayerPrefs.GetInt("KilledCount"));
        Do("show");
    }

    [Fact]
    public void AfterMatchAds_OnlyWhenTheAdIsReady() {
        Match();
        KillTwo();                                      // 10 gems: a reward the ad may double
        string screen = Die();
        Assert.Contains("GiveGems=\"x 10\"", screen);
        // With no rewarded ad ready there is no doubling button, and only the 10 gems are paid.
        Assert.DoesNotContain("BtnADSGems", screen);
        Assert.Equal(10, Money);
        try {
            // These static flags make the ad report ready and rewarding; finally clears them so
            // later tests see no ad.
            admob.Admob.TestRewardedReady = admob.Admob.TestRewardGiven = true;
            Retry();
            KillTwo();
            Assert.Contains("[BtnADSGems]", Die());
            // The second match pays 10 more on the panel. Pressing the ad button pays the same
            // amount again, 30 in all, and hides the button.
            Assert.Equal(20, Money);
            screen = Do("press BtnADSGems");
            Assert.Contains("GiveGems=\"x 20\"", screen);
            Assert.DoesNotContain("BtnADSGems", screen);
            Assert.Equal(30, Money);
        }
        finally {
            admob.Admob.TestRewardedReady = admob.Admob.TestRewardGiven = false;
        }
        Do("show");
    }

    [Fact]
    public void Retry_FreeThreeTimesThenForGems_NoneWhenUnpaid_InterstitialEveryThirdGame() {
        Match(gems: 7);
        int shown = 0;
        // Counts interstitial events; the handler is removed in finally so it does not outlive the
        // test.
        admob.AdmobEventHandler count = (e, m) => shown++;
        admob.Admob.Instance().interstitialEventHandler += count;
        admob.Admob.TestInterstitialReady = true;
        try {
            var seen = new List<int>();
            for (int n = 1; n <= 3; n++) {
                Assert.Contains("buttons: [BtnRetry] [BtnHome]", Die());
                seen.Add(shown);
                Retry();
            }
            // The counts are read before each retry: the interstitial fires once, at the end of
            // the third game.
            Assert.Equal(new[] { 0, 0, 1 }, seen);
            string screen = Die();                      // game 4: 5 gems
            // The fourth game's retry costs 5 gems, leaving 2 of the 7.
            Shown(screen, "buttons: [BtnGEMRetry] [BtnHome]", "GEMRetry=\"- 5\"");
            Retry("BtnGEMRetry");
            Assert.Equal(2, Money);
            // With too few gems for the next paid retry only Home remains, and no second
            // interstitial has fired.
            Assert.Contains("buttons: [BtnHome]", Die());   // game 5: 10 gems, 2 left
            Assert.Equal(1, shown);
        }
        finally {
            admob.Admob.TestInterstitialReady = false;
            admob.Admob.Instance().interstitialEventHandler -= count;
        }
        Do("show");
    }

    [Fact]
    public void Joysticks_APressIsOneInput_AfterWeaponChanges() {
        Match();                                        // a gun: the fire button
        int stops = 0;
        Research(WEAPON_GLOVES);                        // a button weapon to another
        Player.Pawn.CurrWeapon.OnNotify_FireFinished += w => stops++;
        Do("fire down");
        Do("fire up");
        // One press and release must finish firing exactly once after the swap.
        Assert.Equal(1, stops);
        Research(WEAPON_BOW);
        Research(WEAPON_STAFF);                         // a stick weapon to another
        stops = 0;
        // Subscribes on the weapon that is current after the swaps, and counts afresh from 0.
        Player.Pawn.CurrWeapon.OnNotify_FireFinished += w => stops++;
        Do("aim 1 0 5");
        Assert.Equal(1, stops);
        Do("show");
    }

    [Fact]
    public void Camera_FollowsThePlayer_ZoomsOutGreyOnDeath_HawkEyeWithEye() {
        Match();
        Camera cam = Camera.main;
        var follow = cam.GetComponent<SmoothFollow2D>();
        Assert.Equal(6f, cam.orthographicSize);
        Vector3 from = Player.Pawn.Location;
        Do("move 1 0 50");
        // The screen prints the camera's x and z. After a walk of more than 2 units the camera
        // must be within 0.2 of the pawn, with its size still 6.
        var shown = Regex.Match(Do("wait 1"), "Main Camera: x=(\\S+) z=(\\S+) size=6\n").Groups;
        Vector3 at = Player.Pawn.Location;
        Assert.True(at.x - from.x > 2f);
        var inv = CultureInfo.InvariantCulture;
        Assert.True(new Vector2(float.Parse(shown[1].Value, inv) - at.x, float.Parse(shown[2].Value, inv) - at.z).magnitude < 0.2f);

        Research(EYE);
        Do("wait 1");
        // EYE widens the view from 6 to 6.7 within a second.
        Assert.Equal(6.7f, cam.orthographicSize, 3);

        Do("key 1");
        Hit(Player, Robots()[0], 99999);
        // On death following stops at once, greyscale turns on, and the view later zooms out to
        // 8.7.
        Assert.False(follow.enabled);
        Assert.True(cam.GetComponent<Grayscale>().enabled);
        Assert.Contains(" size=8.7 (gray)\n", Do("wait 3.5"));

        Retry();
        // Retry restores size 6, colour and following, with the new player as the target.
        Assert.Equal(6f, cam.orthographicSize, 3);
        Assert.False(cam.GetComponent<Grayscale>().enabled);
        Assert.True(follow.enabled);
        Assert.Same(Player.transform, follow.target);
        Do("show");
    }
}
