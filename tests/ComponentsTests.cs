/*
 * Drives each sandbox scene through text commands on a host session and checks the HUD rows that
 * the scene prints back. Open starts a separate session for each test. Shown and Number pull
 * single values out of the returned screen text, so every assert depends on the row formats "
 * Row: value" and "label number". Commands within a test run in order on one session, so each step
 * sees the state the earlier ones left, and each test ends by checking that no script threw.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

// The scene components that no match creates (capture point, trigger volume, steering, spring, sniper line,
// obstacles), each in its sandbox scene, played with the sticks and fire button.
public class ComponentsTests {
    /// <summary>
    /// Each call builds its own session, so no scene state carries from one test into the next.
    /// </summary>
    static HostSession Open(string scene) {
        var game = Play.Session();
        game.Start(scene);
        return game;
    }

    // What the HUD row shows, e.g. Shown(screen, "Owner") == "team 1".
    static string Shown(string screen, string row) {
        // Matches a line made of two spaces, the row name and a colon, and drops one optional pair
        // of quotes around the value. When no line matches, the group is empty and an empty string
        // comes back, which fails the equality assert instead of throwing.
        return Regex.Match(screen, "^  " + row + ": \"?(.*?)\"?$", RegexOptions.Multiline).Groups[1].Value;
    }

    /// <summary>
    /// Takes the number right after the label, e.g. "width 0.075" gives 0.075. Invariant culture
    /// keeps '.' as the decimal mark. A missing label leaves an empty string, which float.Parse
    /// rejects with an exception.
    /// </summary>
    static float Number(string screen, string label) {
        return float.Parse(Regex.Match(screen, label + " ([-0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
    }

    [Fact]
    public void CapturePoint_TakenAfterInfluenceTimeAndLostWhenLeft() {
        var game = Open("Sandbox_Capture");

        // One move step puts the soldier on the point and starts building influence, but not
        // enough to own it.
        string s = game.Execute("move 1 0");
        Assert.Equal("at (-1.5, 0.0)", Shown(s, "Team1"));
        Assert.InRange(Number(s, "Influence1:"), 0.1f, 0.3f);
        Assert.Equal("none", Shown(s, "Owner"));
        // Still unowned 1.7 s later and owned 0.2 s after that, so the take lands between those
        // checks, at roughly two seconds of influence.
        Assert.Equal("none", Shown(game.Execute("wait 1.7"), "Owner"));
        Assert.Equal("team 1", Shown(game.Execute("wait 0.2"), "Owner"));
        game.Execute("move 0 -1 10");                   // the teammate walks in too, then the first one leaves
        Assert.Equal("at (-1.5, -0.5)", Shown(game.Execute("move 0 -1 20"), "Team1Mate"));
        // The owner stays team 1 while one member of that team is still inside.
        Assert.Equal("team 1", Shown(game.Execute("wait 2"), "Owner"));
        game.Execute("move 0 1 30");

        Assert.Equal("team 1", Shown(game.Execute("move -1 0"), "Owner"));
        // Once team 1 has left, the point falls back to none within 2 s, and only after the aim
        // command and 2 s more does team 0 own it.
        Assert.Equal("none", Shown(game.Execute("wait 2"), "Owner"));
        game.Execute("aim -1 0");
        Assert.Equal("team 0", Shown(game.Execute("wait 2"), "Owner"));
        Play.NoExceptions();
    }

    [Fact]
    public void Volume_RaisesEnterStayAndLeave() {
        var game = Open("Sandbox_Volume");

        // Events pile up across commands: 40 frames of walking give one enter and one stay, and 60
        // more frames reach five stays and a leave, after which nothing is inside.
        string s = game.Execute("move 1 0 40");
        Assert.Equal("enter Soldier, stay x1", Shown(s, "Events"));
        Assert.Equal("Soldier", Shown(s, "Inside"));
        s = game.Execute("move 1 0 60");
        Assert.Equal("enter Soldier, stay x5, leave Soldier", Shown(s, "Events"));
        Assert.Equal("none", Shown(s, "Inside"));
        Play.NoExceptions();
    }

    [Fact]
    public void Steering_ArrivesAtTheGoalAndSlowsDown() {
        var game = Open("Sandbox_Steering");

        string s = game.Execute("wait 1");
        Assert.InRange(Number(s, "speed"), 2.5f, 3.01f);
        Assert.Equal("(6.0, -5.1)", Shown(s, "ShyAt"));      // the shy pawn keeps apart from the goal
        s = game.Execute("wait 5");
        Assert.StartsWith("(6.0, 0.0)", Shown(s, "PawnAt"));
        // Arrival is checked by position and by a speed under 0.2 together, so a pawn that reached
        // the goal while still moving fast would fail.
        Assert.True(Number(s, "speed") < 0.2f);
        game.Execute("move 0 1");
        Assert.StartsWith("(6.0, 2.5)", Shown(game.Execute("wait 3"), "PawnAt"));
        Play.NoExceptions();
    }

    [Fact]
    public void Spring_FollowerLagsThenKeepsItsWorldOffset() {
        var game = Open("Sandbox_Spring");

        string s = game.Execute("move 1 0 3");
        Assert.Equal("(0.3, 0.0) facing 90", Shown(s, "LeaderAt"));
        // After 3 frames the leader has moved 0.3, but the follower has not yet reached its -2.0
        // offset, which shows it lags.
        Assert.NotEqual("(0.3, -2.0) facing 90", Shown(s, "FollowerAt"));
        game.Execute("move 1 0 37");
        s = game.Execute("wait 1");
        Assert.Equal("(4.0, -2.0) facing 90", Shown(s, "FollowerAt"));
        Assert.Equal("(4.0, -4.0) facing 90", Shown(s, "TailAt"));           // its spring connected to the leader alone
        Assert.Equal("(4.0, -2.0) facing 90", Shown(game.Execute("fire down"), "FollowerAt"));   // reset keeps the offset
        Play.NoExceptions();
    }

    [Fact]
    public void SniperLine_WidensOnZoomInThenNarrowsAndHidesOnZoomOut() {
        var game = Open("Sandbox_Sniper");
        Assert.Equal("hidden", Shown(game.Screen(), "Line"));

        game.Execute("aim 0 1");
        string s = game.Execute("fire down");
        // Aiming up and then pressing draws the line from the shooter's height straight out 10
        // units.
        Assert.EndsWith("from (0.0, 2.0, 0.0) to (0.0, 2.0, 10.0)", Shown(s, "Line"));
        // The width grows while zoomed in: about 0.07 to 0.08 at 0.5 s, and 0.095 to 0.1 by 1.1 s.
        Assert.InRange(Number(game.Execute("wait 0.5"), "width"), 0.07f, 0.08f);
        Assert.InRange(Number(game.Execute("wait 0.6"), "width"), 0.095f, 0.1f);

        game.Execute("fire up");
        // After release the line narrows but is still drawn a quarter second later; 0.3 s after
        // that it is hidden.
        Assert.InRange(Number(game.Execute("wait 0.25"), "width"), 0.09f, 0.1f);
        Assert.Equal("hidden", Shown(game.Execute("wait 0.3"), "Line"));
        Play.NoExceptions();
    }

    [Fact]
    public void Obstacle_DamagedOnlyWhenItCanBe() {
        var game = Open("Sandbox_Obstacle");

        game.Execute("aim -1 2");
        game.Execute("fire down");
        string s = game.Execute("wait 0.5");
        // One shot from this aim stops at the crate and leaves it at 600.
        Assert.Equal("600", Shown(s, "CrateHealth"));
        Assert.Equal("stopped at (-1.8, -0.3)", Shown(s, "Bullet"));
        // Two more shots, each preceded by a release so the press registers again, make three in
        // all, which take the crate to 0 and mark it broken.
        for (int i = 0; i < 2; i++) {
            game.Execute("fire up");
            game.Execute("fire down");
            s = game.Execute("wait 0.5");
        }
        Assert.Equal("0 (broken)", Shown(s, "CrateHealth"));

        game.Execute("aim 1 2");
        game.Execute("fire up");
        game.Execute("fire down");
        s = game.Execute("wait 0.5");
        Assert.Equal("stopped at (1.8, -0.3)", Shown(s, "Bullet"));
        // The bullet stops at the wall, but the wall's health stays 1000.
        Assert.Equal("1000", Shown(s, "WallHealth"));
        Play.NoExceptions();
    }
}
