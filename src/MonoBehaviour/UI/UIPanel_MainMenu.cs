/*
 * Drives the main menu. It handles arena browsing, the locked or unlocked state of each arena with
 * its best score and stars, the player's name and gems, and features that unlock with the number
 * of started plays. Saved state goes through PlayerPrefsManager and PlayerPrefs, and arena data
 * comes from TDataTable_ArenaInfo. Start restores the last chosen arena and refreshes every panel.
 * The arrow buttons change CurrIdx, then call UpdateArenaInfo before UpdateArenaPanel, since the
 * panel reads the fields the former fills. A rewarded ad can grant gems, and browsing is blocked
 * while it runs.
 */
using System.Linq;
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UIPanel_MainMenu : MonoEnhance {
    [SerializeField]
    protected UIPanel_Heros Panel_Heros;
    [SerializeField]
    protected GameObject Panel_Locked;
    [SerializeField]
    protected GameObject Panel_Unlocked;
    [SerializeField]
    protected InputField inName;
    [SerializeField]
    protected Button BtnQuit;
    [SerializeField]
    protected Button BtnPlay;
    [SerializeField]
    protected Button BtnLeft;
    [SerializeField]
    protected Button BtnRight;
    [SerializeField]
    protected Button BtnRating;
    [SerializeField]
    protected Button BtnMoreGames;
    [SerializeField]
    protected Button BtnLeaderboard;
    [SerializeField]
    protected Text GameVers;
    [SerializeField]
    protected Button SkinBtn;
    [SerializeField]
    protected Image SkinCurr;
    [SerializeField]
    protected Image ArenaBanner;
    [SerializeField]
    protected Text ArenaName;
    [SerializeField]
    protected Image ArenaSprite;
    [SerializeField]
    protected Text ArenaDescr;
    [SerializeField]
    protected Text ArenaUnlockInfo;
    [SerializeField]
    protected Toggle UsedRndWeapon;
    [SerializeField]
    protected Text BestScore;
    [SerializeField]
    protected Image[] BestStars;
    [SerializeField]
    protected GameObject PanelStars;
    [SerializeField]
    protected GameObject PanelCrowns;
    [SerializeField]
    protected GameObject PanelMoney;
    [SerializeField]
    protected Text GemNums;
    [SerializeField]
    protected Button GemBtnPlus;

    /// <summary>
    /// Set while a rewarded gem ad is running; the arrow buttons are ignored until its callback
    /// clears it.
    /// </summary>
    protected bool bWaitVideoComplete;
    protected int CurrIdx;
    protected int ArenaNums;
    protected string CurrArenaMap;
    protected string CurrArenaName;
    protected Sprite CurrArenaSprite;
    protected Color CurrArenaColor;
    protected string CurrUnlockDescr;
    /// <summary>
    /// Nonzero keeps the arena locked until the kill threshold is reached.
    /// </summary>
    protected int CurrIsLocked;
    protected int CurrUnlockVal;
    protected bool isFirstQuit = true;

    /// <summary>
    /// Replaces the serialized inName with the first InputField among the children. timeScale is
    /// global and survives scene loads, so it is set back to normal speed here. Features that
    /// appear later by play count start hidden.
    /// </summary>
    private void Awake() {

        inName = this.GetComponentInChildren<InputField>();

        Time.timeScale = 1f;
        BtnLeft.onClick.AddListener(this.OnBtnLeft);
        BtnRight.onClick.AddListener(this.OnBtnRight);
        BtnPlay.onClick.AddListener(this.OnBtnPlay);
        BtnQuit.onClick.AddListener(this.OnBtnQuit);
        BtnLeaderboard.onClick.AddListener(this.OnBtnLeaderboard);
        SkinBtn.gameObject.SetActive(false);
        BtnRating.gameObject.SetActive(false);
        GemBtnPlus.gameObject.SetActive(false);
        UsedRndWeapon.gameObject.SetActive(false);
        BtnLeaderboard.gameObject.SetActive(false);
        // Does nothing if ADSManager has not been initialized yet.
        Singleton<ADSManager>.Instance.Preload();
    }

    public void Start() {
        // Restores the arena index last used to start a game, or 0 if none is saved.
        CurrIdx = PlayerPrefs.HasKey("MapLastID") ? PlayerPrefs.GetInt("MapLastID") : 0;
        string playerName = Singleton<PlayerPrefsManager>.Instance.PlayerName;

        // An empty stored name falls back to a localized default.
        if (0 < playerName.Length) {
            inName.text = playerName;
        }
        else {

            inName.text = XLocalization.Get("PlayerName");
        }

        isFirstQuit = true;
        bWaitVideoComplete = false;
        GameVers.text = GlobalConst.GameVers;

        UpdateBegunPlayInfo();
        UpdateRewardADS();
        UpdateArenaInfo(CurrIdx);
        UpdateArenaPanel();
        UpdateSkinBtn();
        UpdateMoney();
    }


    public void UpdateArenaInfo(int currIDX) {
        Singleton<TDataTable_ArenaInfo>.Instance.ChooseBestMapIDS(Singleton<PlayerPrefsManager>.Instance.KilledCount);
        string arenaMap;
        // GetElems returns the arena count and fills the current arena's fields through the out
        // parameters.
        ArenaNums = Singleton<TDataTable_ArenaInfo>.Instance.GetElems(currIDX, out CurrArenaName, out arenaMap, out CurrArenaColor, out CurrIsLocked, out CurrUnlockDescr, out CurrUnlockVal);
        // The map name and sprite update only for a non-empty map name; otherwise the previous
        // ones stay.
        if (0 < arenaMap.Length) {
            string path = "Scenes/" + arenaMap;
            CurrArenaMap = arenaMap;
            CurrArenaSprite = Resources.Load<Sprite>(path);
        }
    }

    /// <summary>
    /// An arena is locked when its stored &lt;name&gt;_Unlocked flag is 0 (a missing key counts as
    /// 1) or the table marks it locked. Reaching the kill threshold stores the flag as 1 and
    /// unlocks it; for example, 60 kills against 50 needed gives unlocked.
    /// </summary>
    protected bool isArenaCurrent_Locked() {
        string key = CurrArenaName;
        key = key + "_Unlocked";
        int valUnlocked = Singleton<PlayerPrefsManager>.Instance.GetKeyVal(key, 1);
        bool isLocked = (0 == valUnlocked || 0 != CurrIsLocked);

        if (isLocked && (Singleton<PlayerPrefsManager>.Instance.KilledCount >= CurrUnlockVal)) {
            Singleton<PlayerPrefsManager>.Instance.SetKeyVal(key, 1);
            isLocked = false;
        }
        return isLocked;
    }

    /// <summary>
    /// Shows features by started plays: the money panel and skin button at 1, the random weapon
    /// toggle at 3, and the rating button at 5.
    /// </summary>
    public void UpdateBegunPlayInfo() {
        int begunPlayCount = Singleton<PlayerPrefsManager>.Instance.TotalBegunPlayCount;
        PanelMoney.SetActive((1 <= begunPlayCount));

        if (1 <= begunPlayCount) {
            SkinBtn.gameObject.SetActive(true);
            SkinBtn.onClick.AddListener(this.OnSkinBtn);
        }

        if (3 <= begunPlayCount) {
            int rndWeaponOn = Singleton<PlayerPrefsManager>.Instance.GetKeyVal("UsedRndWeapon", -1);
            UsedRndWeapon.gameObject.SetActive(true);
            // isOn is set before the listener is added, so loading the saved value does not write
            // it back. A stored value of 0 or more means on; the default of -1 means off.
            UsedRndWeapon.isOn = ((0 <= rndWeaponOn) ? true : false);
            UsedRndWeapon.onValueChanged.AddListener(this.OnToggleRndWeapon);
        }

        if (5 <= begunPlayCount) {
            BtnRating.gameObject.SetActive(true);
            BtnRating.onClick.AddListener(this.OnBtnRating);
        }
    }

    /// <summary>
    /// The button shows only when a gem reward ad is ready, and this check can also start loading
    /// one. The listener is removed before it is added so repeated calls from doADSGems leave a
    /// single handler.
    /// </summary>
    public void UpdateRewardADS() {
        int begunPlayCount = Singleton<PlayerPrefsManager>.Instance.TotalBegunPlayCount;
        if (3 <= begunPlayCount) {
            var ret = Singleton<ADSManager>.Instance.CanShowADS_Reward(EADS_POS.BUYGEMS);
            GemBtnPlus.gameObject.SetActive(ret);
            GemBtnPlus.onClick.RemoveListener(this.OnGemBtnPlus);
            GemBtnPlus.onClick.AddListener(this.OnGemBtnPlus);
        }
    }

    public void UpdateArenaPanel() {
        ArenaBanner.color = CurrArenaColor;
        ArenaSprite.overrideSprite = CurrArenaSprite;
        // Left shows unless at the first arena, right unless at the last: with 4 arenas and
        // CurrIdx 3, right is hidden.
        BtnLeft.gameObject.SetActive((0 < CurrIdx));
        BtnRight.gameObject.SetActive(((ArenaNums - 1) > CurrIdx));

        string mapName = XLocalization.Get(CurrArenaName);
        ArenaName.text = mapName;

        var isLocked = isArenaCurrent_Locked();
        this.doUpdatePanel_Locked(isLocked);
        this.doUpdatePanel_Unlocked(isLocked);
    }

    protected void doUpdatePanel_Locked(bool isLocked) {

        Panel_Locked.SetActive(isLocked);
        if (isLocked) {
            string descr = XLocalization.Get(CurrUnlockDescr);
            ArenaDescr.text = descr;

            descr = XLocalization.Get("UNLOCKED_KILLED");
            // Shows progress such as "12 / 50" kills.
            ArenaUnlockInfo.text = descr + " " + Singleton<PlayerPrefsManager>.Instance.KilledCount + " / " + CurrUnlockVal;
        }
    }

    protected void doUpdatePanel_Unlocked(bool isLocked) {

        Panel_Unlocked.SetActive(!isLocked);

        if (!isLocked) {
            string key = CurrArenaName;
            key = key + "_BestScore";
            int bestScore = Singleton<PlayerPrefsManager>.Instance.GetKeyVal(key, 0);
            // A best score of 0 counts as none and hides the score label.
            bool hasBestScore = (0 < bestScore);
            BestScore.gameObject.SetActive(hasBestScore);

            if (hasBestScore) {
                BestScore.text = bestScore.ToString();
            }

            string mapName = CurrArenaName;
            int starNum = Singleton<TDataTable_ArenaInfo>.Instance.GetGameStar(mapName, bestScore);

            // Above 3 stars, the crown panel shows and only images from index 3 up are set, each
            // shown while its index is below starNum; starNum 5 shows images 3 and 4. At 3 or
            // fewer, images below starNum show: 2 stars shows images 0 and 1.
            int minIdx = (3 < starNum) ? 3 : 0;
            for (int i = minIdx; i < BestStars.Length; i++) {
                BestStars[i].gameObject.SetActive((starNum > i));
            }

            PanelStars.SetActive((3 >= starNum));
            PanelCrowns.SetActive((3 < starNum));
        }
    }

    public void UpdateSkinBtn() {
        int idx = Singleton<PlayerPrefsManager>.Instance.HeroUsed;
        // The icon path comes from the skin table for the hero index in use.
        SkinCurr.overrideSprite = Resources.Load<Sprite>(Singleton<TDataTable_FacadeInfo>.Instance.GetIconPath(idx));
    }

    public void UpdateMoney() {

        GemNums.text = Singleton<PlayerPrefsManager>.Instance.PlayerMoney.ToString();
    }


    public void OnBtnLeaderboard() {
        MonoSingleton<AudioManager>.Instance.PlayBtnClick();
        Singleton<PlayerPrefsManager>.Instance.ShowLeaderboardUI();
    }
    public void OnBtnQuit() {
        MonoSingleton<AudioManager>.Instance.PlayBtnClick();
        Singleton<GameAnalyticsReport>.Instance.doGameReport_Exit();

        // Quits from the ad callback whatever its result; without a ready ad it quits at once.
        if (Singleton<ADSManager>.Instance.CanShowADS_Interstitial(EADS_POS.QUIT)) {
            Singleton<ADSManager>.Instance.ShowADS_Interstitial(
                EADS_POS.QUIT,
                (bool suc) => {
                    Application.Quit();
                }
            );
        }
        else {
            Application.Quit();
        }
    }

    public void OnBtnPlay() {
        MonoSingleton<AudioManager>.Instance.PlayBtnClick();
        // A game starts only when the name has at least 2 characters.
        if (2 <= inName.text.Length) {
            int playCount = Singleton<PlayerPrefsManager>.Instance.GetKeyVal((CurrArenaName + "_Play"), 0);
            string mapName = CurrArenaMap;
            Singleton<PlayerPrefsManager>.Instance.SetPlayerName(inName.text);
            // Counts plays per arena under <name>_Play.
            Singleton<PlayerPrefsManager>.Instance.SetKeyVal((CurrArenaName + "_Play"), playCount + 1);
            PlayerPrefs.SetInt("MapLastID", CurrIdx);
            Singleton<GameAnalyticsReport>.Instance.SetCurrArena(CurrArenaName);

            // Disabled so a second click cannot start another load.
            BtnPlay.interactable = false;
            // The chosen map is stored under LoadSceneName before switching to the Loading scene.
            PlayerPrefs.SetString("LoadSceneName", mapName);
            SceneManager.LoadScene("Loading");
        }
    }

    public void OnBtnLeft() {
        if (!bWaitVideoComplete) {
            // The index is clamped to 0..ArenaNums-1; the buttons are also hidden at the ends.
            CurrIdx--;
            CurrIdx = Mathf.Max(CurrIdx, 0);
            MonoSingleton<AudioManager>.Instance.PlayBtnClick();
            this.UpdateArenaInfo(CurrIdx);
            this.UpdateArenaPanel();
        }
    }

    public void OnBtnRight() {
        if (!bWaitVideoComplete) {
            CurrIdx++;
            CurrIdx = Mathf.Min(CurrIdx, (ArenaNums - 1));
            MonoSingleton<AudioManager>.Instance.PlayBtnClick();
            this.UpdateArenaInfo(CurrIdx);
            this.UpdateArenaPanel();
        }
    }

    public void OnSkinBtn() {
        MonoSingleton<AudioManager>.Instance.PlayBtnClick();
        Panel_Heros.gameObject.SetActive(true);
    }

    public void OnGemBtnPlus() {
        MonoSingleton<AudioManager>.Instance.PlayBtnClick();

        // The attempt is reported with false first; success is reported again from doADSGems.
        Singleton<GameAnalyticsReport>.Instance.doReport_ADSBuyGems(100, false);
        GemBtnPlus.interactable = false;
        // Blocks arena browsing and disables the button until the ad callback runs.
        bWaitVideoComplete = true;

        Singleton<ADSManager>.Instance.ShowADS_Reward(EADS_POS.BUYGEMS, (bool isOK) => {
            this.doADSGems(isOK);
        });
    }

    /// <summary>
    /// Re-enables the button either way and adds 100 gems only when the ad reports success. It then
    /// refreshes whether another gem ad is offered.
    /// </summary>
    protected void doADSGems(bool isOK) {
        GemBtnPlus.interactable = true;
        bWaitVideoComplete = false;
        if (isOK) {
            int money = Singleton<PlayerPrefsManager>.Instance.PlayerMoney;
            money += 100;
            Singleton<PlayerPrefsManager>.Instance.SetMoneys(money);
            this.UpdateMoney();
            Singleton<GameAnalyticsReport>.Instance.doReport_ADSBuyGems(100, isOK);
        }

        this.UpdateRewardADS();
    }

    /// <summary>
    /// Reports the click, then opens an external link.
    /// </summary>
    public void OnBtnRating() {
        MonoSingleton<AudioManager>.Instance.PlayBtnClick();
        Singleton<GameAnalyticsReport>.Instance.doReport_OpenURL();
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.cyvator.shooterio");
    }

    public void OnBtnMoreGames() {
        MonoSingleton<AudioManager>.Instance.PlayBtnClick();
        Singleton<GameAnalyticsReport>.Instance.doReport_MoreGames();
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.cyvator.miniwars");
    }

    public void OnToggleRndWeapon(bool value) {
        // Saved as 1 or -1 to match the 0-or-more check in UpdateBegunPlayInfo.
        Singleton<PlayerPrefsManager>.Instance.SetKeyVal("UsedRndWeapon", (value ? 1 : -1));
    }
}
