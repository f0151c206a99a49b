/*
 * Defines the interface ADSManager uses to talk to an ad network, plus two implementations: one on
 * Unity Ads and one on an Admob plugin. Init must be called on a provider before any other call.
 * The Admob readiness checks also start a load when nothing is ready, so polling them keeps ads
 * coming. Show methods do nothing unless an ad is ready. Otherwise they store the caller's
 * callback in a single slot, which the network's event handler later calls with whether the ad was
 * finished or earned.
 */
using System;

using UnityEngine.Advertisements;
using admob;

public abstract class ADSProvider {

    public abstract void Init();
    public abstract void Preload();

    public abstract bool IsReady_Interstitial(EADS_POS eADS);
    public abstract void ShowADS_Interstitial(EADS_POS eADS, Action<bool> HandleCallback);

    public abstract bool IsReady_Reward(EADS_POS eADS);
    public abstract void ShowADS_Reward(EADS_POS eADS, Action<bool> HandleCallback);
}

/// <summary>
/// Uses the Unity Ads placement named rewardedVideo for rewards and never offers interstitials.
/// </summary>
public class ADSProvider_Unity : ADSProvider {

    protected Action<bool> VideoFinishedCallback;

    private string gameId = "YOUR_UNITY_ADS_GAME_ID";

    public override void Init() {
        if (Advertisement.isSupported) {
            Advertisement.Initialize(gameId, false);
        }
    }
    public override void Preload() {
    }

    public override bool IsReady_Interstitial(EADS_POS eADS) {
        return false;
    }

    public override void ShowADS_Interstitial(EADS_POS eADS, Action<bool> HandleCallback) {
    }

    public override bool IsReady_Reward(EADS_POS eADS) {
        var ret = Advertisement.IsReady("rewardedVideo");
        return ret;
    }

    public override void ShowADS_Reward(EADS_POS eADS, Action<bool> HandleCallback) {
        if (IsReady_Reward(eADS)) {
            VideoFinishedCallback = HandleCallback;
            var options = new ShowOptions {
                resultCallback = this.doHandleShowResult
            };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    /// <summary>
    /// Maps the Unity Ads result to a bool: only Finished counts as success, while Skipped and
    /// Failed give false.
    /// </summary>
    protected void doHandleShowResult(UnityEngine.Advertisements.ShowResult result) {
        if (VideoFinishedCallback != null) {
            VideoFinishedCallback(result == UnityEngine.Advertisements.ShowResult.Finished);
        }
    }
}

public class ADSProvider_Google : ADSProvider {

    protected Admob adInst;
    protected string appID = "YOUR_ADMOB_APP_ID";

    protected Action<bool> ADSFinishedCallback;
    protected Action<bool> VideoFinishedCallback;

    /// <summary>
    /// Subscribes to interstitial and rewarded events, then initializes the plugin. adInst is first
    /// set here, and Preload and both readiness checks dereference it, so this must run first.
    /// </summary>
    public override void Init() {

        adInst = Admob.Instance();
        adInst.interstitialEventHandler += onInterstitialEvent;
        adInst.rewardedVideoEventHandler += doRewardedVideoEvent;
        adInst.initAdmob("YOUR_ADMOB_BANNER_ID", "YOUR_ADMOB_INTERSTITIAL_ID");
        adInst.setTesting(false);
        adInst.setGender(AdmobGender.MALE);
        return;
    }

    public override void Preload() {
        adInst.loadInterstitial();
    }

    /// <summary>
    /// Starts a new load when nothing is ready, so a false answer means try again later.
    /// </summary>
    public override bool IsReady_Interstitial(EADS_POS eADS) {
        if (adInst.isInterstitialReady()) {
            return true;
        }
        else {
            adInst.loadInterstitial();
            return false;
        }
    }

    public override void ShowADS_Interstitial(EADS_POS eADS, Action<bool> HandleCallback) {
        if (IsReady_Interstitial(eADS)) {
            ADSFinishedCallback = HandleCallback;
            adInst.showInterstitial();
        }
    }
    /// <summary>
    /// When no rewarded video is ready, loads one with a unit chosen by placement. Only BUYGEMS,
    /// DOUBLE and REWLVL start a load; other placements just return false.
    /// </summary>
    public override bool IsReady_Reward(EADS_POS eADS) {
        if (adInst.isRewardedVideoReady()) {
            return true;
        }
        else {
            switch (eADS) {
                case EADS_POS.BUYGEMS: {
                        adInst.loadRewardedVideo("YOUR_ADMOB_REWARDED_BUYGEMS_ID");
                    }
                    break;

                case EADS_POS.DOUBLE: {
                        adInst.loadRewardedVideo("YOUR_ADMOB_REWARDED_DOUBLE_ID");
                    }
                    break;

                case EADS_POS.REWLVL: {
                        adInst.loadRewardedVideo("YOUR_ADMOB_REWARDED_REWLVL_ID");
                    }
                    break;
            }
            return false;
        }
    }


    /// <summary>
    /// A new show replaces any callback still waiting in the slot.
    /// </summary>
    public override void ShowADS_Reward(EADS_POS eADS, Action<bool> HandleCallback) {
        if (IsReady_Reward(eADS)) {
            VideoFinishedCallback = HandleCallback;
            adInst.showRewardedVideo();
        }
    }

    /// <summary>
    /// Both a load failure and a close report true, so a caller waiting on an interstitial always
    /// goes on. The slot is cleared before the call so a later event does not call it again.
    /// </summary>
    protected void onInterstitialEvent(string eventName, string msg) {

        if ((AdmobEvent.onAdFailedToLoad == eventName) ||  // 加载失败
            (AdmobEvent.onAdClosed == eventName)) {         // 用户关闭了广告, 这里改为继续游戏了

            if (ADSFinishedCallback != null) {
                var callback = ADSFinishedCallback;
                ADSFinishedCallback = null;
                callback(true);
            }
        }
    }

    /// <summary>
    /// onRewarded reports true and onAdClosed reports false. Whichever arrives first consumes the
    /// stored callback, and the other then finds the slot empty.
    /// </summary>
    protected void doRewardedVideoEvent(string eventName, string msg) {

        if (VideoFinishedCallback != null && (AdmobEvent.onRewarded == eventName || AdmobEvent.onAdClosed == eventName)) {
            var callback = VideoFinishedCallback;
            VideoFinishedCallback = null;
            callback((AdmobEvent.onRewarded == eventName));
        }
    }
}
