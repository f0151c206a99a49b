using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the host, as a player does, with its own PlayerPrefs file.
static class Play {
    /// <summary>
    /// The last session started. Tests share it, PlayerPrefs and static flags, so the assembly runs
    /// them one at a time.
    /// </summary>
    static HostSession current;

    public static HostSession Session(Action<string> savedProgress = null) {
        // Each session gets its own prefs file, so no saved state carries over between tests.
        string prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");
        current = new HostSession(prefs);
        // This runs after the host exists, so the writes go into this session's file.
        savedProgress?.Invoke(prefs);
        return current;
    }

    // Saved progress as an earlier run of the game leaves it.
    public static void Progress(int gamesPlayed, int gems = 0) {
        PlayerPrefs.SetInt("TotalBegunPlayCount", gamesPlayed);
        PlayerPrefs.SetInt("PlayerMoney", gems);
    }

    // No script threw during the session (the host moves each command's exceptions to Errors).
    public static void NoExceptions() {
        Assert.Empty(Engine.Exceptions);
        Assert.Empty(current.Errors);
    }
}
