/*
 * Controls the in-game HUD regions for the player held in GameManager.GPlayer. InitGame hides
 * everything and hooks up the info-text message and the exit button. RestartGame shows the regions
 * with the info and research panels closed, ReadyGame binds each region to the current player, and
 * UnbindPlayer detaches them on death or retry. DoGameOver hides the HUD and passes the results to
 * the game-over panel. Any region field may be unassigned, so each use is guarded by a null check.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.UI;

public class GameHUD : MonoSingleton<GameHUD>
{
    public GameObject       UILayer;

    public HUDInfoGem       hudMoneyInfo;
    public HUDInfoTimedReady hudTimedReady;
    public HUDInfoTimedLimit hudInfoTimedLimit;
    public HUDScoreBoard    hudScoreBoard;
    public HUDScoreRegion   hudScoreRegion;
    public HUDInfoRegion    hudInfoRegion;
    public HUDHeartRegions  hudHeartRegion;
    public HUDLevelRegions  hudLevelRegion;
    public HUDJoysticksRegion hudJoysRegion;
    public HUDResearchRegions hudResearchRegions;
    public Button hudExitGame;
    public HUDPanel_OverGame hudPanelOverGame;

	public void InitGame()
	{
        doShowHUD(false);

        if (null != hudScoreBoard)
            hudScoreBoard.InitBoards();

        if (null != hudInfoTimedLimit)
            hudInfoTimedLimit.InitBoards();

        // Text broadcast as MessageTypes.InfoText, raw or as a key, lands in doOpenInfoText.
        Messenger<string, bool>.AddListener(MessageTypes.InfoText, doOpenInfoText);
        if (null != hudExitGame)
        {
            // The forced exit is reported before GameOver runs, so it is recorded even though the
            // match then ends.
            hudExitGame.onClick.AddListener(
                    delegate() { 
                                    Singleton<GameAnalyticsReport>.Instance.doReport_ForceExit(); 
                                    GameManager.Instance.GMode.GameOver(true, false); 
                               }
                );
        }
	}

    protected void doShowHUD(bool isShow)
    {
        // hudPanelOverGame is not in this list; RestartGame and DoGameOver handle it separately.
        if (null != hudMoneyInfo)        hudMoneyInfo.gameObject.SetActive(isShow);
        if (null != hudScoreRegion)      hudScoreRegion.gameObject.SetActive(isShow);
        if (null != hudScoreBoard)       hudScoreBoard.gameObject.SetActive(isShow);
        if (null != hudTimedReady)       hudTimedReady.gameObject.SetActive(isShow);
        if (null != hudInfoTimedLimit)   hudInfoTimedLimit.gameObject.SetActive(isShow);
        if (null != hudLevelRegion)      hudLevelRegion.gameObject.SetActive(isShow);
        if (null != hudHeartRegion)      hudHeartRegion.gameObject.SetActive(isShow);
        if (null != hudInfoRegion)       hudInfoRegion.gameObject.SetActive(isShow);
        if (null != hudExitGame)         hudExitGame.gameObject.SetActive(isShow);
        if (null != hudJoysRegion)       hudJoysRegion.gameObject.SetActive(isShow);
        if (null != hudResearchRegions)  hudResearchRegions.gameObject.SetActive(isShow);
    }

    public void RestartGame()
	{
        doShowHUD(true);
        // The info and research regions are closed again after being activated, so the weapon
        // choice opens only through StartWeaponChoose.
        if (null != hudInfoRegion)
            hudInfoRegion.setShowOrNO(false);

        if (null != hudResearchRegions)
            hudResearchRegions.setShowOrNO(false);

        if (null != hudPanelOverGame)
            hudPanelOverGame.gameObject.SetActive(false);

	}

    public void ReadyGame()
    {
        // Reads GPlayer, so GameManager must assign it before calling this; a null player is
        // passed to each BindPlayer as it is.
        AIPlayer aBindedPlay = GameManager.Instance.GPlayer;
        if (null != hudMoneyInfo)
            hudMoneyInfo.BindPlayer(aBindedPlay);

        if (null != hudScoreRegion)
            hudScoreRegion.BindPlayer(aBindedPlay);

        if (null != hudLevelRegion)
            hudLevelRegion.BindPlayer(aBindedPlay);

        if (null != hudHeartRegion)
            hudHeartRegion.BindPlayer(aBindedPlay);

        if (null != hudJoysRegion)
            hudJoysRegion.BindPlayer(aBindedPlay);

        if (null != hudResearchRegions)
            hudResearchRegions.BindPlayer(aBindedPlay);

        // 新手指南的情况
        if (null != GameManager.Instance.GMode as GameMode_NewGuide)
            ShowJoyPanel(false);
    }

	public void DoGameOver(int modeType, int begunPlayCount, bool isFailed, bool isNewRecord, 
                            int PlayerLevel, int KillNums, int CurrStars, int CurrScore, int CurrGems, System.TimeSpan survivalTime, bool hasRetry)
	{
        doShowHUD(false);

        // The analytics report and the panel run only when the over panel exists; the HUD is
        // hidden either way.
        if (null != hudPanelOverGame)
        {
            AIPlayer aPlayer = GameManager.Instance.GPlayer;
            ScoreComponent pScoreComp = aPlayer.ScoreComp;

            Singleton<GameAnalyticsReport>.Instance.doGameOver_Report(isFailed , PlayerLevel , KillNums, CurrStars);

            hudPanelOverGame.StartPanel(modeType, begunPlayCount, isNewRecord, isFailed, CurrScore, CurrStars, CurrGems, KillNums, hasRetry, survivalTime);
        }
	}

    public void DoGameReady(int nSegNums)
    {
        if (null != hudTimedReady)
            hudTimedReady.StartPanel();
    }

    public void ShowJoyPanel(bool isShow)
    {
        if (null != hudJoysRegion)
            hudJoysRegion.gameObject.SetActive(isShow);
    }

    public void ShowJoyRegion(bool leftEnable, bool rightEnable)
    {
        if (null != hudJoysRegion)
            hudJoysRegion.ShowRegion(leftEnable, rightEnable);
    }

    public void DoPlayerDie(AIController aiCtrl)
    {
        if (null == aiCtrl)
            return;

        // Only the local player's death clears the HUD; deaths of other controllers are ignored,
        // as is a null controller.
        if (aiCtrl.IsLocalControll)
        {
            UnbindPlayer();
            doShowHUD(false);
        }
    }

    public void UnbindPlayer()
    {
        if (null != hudMoneyInfo)
            hudMoneyInfo.UnbindPlayer();

        if (null != hudScoreRegion)
            hudScoreRegion.UnbindPlayer();

        if (null != hudLevelRegion)
            hudLevelRegion.UnbindPlayer();

        if (null != hudHeartRegion)
            hudHeartRegion.UnbindPlayer();

        if (null != hudJoysRegion)
            hudJoysRegion.UnbindPlayer();

        if (null != hudResearchRegions)
            hudResearchRegions.UnbindPlayer();
    }

    public void StartWeaponChoose()
    {
        // 研究，因为它是UI，第一帧时，位置等等还没有调准备，所以延迟一点弹出
        if (null != hudResearchRegions)
            StartCoroutine(doDelayAction(0.5f, 
                        delegate() { hudResearchRegions.setShowOrNO(true); }
                    ));
    }

    private void onLowBloodWarning(bool show)
    {

    }

    private void doOpenInfoText(string newInfo, bool getText)
    {
        if (null != hudInfoRegion)
        {
            // With getText true, newInfo is a localisation key and is replaced by its
            // XLocalization text.
            if (getText)
                newInfo = XLocalization.Get(newInfo);

            hudInfoRegion.AddInfo(newInfo);
        }
    }

    private IEnumerator doDelayAction(float dTime, System.Action callback)
    {
        // WaitForSeconds uses scaled time, so the callback is held back while Time.timeScale is 0.
        yield return new WaitForSeconds(dTime);
        callback();
    }
}
