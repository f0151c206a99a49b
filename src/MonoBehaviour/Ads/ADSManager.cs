/*
 * Routes ad requests from game screens to a list of ad providers, using the first provider that
 * reports an ad ready for the requested placement. Init builds the list once, with only the Google
 * provider, and starts loading in each provider. Until Init has run, every other public call
 * returns false or does nothing. Each readiness check may reorder the list so the provider that
 * answered moves to the front and is asked first next time. GetRetryADSType separately decides,
 * from play count and session time, whether a forced ad is due.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UAnalyticsEvent = UnityEngine.Analytics.AnalyticsEvent;

/// <summary>
/// Ad placements in the game; a provider may choose which ad to load based on the placement.
/// </summary>
public enum EADS_POS {
    UNKNOWN,

    BUYGEMS,
    DOUBLE,
    REPLAY,
    REWLVL,
    TOLEVEL,
    QUIT,
    OVERS,
}

public class ADSManager : Singleton<ADSManager> {

    protected List<ADSProvider> AllProviders;
    /// <summary>
    /// Stops Init from running twice and gates every public call.
    /// </summary>
    protected bool hasInit;

    public void Init() {
        if (!hasInit) {
            hasInit = true;
            AllProviders = new List<ADSProvider>();
            AllProviders.Add(new ADSProvider_Google());

            foreach (var node in AllProviders) {
                node.Init();
                node.Preload();
            }
        }
    }

    /// <summary>
    /// Reloads ads in every provider; before Init this does nothing because the list does not exist
    /// yet.
    /// </summary>
    public void Preload() {
        if (hasInit) {
            foreach (var node in AllProviders) {
                node.Preload();
            }
        }
    }

    /// <summary>
    /// Returns the index of the first provider ready with a rewarded ad for this placement, or -1.
    /// When a later provider answers and hasSwap is set, it is swapped to index 0. For example, if
    /// index 2 is ready, providers 0 and 2 trade places and 0 is returned, so callers must index
    /// the list only after this call.
    /// </summary>
    protected int getReadyProvider_Reward(EADS_POS eADS, bool hasSwap = true) {
        int nums = AllProviders.Count;
        int readyIndex = -1;
        for (int index = 0; index < nums; index++) {
            if (AllProviders[index].IsReady_Reward(eADS)) {
                readyIndex = index;
                break;
            }
        }

        if (0 < readyIndex && hasSwap) {
            ADSProvider temp = AllProviders[0];
            AllProviders[0] = AllProviders[readyIndex];
            AllProviders[readyIndex] = temp;
            readyIndex = 0;
        }
        return readyIndex;
    }

    /// <summary>
    /// Same search and swap as the rewarded version, for interstitials.
    /// </summary>
    protected int getReadyProvider_Interstitial(EADS_POS eADS, bool hasSwap = true) {
        int nums = AllProviders.Count;
        int readyIndex = -1;
        for (int index = 0; index < nums; index++) {
            if (AllProviders[index].IsReady_Interstitial(eADS)) {
                readyIndex = index;
                break;
            }
        }

        if (0 < readyIndex && hasSwap) {
            ADSProvider temp = AllProviders[0];
            AllProviders[0] = AllProviders[readyIndex];
            AllProviders[readyIndex] = temp;
            readyIndex = 0;
        }
        return readyIndex;
    }

    public bool CanShowADS_Interstitial(EADS_POS eADS) {
        if (!hasInit) {
            return false;
        }

        int readyIndex = getReadyProvider_Interstitial(eADS);
        bool ret = (0 <= readyIndex);
        return ret;
    }

    public void ShowADS_Interstitial(EADS_POS eADS, Action<bool> HandleCallback = null) {
        if (!hasInit) {
            return;
        }

        // Readiness is checked again here, so calling CanShow first is not required; with no ready
        // provider the callback is never called.
        int readyIndex = getReadyProvider_Interstitial(eADS);
        if (0 <= readyIndex) {
            AllProviders[readyIndex].ShowADS_Interstitial(eADS, HandleCallback);
        }
    }

    public bool CanShowADS_Reward(EADS_POS eADS) {
        if (!hasInit) {
            return false;
        }
        int readyIndex = getReadyProvider_Reward(eADS);
        bool ret = (0 <= readyIndex);
        return ret;
    }

    public void ShowADS_Reward(EADS_POS eADS, Action<bool> HandleCallback) {
        if (!hasInit) {
            return;
        }
        int readyIndex = getReadyProvider_Reward(eADS);
        if (0 <= readyIndex) {
            AllProviders[readyIndex].ShowADS_Reward(eADS, HandleCallback);
        }
    }

    /// <summary>
    /// Returns 1 when a forced ad is due, else 0: after at least 100 seconds, or on every third
    /// started play. For example, begunPlay 6 at 40 s gives 1, and begunPlay 4 at 40 s gives 0.
    /// </summary>
    public int GetRetryADSType(int begunPlay, TimeSpan surTime) {
        int ret = 0;
        // 是否显示强制广告.
        if (surTime.TotalSeconds >= 100.0) {
            ret = 1;
        }
        else if (3 <= begunPlay && (begunPlay % 3) == 0) {
            ret = 1;
        }

        return ret;
    }
}
