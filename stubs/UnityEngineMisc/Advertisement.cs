// Stand-in for UnityEngine.Advertisements (Unity Ads): never supported, never ready, never rewards,
// unless a test sets the Test* hooks.
using System;

namespace UnityEngine.Advertisements {
    public enum ShowResult {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement {
        public static bool TestSupported;     // test hook: isSupported
        public static bool TestReady;         // test hook: IsReady(any placement)
        public static bool TestRewardGiven;   // test hook: Show reports Finished, else Skipped

        public static bool isSupported { get { return TestSupported; } }
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode) {
            isInitialized = isSupported;
        }

        public static bool IsReady(string placementId) {
            return TestReady;
        }

        public static void Show(string placementId, ShowOptions options) {
            ShowResult result = !TestReady ? ShowResult.Failed : (TestRewardGiven ? ShowResult.Finished : ShowResult.Skipped);
            if (options != null && options.resultCallback != null) {
                options.resultCallback(result);
            }
        }
    }
}
