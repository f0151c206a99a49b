using UnityEngine;

//! The player's saved progress, kept in PlayerPrefs.
public class PlayerPrefsManager : Singleton<PlayerPrefsManager>
{
    const string KEY_PLAYER_NAME    = "PlayerName";
    const string KEY_TOTAL_BEGUN    = "TotalBegunPlayCount";
    const string KEY_KILLED         = "KilledCount";
    const string KEY_HERO_USED      = "HeroUsed";
    const string KEY_HERO_UNLOCKED  = "HeroUnlocked_";
    const string KEY_MONEY          = "PlayerMoney";
    const string KEY_NEW_USER       = "NewUser";

    public int GetKeyVal(string key, int defaultVal)
    {
        return PlayerPrefs.GetInt(key, defaultVal);
    }

    public void SetKeyVal(string key, int val)
    {
        PlayerPrefs.SetInt(key, val);
    }

    public string PlayerName { get { return PlayerPrefs.GetString(KEY_PLAYER_NAME, string.Empty); } }

    public void SetPlayerName(string name)
    {
        PlayerPrefs.SetString(KEY_PLAYER_NAME, name);
    }

    //! Matches begun in the current arena visit (not saved).
    public int BegunPlayCount { get; set; }

    public int TotalBegunPlayCount { get { return PlayerPrefs.GetInt(KEY_TOTAL_BEGUN, 0); } }

    public void SetTotalBegunPlayCount(int count)
    {
        PlayerPrefs.SetInt(KEY_TOTAL_BEGUN, count);
    }

    public int KilledCount { get { return PlayerPrefs.GetInt(KEY_KILLED, 0); } }

    public void SetKilledCount(int count)
    {
        PlayerPrefs.SetInt(KEY_KILLED, count);
    }

    public int HeroUsed { get { return PlayerPrefs.GetInt(KEY_HERO_USED, 0); } }

    public void SetHeroUsed(int id)
    {
        PlayerPrefs.SetInt(KEY_HERO_USED, id);
    }

    //! Hero 0 and heroes without a price (facade UnlockValue <= 0) are open; the others until bought.
    public bool IsHeroLocked(int id)
    {
        if (0 == id || 0 != PlayerPrefs.GetInt(KEY_HERO_UNLOCKED + id, 0))
            return false;
        TDataTable_FacadeInfo.TDataElem facade = TDataTable_FacadeInfo.Instance.GetDB(id);
        return null == facade || 0 < facade.UnlockValue;
    }

    //! Called when a hero is bought: unlocks it (the name is the callers').
    public void SetHeroLocked(int id)
    {
        PlayerPrefs.SetInt(KEY_HERO_UNLOCKED + id, 1);
    }

    public int PlayerMoney { get { return PlayerPrefs.GetInt(KEY_MONEY, 0); } }

    public void SetMoneys(int money)
    {
        PlayerPrefs.SetInt(KEY_MONEY, money);
    }

    //! The tutorial was played.
    public void SetNoNewUser()
    {
        PlayerPrefs.SetInt(KEY_NEW_USER, 0);
    }

    //! The leaderboard is an outside service that is not rebuilt: the call is only logged.
    public void ShowLeaderboardUI()
    {
        Debug.Log("[Leaderboard] ShowLeaderboardUI");
    }

    public void ReportLeaderboardScore(int arenaType, int score)
    {
        Debug.Log("[Leaderboard] ReportLeaderboardScore " + arenaType + " " + score);
    }
}
