/*
 * Exercises the main menu by pressing its buttons in a host session, reading both the screen text
 * and the PlayerPrefs the menu writes. Saved progress is seeded through the session callback
 * before the scene starts. The rewarded-ad test flags are static, so the test that sets them
 * clears them again in finally.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MainMenuTests {
    [Fact]
    public void BrowsingArenas_ShowsLockAndPlayStoresTheChoice() {
        var game = Play.Session();
        string screen = game.Start("MainMenu");
        Assert.Contains("ArenaName: \"Free For All\"", screen);
        // The first arena has no left arrow.
        Assert.DoesNotContain("[BtnLeft]", screen);

        game.Execute("press BtnRight");
        screen = game.Execute("press BtnRight");
        Assert.Contains("Survival", screen);
        // Two steps right reach Survival, locked at 0 of 20 kills; being last and locked, it shows
        // neither a play button nor a right arrow.
        Assert.Contains("Kills needed: 0 / 20", screen);
        Assert.DoesNotContain("[BtnPlay]", screen);      // a locked arena cannot be played
        Assert.DoesNotContain("[BtnRight]", screen);

        screen = game.Execute("press BtnLeft");
        Assert.Contains("Gem Contest", screen);

        // A one-letter name does not start the game: no scene is stored and the arena's play count
        // stays 0.
        game.Execute("type B");
        game.Execute("press BtnPlay");
        Assert.Equal("MainMenu", PlayerPrefs.GetString("LoadSceneName"));
        Assert.Equal(0, PlayerPrefs.GetInt("ARENA_CONTEND_Play", 0));

        game.Execute("type Bob");
        game.Execute("press BtnPlay");
        // A valid name is saved together with the arena's play count, its index 1 and the scene to
        // load.
        Assert.Equal("Bob", PlayerPrefs.GetString("PlayerName"));
        Assert.Equal(1, PlayerPrefs.GetInt("ARENA_CONTEND_Play", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("MapLastID"));
        Assert.Equal("Arena_Contend", PlayerPrefs.GetString("LoadSceneName"));
        Play.NoExceptions();
    }

    [Fact]
    public void SavedProgress_ShowsBestScoreStarsAndGems() {
        var game = Play.Session(_ => {
            Play.Progress(gamesPlayed: 1, gems: 250);
            PlayerPrefs.SetInt("ARENA_FREEALL_BestScore", 6000);
        });
        string screen = game.Start("MainMenu");
        var texts = game.Texts().ToList();
        Assert.Contains("6000", texts);
        Assert.Contains("250", texts);
        // A best of 6000 earns two stars, the range from 5000 up, but not three.
        Assert.Contains("(Star2)", screen);
        Assert.DoesNotContain("(Star3)", screen);
    }

    [Fact]
    public void HeroGallery_BuysWithEnoughGemsAndSelects() {
        var game = Play.Session(_ => Play.Progress(gamesPlayed: 1, gems: 250));
        game.Start("MainMenu");
        string screen = game.Execute("press SkinBtn");
        Assert.Contains("Boxer", screen);

        game.Execute("hero 1 buy");
        // Buying hero 1 takes 100 of the 250 gems and unlocks it.
        Assert.Equal(150, Singleton<PlayerPrefsManager>.Instance.PlayerMoney);
        Assert.False(Singleton<PlayerPrefsManager>.Instance.IsHeroLocked(1));

        game.Execute("hero 2 buy");
        // The next purchase is refused with 150 left: no gems are taken and the hero stays locked.
        Assert.Equal(150, Singleton<PlayerPrefsManager>.Instance.PlayerMoney);
        Assert.True(Singleton<PlayerPrefsManager>.Instance.IsHeroLocked(2));

        game.Execute("hero 1 select");
        Assert.Equal(1, Singleton<PlayerPrefsManager>.Instance.HeroUsed);
        Play.NoExceptions();
    }

    [Fact]
    public void RewardedGems_OnlyWhenTheAdIsReadyAndRewards() {
        var game = Play.Session(_ => Play.Progress(gamesPlayed: 3, gems: 10));
        string screen = game.Start("MainMenu");
        // The plus button is drawn only when a rewarded ad is ready, so the scene is restarted
        // after the flag is set.
        Assert.DoesNotContain("[GemBtnPlus]", screen);
        try {
            admob.Admob.TestRewardedReady = true;
            admob.Admob.TestRewardGiven = true;
            screen = game.Start("MainMenu");
            Assert.Contains("[GemBtnPlus]", screen);
            game.Execute("press GemBtnPlus");
            // A rewarded view adds 100 gems.
            Assert.Equal(110, Singleton<PlayerPrefsManager>.Instance.PlayerMoney);

            admob.Admob.TestRewardGiven = false;
            game.Start("MainMenu");
            game.Execute("press GemBtnPlus");
            // When the ad gives no reward, no gems are added.
            Assert.Equal(110, Singleton<PlayerPrefsManager>.Instance.PlayerMoney);
            Assert.Contains("ArenaName: \"Gem Contest\"", game.Execute("press BtnRight"));    // the arrows work again
        }
        finally {
            admob.Admob.TestRewardedReady = false;
            admob.Admob.TestRewardGiven = false;
        }
    }

    [Fact]
    public void QuitAndRating_ReachTheApplication() {
        var game = Play.Session(_ => Play.Progress(gamesPlayed: 5));
        game.Start("MainMenu");
        // Each button's outcome shows as a note on the screen: rating and more games open store
        // pages, and quit reaches Application.Quit.
        Assert.Contains("note: opened https://play.google.com/store/apps/details?id=com.cyvator.shooterio", game.Execute("press BtnRating"));
        Assert.Contains("note: opened https://play.google.com/store/apps/details?id=com.cyvator.miniwars", game.Execute("press BtnMoreGames"));
        Assert.Contains("note: the game quit (Application.Quit)", game.Execute("press BtnQuit"));
    }
}
