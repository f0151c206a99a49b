/*
 * Plays the game from the main menu as a player would: types a name, presses play, then checks the
 * arena objects and the text screen the host returns. The free-for-all must start with the named
 * player and at least three live robots, each on a spawn point, and with a HUD at zero.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchStartTests {
    [Fact]
    public void PlayFromTheMenu_StartsAFreeForAllWithRobotsAndHud() {
        var game = Play.Session();
        game.Start("MainMenu");
        game.Execute("type Bob");
        string screen = game.Execute("press BtnPlay");
        Assert.StartsWith("== Arena_FreeAll ==", screen);

        var mode = game.Find<GameMode_FreeAll>();
        var player = GameManager.Instance.GPlayer;
        Assert.NotNull(player.Pawn);
        Assert.Equal("Bob", player.PlayerName);
        var robots = Object.FindObjectsOfType<AIRobot>().Where(r => null != r.Pawn).ToList();
        Assert.True(robots.Count >= 3, screen);
        var spawns = Object.FindObjectsOfType<SpawnPoint>();
        // The player's pawn is checked along with the robots, and each pawn must stand within 3
        // units of some spawn point.
        Assert.All(robots.Select(r => r.Pawn.Location).Append(player.Pawn.Location),
            p => Assert.Contains(spawns, s => (s.Location - p).magnitude < 3f));

        var start = robots.Select(r => r.Pawn.Location).ToList();
        screen = game.Execute("wait 2");
        Assert.Contains("[Card0]", screen);
        Assert.Contains("Gems: \"x 0\"", screen);
        Assert.Contains("Level: \"Lv 1\"", screen);
        Assert.Contains("Score: 0", screen);
        // Each robot's start position is found by its index in the same list, so at least one
        // robot must have moved over half a unit during the two seconds.
        Assert.Contains(robots, r => (r.Pawn.Location - start[robots.IndexOf(r)]).magnitude > 0.5f);
        Play.NoExceptions();
    }
}
