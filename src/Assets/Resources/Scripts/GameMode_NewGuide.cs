/*
 * Runs the new-player tutorial as a four-step chain: unlock a research, walk to pick up a bean,
 * kill a dummy enemy, then finish. currStep holds the position, and DOGuide_NextStep advances it
 * and starts the matching step. Each step subscribes one event, and that event's handler
 * unsubscribes, hides the step's prompt and calls DOGuide_NextStep again. Step 4 marks the user as
 * no longer new and ends the match as a win after a short delay, while scoring stays fixed.
 */
using UnityEngine;
using DG.Tweening;


//! 游戏-局内-新手引导
public class GameMode_NewGuide : GameMode
{
    #region Public or Protected members
    [SerializeField]
    protected GameObject                    Tuto_SelectWeap;
    [SerializeField]
    protected GameObject                    Tuto_MoveRole;
    [SerializeField]
    protected APickup                       Tuto_ExpBean;
    [SerializeField]
    protected GameObject                    Tuto_KillEnemy;
    [SerializeField]
    protected GameObject                    Tuto_KillEnemyJoy;
    [SerializeField]
    protected AAgent                        Tuto_IdiotAI;

    /// <summary>
    /// Tutorial position: 0 before the first step, 1 to 4 while running; RestartGame sets it back
    /// to 0.
    /// </summary>
    protected int                           currStep;
    #endregion

    #region Public overrides methods
    //! 游戏重新开始
    public override void RestartGame()
    {
        base.RestartGame();

        restartPlayer();                        // 玩家重生开始

        setCameraPosition();
        doSetInitCamera();

        // Resetting to 0 and hiding the dummy enemy must come before DOGuide_NextStep, which
        // increments first, so the chain always restarts at step 1 and the enemy only appears in
        // step 3.
        currStep                                = 0;
        Tuto_IdiotAI.gameObject.SetActive(false);
        DOGuide_NextStep();
    }

    public override int GetGameStars(bool isFailed, int CurrentScore)
    {
        int                                 nStars = 0;
        // Three stars only for a non-failed game with a score above 500, otherwise none; e.g. 501
        // gives 3, 500 gives 0.
        if (false == isFailed && 500 < CurrentScore)
        {
            nStars                              = 3;
        }

        return nStars;
    }

    public override int GetGameScore(bool isFailed, ref bool isNewRecord)
    {
        base.GetGameScore(isFailed, ref isNewRecord);
        // The base result is discarded: the tutorial always reports a score of 888 and never a new
        // record.
        isNewRecord                             = false;
        return                                  888;
    }

    #endregion


    #region Private or Protected methods
    //! 获取随机的出生点
    //! @history       2018-09-19 Create
    protected override SpawnPoint getSpawnPoint(AIController aCtrl)
    {
        // Round-robin: hands out the first spawn point and moves it to the end of AllSpawnPoss, so
        // successive calls cycle through the list in order.
        SpawnPoint                              aPoint = AllSpawnPoss[0];

        AllSpawnPoss.Remove(aPoint);
        AllSpawnPoss.Add(aPoint);
        return aPoint;
    }

    protected override void restartPlayer()
    {
        base.restartPlayer();
        if (null != GPlayer.Pawn)
        {
            GPlayer.Pawn.RotateTowards(Vector3.right, true);
        }
    }

    protected override void OnAgentDied(AAgent aAgent, AIController aiKiller)
    {
        base.OnAgentDied(aAgent, aiKiller);
    }


    #region 教程进程
    //! 教程进程
    //! @history       2019-1-3 Create
    protected void DOGuide_NextStep()
    {
        currStep++;
        // Values above 4 match no case, so extra calls after completion do nothing.
        switch (currStep)
        {
            case 1: DoGuide_SelectWeap(); break;
            case 2: DOGuide_MoveRole(); break;
            case 3: DOGuide_KillEnemy(); break;
            case 4: DOGuide_AllFinished(); break;
        }
    }


