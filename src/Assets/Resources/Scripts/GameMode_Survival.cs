/*
 * Survival mode on top of the arena rules: a player wins by holding at least GEM_WinnerNums gems
 * until a 10-second countdown runs out. On each timer tick doTickOthers calls doCheckGameOver,
 * which starts, advances or cancels that countdown and broadcasts its value as GameTimeElapsed for
 * the HUD timer. Dying drops part of a player's gems as pickups and removes the player. Three
 * seconds later the player is revived with level, experience, score, remaining gems and research
 * reapplied, and revived bots get the very-hard AI setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

//! 游戏-局内-生存(Survival)
public class GameMode_Survival : GameMode_Arena
{
    #region Public or Protected members
    [SerializeField]
    protected int                           GEM_WinnerNums = 100;       // 条件-现金达到获胜

    protected bool                          bWinnerCD;
    /// <summary>
    /// Seconds left on the win countdown; -1 when none is running, which HUDInfoTimedLimit treats
    /// as hide.
    /// </summary>
    protected float                         WinnerCDTime;
    /// <summary>
    /// Paces doCheckGameOver; built with a 1-second interval in doInitGame, which must run before
    /// RestartGame resets it.
    /// </summary>
    protected TimerElapsed                  rtLimitTime;
    #endregion

    #region Public overrides methods
    protected override void doInitGame()
    {
        base.doInitGame();
        rtLimitTime                        = new TimerElapsed(1f);     // 时间:1秒
        bWinnerCD                           = false;
        WinnerCDTime                        = -1f;
    }

    //! 游戏重新开始
    public override void RestartGame()
    {
        base.RestartGame();

        rtLimitTime.Reset(0f);
        rtLimitTime.SetNextReady();
        bWinnerCD                           = false;
        WinnerCDTime                        = -1f;
    }
    #endregion


    #region Private or Protected methods
    //! 处理其它游戏模块内容
    //! 由基类GameMode的doTick()调用,只需要重载需要处理的内容,不需要重载所有内容
    //! @history       2018-08-21 Create
    protected override void doTickOthers()
    {
        base.doTickOthers();
        if (false == IsGameOver)
        {
            // The countdown only moves when this timer fires, so WinnerCDTime drops by one per
            // interval rather than per frame.
            if (rtLimitTime.IsReady(true))
            {
                doCheckGameOver();
            }
        }
    }

    //! 检测游戏是否可以结束
    //! @history       2018-08-21 Create
    protected void doCheckGameOver()
    {
        bool                                    hasWinner = doCheckForWinners();
        if (hasWinner)
        {
            // Countdown trace: the first tick that sees a winner sets 10; each later tick with a
            // winner lowers it by one (9, 8, ... 0), so the match ends on the eleventh consecutive
            // check, about 10 seconds later.
            if (false == bWinnerCD)
            {
                bWinnerCD                       = true;
                WinnerCDTime                    = 10f;
            }
            else
            {
                WinnerCDTime--;
            }
            Messenger<float>.Broadcast(MessageTypes.GameTimeElapsed, WinnerCDTime, MessengerMode.DONT_REQUIRE_LISTENER);
            
        }
        else if (hasWinner == false && bWinnerCD)
        {
            // Nobody is at the threshold any more: the countdown is cancelled and -1 is sent once
            // to hide the timer; while no countdown runs, nothing is broadcast.
            bWinnerCD                       = false;
            WinnerCDTime                    = -1f;
            Messenger<float>.Broadcast(MessageTypes.GameTimeElapsed, WinnerCDTime, MessengerMode.DONT_REQUIRE_LISTENER);
        }

        // Checked after the update above, so the countdown reaching exactly 0 ends the match in
        // that same tick.
        if (hasWinner && bWinnerCD && 0f == WinnerCDTime)
        {
            // Let Me Winner?
            bool                                isMeWinner = doCheckMeForWinner();
            // The local player loses unless they hold strictly more gems than every other player,
            // whoever crossed the threshold.
            GameOver(!isMeWinner, false);
        }
    }


    //! 胜利检测 - 是否有玩家达成胜利条件
    //! 条件：目前胜利才有条件，那就是“现金达到100$”
    //! 胜利者是指：同时或最终在场景中获胜的玩家
    //! @history       2018-08-21 Create
    protected bool doCheckForWinners()
    {
        // 现金 >= 100
        bool                                    hasWinner = false;
        // Only AIPlayer controllers count; the first one at or above the threshold is enough.
        foreach (AIController aPlayer in PlayerList)
        {
            AIPlayer                            aRobot = aPlayer as AIPlayer;
            if (null != aRobot && GEM_WinnerNums <= aRobot.CurrentGems)
            {
                hasWinner                       = true;
                break;
            }
        }
        return hasWinner;
    }


    //! 判定自己是否是胜利者
    //! @history       2018-08-22 Create
    protected bool doCheckMeForWinner()
    {
        // 最高现金为：我
        int                                     aGems = GPlayer.CurrentGems;
        int                                     aPlayerID = GPlayer.PlayerID;
        bool                                    isMeWinner = true;
        foreach (AIController cPlayer in PlayerList)
        {
            AIPlayer                            cRobot = cPlayer as AIPlayer;
            // A tie counts against the local player: equal gems with anyone else means no win.
            // With no other AIPlayer in the list the result stays true.
            if (null != cRobot && cRobot.PlayerID != aPlayerID 
                && aGems <= cRobot.CurrentGems)
            {
                isMeWinner                      = false;
                break;
            }
        }
        return isMeWinner;
    }

    //! 游戏结束
    //! @param         isFailed:       是否失败了
    //! @param         isNewRecord:    是否生成了纪录
    //! @param         KillNums:       消灭敌人数量
    //! @param         CurrScore:      当前统计分数
    protected override void doGameOver(bool isFailed, bool isNewRecord, int KillNums, 
                                        int CurrStars, int CurrScore, int CurrGems,
                                        TimeSpan CurrSurTime, bool hasRetry)
    {
        // AI is paused before the base game-over handling runs.
        IsPauseAI                               = true;
        base.doGameOver(isFailed, isNewRecord, KillNums, CurrStars, CurrScore, CurrGems, CurrSurTime, hasRetry);
    }

    //! 玩家角色重生
    //! @history       2018-09-04 Create
    //! @param         aCtrl:          角色控制器
    protected override void doRestartPlayer(AIController aCtrl)
    {
        base.doRestartPlayer(aCtrl);
    }


    //! 亡灵掉落现金
    //! @history       2018-09-09 Create
    //! @param         aAgent:         死亡角色
    protected void doAgentDied_DropGem(AAgent aAgent)
    {
        AIPlayer                                aPlayer = aAgent.Controller as AIPlayer;
        if (null != aPlayer && 0 < aPlayer.CurrentGems)
        {
            // 曼扣100$, 爆出：曼扣1/5（100/5=20）个现金
            int                                 heldNums = aPlayer.CurrentGems / GlobalConst.GEM_GIVE;
            // Worked example with GEM_GIVE 5 and GEM_DROPS 5: 100 gems gives heldNums 20, capped
            // to 6; a GEMUP of 2 leaves 4 drops, so 20 gems are deducted and 4 pickups spawned. 12
            // gems gives heldNums 2, so at most 2 drops.
            int                                 dropNums = Mathf.Min(GlobalConst.GEM_DROPS + 1, heldNums);
            // 强化：级别越高掉落数量越少
            dropNums                            -= Mathf.RoundToInt(aPlayer.ReasearchComp.GEMUP);
            dropNums                            = Mathf.Max(0, dropNums);
            if (0 < dropNums)
            {
                // Gems leave the player only in whole GEM_GIVE units, one unit per spawned pickup.
                aPlayer.ChangeMoneys(-dropNums * GlobalConst.GEM_GIVE);
            }

            for (int ix = 0; ix < dropNums; ix++)
            {
                APickup                         aPickup = MonoSingleton<DroppedsBuilder>.Instance.DropGEM(aAgent.Location);
                if (null != aPickup)
                {
                    // Each pickup takes its own index in a circular spread; the offset is
                    // normalized, so every pickup hops one unit from its spawn point in a single
                    // 0.3-second jump.
                    var                         aDelta = MathUtility.GetCircleSpreadPoint(ix, dropNums, 15);
                    aPickup.transform.DOJump(aPickup.Location + aDelta.normalized, 3f, 1, 0.3f);
                }
            }
        }
    }

    protected override void OnAgentDied(AAgent aAgent, AIController aiKiller)
    {
        // Gems drop before base handling and before the death bookkeeping, so the gem total saved
        // for the revive is already reduced.
        doAgentDied_DropGem(aAgent);
        base.OnAgentDied(aAgent, aiKiller);

        // Once the match has ended, no death processing or revive is scheduled.
        if (false == IsGameOver)
        {
            doAgentDied_CheckPlayerDied(aAgent, aiKiller);
        }
    }

    //! 检测玩家死亡
    //! @history       2018-09-09 Create
    //! @param         aAgent:         Agent死亡人
    //! @param         aiKiller:       Ai死亡杀手
    protected void doAgentDied_CheckPlayerDied(AAgent aAgent, AIController aiKiller)
    {
        AIPlayer                                aPlayer = aAgent.Controller as AIPlayer;
        if (null == aPlayer)
        {
            return;
        }

        // 事件：玩家死亡（Bot/Player）
        doPlayerDied(aPlayer);
    }

    //! 玩家死亡
    //! @history       2018-09-09 Create
    //! @param         aPlayer:        死亡玩家
    protected void doPlayerDied(AIPlayer aPlayer)
    {
        bool                                    isPlayer = aPlayer.IsLocalControll;

        // 玩家死亡消息
        doPlayer_InfoByLosted(aPlayer);

        if (isPlayer)
        {
            // 镜头设置
            doSetDeathCamera();
        }

        // 延迟复活玩家
        List<int>                               oldResearchs = new List<int>();
        // Progress is captured before KickPlayer; doRelivePlayer reapplies these values after
        // RestartPlayer.
        int                                     oldLevels = aPlayer.CurrentLevel;
        int                                     oldScore = aPlayer.CurrentScore;
        int                                     oldExper = aPlayer.CurrentExper;
        int                                     oldGems = aPlayer.CurrentGems;
        aPlayer.ReasearchComp.CopyRecord(ref oldResearchs);
        KickPlayer(aPlayer);

        // The lambda captures the snapshot and runs after 3 seconds; the local player's HUD gets
        // DoGameReady with the same 3.
        StartCoroutine(
            doDelayAction(
                3f,
                () =>
                {
                    doRelivePlayer(aPlayer, oldLevels, oldExper, oldScore, oldGems, oldResearchs);
                }
            )
        );

        if (isPlayer)
        {
            MonoSingleton<GameHUD>.Instance.DoGameReady(3);
        }
    }

    //! 复活玩家
    //! @history       2018-09-09 Create
    //! @param         aPlayer:        复活玩家
    //! @param         oldLevels:      玩家之前等级
    //! @param         oldScore:       玩家之前分数
    //! @param         oldExper:       玩家之前经验
    //! @param         oldResearchs:   玩家之前研究
    protected void doRelivePlayer(AIPlayer aPlayer, int oldLevels, int oldExper, 
                                    int oldScore, int oldGems,
                                    List<int> oldResearchs)
    {
        AIRobot aRobot = aPlayer as AIRobot;
        // Restart first, then reapply the snapshot: the level is passed as oldLevels - 1, and
        // experience, score and gems as saved.
        RestartPlayer(aPlayer);
        aPlayer.ChangeLevels(oldLevels - 1, false);     // 角色调整等级
        aPlayer.ChangeExper(oldExper, false);  // 角色调整经验
        aPlayer.ChangeScores(oldScore); // 角色调整分数
        aPlayer.ChangeMoneys(oldGems);                  // 角色钱
        // Each saved research entry is reapplied one at a time through DOCheatResearch.
        for (int ix = 0; ix < oldResearchs.Count; ix++)
        {
            aPlayer.DOCheatResearch(oldResearchs[ix]);
        }

        // The local player faces -Z and the camera leaves the death view set in doPlayerDied; bots
        // get their AI set up again instead.
        if (aPlayer.IsLocalControll)
        {
            aPlayer.Pawn.RotateTowards(Vector3.back, true);
            doSetInitCamera();
        }
        else if (null != aRobot)
        {
            doBots_AISetup(aRobot);
        }
    }

    protected override int doBots_CalcAdjustLevel(AIRobot aRobot)
    {
        return base.doBots_CalcAdjustLevel(aRobot);
    }


    //! 对Bots-Ai重新设置
    //! @history       2018-09-14 Create
    //! @param         aRobot:         AI角色行为
    protected override void doBots_AISetup(AIRobot aRobot)
    {
        // Every revived bot's thinker is reset to the very-hard profile, whatever it had before.
        Robot_Helper.Resetup_VeryHard(aRobot.ThinkerPtr);
    }
    #endregion
}
