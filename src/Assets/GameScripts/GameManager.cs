/*
 * Runs one match: Start sets up input, mode and HUD, then broadcasts GameStart, which reaches
 * StartGame through the listener added in resetAllListener, just as GameEnd reaches ShutdownGame.
 * StartGame and RetrysGame take the new player from GameMode, bind the HUD to it and enable input.
 * They then either open the weapon choice or grant a preset weapon.
 */
using UnityEngine;

public class GameManager : MonoSingleton<GameManager>
{
    public GameInput GInput     { get; protected set; }
    public GameMode  GMode      { get; protected set; }
    public AIPlayer  GPlayer    { get; protected set; }

	void Start()
    {
        // InitGame fetches GInput and GMode, which every later method uses, so it must run before
        // the broadcast.
        InitGame();
        Messenger.Broadcast(MessageTypes.GameStart);
    }

    protected void resetAllListener()
    {
        // Input stays off until StartGame or RetrysGame turns it back on.
        GInput.SetInputEnable(false);

        Messenger.RemoveAllListener();

        Messenger.AddListener(MessageTypes.GameStart, StartGame);
        Messenger.AddListener(MessageTypes.GameEnd, ShutdownGame);
    }

    public void InitGame()
    {
        GInput = GetComponentInChildren<GameInput>();
        GMode = GetComponent<GameMode>();

        resetAllListener();

        GInput.InitInput();
        GMode.InitGame();
        // The HUD registers its own Messenger listener, so it is initialised after the reset
        // above.
        GameHUD.Instance.InitGame();
    }

    public void StartGame()
    {
        GMode.RestartGame();
        // GPlayer must be set before ReadyGame and before input is enabled, since both read it.
        GPlayer = GMode.GPlayer;
        GameHUD.Instance.RestartGame();
        GameHUD.Instance.ReadyGame();
        GInput.SetInputEnable(true);

        Singleton<GameAnalyticsReport>.Instance.doGameStart_Report(GMode.BegunPlayCount, GMode.TotalBegunPlayCount);

        // 检查是否给受命的武器
        if (0 > GMode.UsedRndWeapon)
        {
            GameHUD.Instance.StartWeaponChoose();
        }
        else
        {
            // A non-negative UsedRndWeapon is an offset from WEAPON_GLOVES: 0 grants WEAPON_GLOVES
            // itself, and 2 grants the entry two places on.
            int nResearchIndex = (int)EREASEARCH_UPGRADE.WEAPON_GLOVES + GMode.UsedRndWeapon;
            GPlayer.DOCheatResearch(nResearchIndex);
        }
    }

    public void RetrysGame()
    {
        // Unlike StartGame, the HUD lets go of the old player before GameRetry replaces it.
        GameHUD.Instance.UnbindPlayer();
        GMode.GameRetry();
        GPlayer = GMode.GPlayer;
        GameHUD.Instance.RestartGame();
        GameHUD.Instance.ReadyGame();
        GInput.SetInputEnable(true);

        Singleton<GameAnalyticsReport>.Instance.doGameStart_Report(GMode.BegunPlayCount, GMode.TotalBegunPlayCount);

        // 检查是否给受命的武器
        if (0 > GMode.UsedRndWeapon)
        {
            GameHUD.Instance.StartWeaponChoose();
        }
        else
        {
            int nResearchIndex = (int)EREASEARCH_UPGRADE.WEAPON_GLOVES + GMode.UsedRndWeapon;
            GPlayer.DOCheatResearch(nResearchIndex);
        }
    }

    public void ShutdownGame()
    {
        GMode.ShutdownGame();
        GameHUD.Instance.RestartGame();
        System.GC.Collect();
        // The name of the next scene is stored in PlayerPrefs before the Loading scene is loaded.
        PlayerPrefs.SetString("LoadSceneName", "MainMenu");
        UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
    }

    public AIController FindPlayer(int PlayerID)
    {
        return GMode.FindPlayer(PlayerID);
    }

    public void SetInputEnable(bool isEnable)
    {
        GInput.SetInputEnable(isEnable);
    }
}
