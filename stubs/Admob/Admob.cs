// Stand-in for the admob Unity plugin (namespace admob): Admob, AdmobEvent, AdmobGender.
// A plain ad service that is never ready and never rewards, unless a test sets the Test* hooks.
namespace admob {
    public delegate void AdmobEventHandler(string eventName, string msg);

    public static class AdmobEvent {
        public const string onAdFailedToLoad = "onAdFailedToLoad";
        public const string onAdClosed = "onAdClosed";
        public const string onRewarded = "onRewarded";
    }

    public enum AdmobGender {
        MALE = 1,
    }

    public class Admob {
        public static bool TestInterstitialReady;   // test hook: isInterstitialReady()
        public static bool TestRewardedReady;       // test hook: isRewardedVideoReady()
        public static bool TestRewardGiven;         // test hook: showRewardedVideo raises onRewarded, else onAdClosed

        private static Admob instance;

        public event AdmobEventHandler interstitialEventHandler;
        public event AdmobEventHandler rewardedVideoEventHandler;

        public static Admob Instance() {
            if (instance == null) instance = new Admob();
            return instance;
        }

        public void initAdmob(string bannerID, string fullID) { }
        public void setTesting(bool v) { }
        public void setGender(AdmobGender gender) { }
        public void loadInterstitial() { }
        public void loadRewardedVideo(string rewardedVideoID) { }

        public bool isInterstitialReady() { return TestInterstitialReady; }
        public bool isRewardedVideoReady() { return TestRewardedReady; }

        public void showInterstitial() {
            if (TestInterstitialReady && interstitialEventHandler != null) {
                interstitialEventHandler(AdmobEvent.onAdClosed, "");
            }
        }

        public void showRewardedVideo() {
            if (TestRewardedReady && rewardedVideoEventHandler != null) {
                rewardedVideoEventHandler(TestRewardGiven ? AdmobEvent.onRewarded : AdmobEvent.onAdClosed, "");
            }
        }
    }
}