    //! 教程-解锁武器
    //! @history       2019-1-3 Create
    protected void DoGuide_SelectWeap()
    {
        // Hidden first and shown again after 1.5 seconds, so the prompt appears with a delay each
        // time the step starts.
        Tuto_SelectWeap.SetActive(false);
        StartCoroutine( 
            doDelayAction(
                1.5f, 
                () => 
                {
                    Tuto_SelectWeap.SetActive(true);
                }
            )
        );
        // Step 1 ends on the player's first research, handled by OnNotify_DoReasearch.
        GPlayer.OnNotify_DoReasearch                += OnNotify_DoReasearch;
    }

    protected void DOGuide_MoveRole()
    {
        MonoSingleton<GameHUD>.Instance.ShowJoyPanel(true);
        MonoSingleton<GameHUD>.Instance.ShowJoyRegion(true, false);
        Tuto_ExpBean.Respawn();
        Tuto_ExpBean.OnNotify_Pickup    += OnNotify_PickupEvent;
        Tuto_MoveRole.SetActive(true);
    }

    protected void DOGuide_KillEnemy()
    {
        MonoSingleton<GameHUD>.Instance.ShowJoyRegion(true, true);
        Tuto_IdiotAI.gameObject.SetActive(true);
        // Fixed ids are assigned before Respawn; the death event is then hooked to end step 3, and
        // the dummy is registered with PawnManager.
        Tuto_IdiotAI.PawnID             = 1000;
        Tuto_IdiotAI.ActorID            = 99;
        Tuto_IdiotAI.Respawn();
        Tuto_IdiotAI.RotateTowards(Vector3.right, true);
        Tuto_IdiotAI.OnNotify_EvtDied   += OnNotify_IdiotDied;
        Singleton<PawnManager>.Instance.AddTo(Tuto_IdiotAI);
        // The prompt depends on the current weapon: joystick weapons get the joystick prompt,
        // others the plain one; OnNotify_IdiotDied hides both.
        if (false == WeaponHelper.IsJoystickWeapon(GPlayer.Pawn.CurrWeapon))
        {
            Tuto_KillEnemy.SetActive(true);
        }
        else
        {
            Tuto_KillEnemyJoy.SetActive(true);
        }
    }

    protected void DOGuide_AllFinished()
    {
        // The new-user flag is cleared at once, while the game-over call runs 0.5 seconds later
        // from the coroutine.
        Singleton<PlayerPrefsManager>.Instance.SetNoNewUser();
        MonoSingleton<AudioManager>.Instance.PlayVictorySound();
        StartCoroutine(
            doDelayAction(
                0.5f,
                () =>
                {
                    // Success!!
                    doGameOver(false, false);
                }
            )
        );
    }
    #endregion

    #region Events Callback
    protected void OnNotify_DoReasearch(AIPlayer aCtl, EREASEARCH_UPGRADE Value)
    {
        Tuto_SelectWeap.SetActive(false);
        // Each handler unsubscribes itself before advancing, so a repeated event cannot move the
        // tutorial forward twice.
        GPlayer.OnNotify_DoReasearch    -= OnNotify_DoReasearch;
        DOGuide_NextStep();
    }

    //! 伪Boss死亡
    //! @history       2019-1-3 Create
    //! @param         aTarget:        死亡角色
    //! @param         aKiller:        杀手角色
    protected void OnNotify_IdiotDied(AActor aTarget, AActor aKiller)
    {
        Tuto_IdiotAI.OnNotify_EvtDied   -= OnNotify_IdiotDied;
        Tuto_IdiotAI.gameObject.SetActive(false);
        Tuto_KillEnemy.SetActive(false);
        Tuto_KillEnemyJoy.SetActive(false);
        DOGuide_NextStep();
    }

    protected void OnNotify_PickupEvent(AActor aActor, APickup aPickup)
    {
        Tuto_ExpBean.OnNotify_Pickup    -= OnNotify_PickupEvent;
        Tuto_MoveRole.SetActive(false);
        DOGuide_NextStep();
    }
    #endregion

    #endregion
}
