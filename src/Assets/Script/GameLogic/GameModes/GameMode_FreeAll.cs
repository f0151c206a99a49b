/*
 * Runs an endless arena in which the local player's death ends the game and dead bots are replaced
 * over time. A coroutine runs in three-second cycles, raises the VERY_HARD quota with the player's
 * level and spawns up to two bots into free slots. Kicking a robot gives its difficulty quota back
 * and queues its team ID in AI_TeamIDS, which the coroutine reuses for the next spawn, so
 * replacement bots keep the same mix. A kill by a player pays the killer gems and may drop a
 * health pickup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/******************************************************************/
public class GameMode_FreeAll : GameMode_Arena 
{
	protected List<int> AI_TeamIDS = null;

	/********************************/
	public override void RestartGame()
	{		
		// Stopping coroutines first keeps an earlier respawn loop from running alongside the new
		// one.
		this.StopAllCoroutines();
		base.RestartGame();
		AI_TeamIDS = new List<int>();
		this.StartCoroutine(doBots_TickRespawns());
	}

	protected IEnumerator doBots_TickRespawns()
	{
		int nextWaitTime = 3;
		while(true)
		{
			yield return new WaitForSeconds(nextWaitTime);
			if(!IsGameOver)
			{
				doBots_AdjustHighCount();
				//计算应该生成几个（最优先生成2个）
				int currBots = AI_Robots.Count;
				// Spawns at most two bots per cycle, and a negative remainder spawns none. Each
				// spawn waits 1 second and takes 1 off the next wait, so a cycle lasts 3 seconds:
				// two spawns wait 1+1+1, one spawn waits 1+2.
				int remainCount = AI_MaxNums - currBots;
				int needCount = Mathf.Min(2, remainCount);
				nextWaitTime = 3;


				while(0 < needCount)
				{
					// Team IDs are taken from the front of the queue that doKickPlayer fills.
					int TeamID = AI_TeamIDS[0];
					doBots_SpawnAI(TeamID);
					AI_TeamIDS.RemoveAt(0);
					needCount --;
					nextWaitTime--;
					yield return new WaitForSeconds(1);
				}
			}
		}
	}

	protected override void doGameOver(bool isFailed, bool isNewRecord, int KillNums, int CurrStars, int CurrScore, int CurrGems, TimeSpan CurrSurTime, bool hasRetry)
	{
		// Only a lost ARENA game reports its score to the leaderboard.
		if(isFailed && (EGMode == GameMode.EG_MODE.ARENA))
		{
			Singleton<PlayerPrefsManager>.Instance.ReportLeaderboardScore(ArenaType, CurrScore);
		}
		base.doGameOver(isFailed, isNewRecord, KillNums, CurrStars, CurrScore, CurrGems, CurrSurTime, hasRetry);
	}


	protected override void doRestartPlayer(AIController aCtrl)
	{
		base.doRestartPlayer(aCtrl);
		AIRobot aRobot = (aCtrl as AIRobot);
		if( null != aRobot)
		{
			AI_Robots.Add(aRobot);
		}
	}
	protected override void doKickPlayer(AIController aCtrl)
	{
		AIRobot aRobot = (aCtrl as AIRobot);
		if(null != aRobot)
		{
			// Gives the bot's quota back: VERY_HARD to the high count and any other type that is
			// not low to the middle count, so its replacement gets the same difficulty.
			if ( aRobot.IsAIVeryHard)
				 AI_HighCount++;
            else if(!aRobot.IsAILow)
				 AI_MiddileCount ++;

			int TeamID = aRobot.TeamID;
			// Removing before adding keeps each team ID in the queue only once and moves it to the
			// back.
			if(AI_TeamIDS.Contains(TeamID) )
			{
				AI_TeamIDS.Remove(TeamID);
			}
			AI_TeamIDS.Add(TeamID);
			AI_Robots.Remove(aRobot);
		}
		base.doKickPlayer(aCtrl);
	}
	protected override void OnAgentDied(AAgent aAgent, AIController aiKiller)
	{
		doAgentDied_DropHealth(aAgent);

		base.OnAgentDied(aAgent, aiKiller);

		AIPlayer aPlayer = aiKiller as AIPlayer;
		if(null != aPlayer)
		{
			//免费给与金钱
			int incGems = Mathf.RoundToInt(5 + aPlayer.ReasearchComp.GEMUP);
			aPlayer.ChangeMoneys(incGems);
		}

		//check Player Died
		doAgentDied_CheckPlayerDied(aAgent, aiKiller);
	}

	protected void doAgentDied_CheckPlayerDied(AAgent aAgent, AIController aiKiller)
	{
		AIPlayer aPlayer = aAgent.Controller as AIPlayer;
		if(null == aPlayer)
		{
			return;
		}

		doPlayerDied(aPlayer);
	}

	protected void doPlayerDied(AIPlayer aCtrl)
	{
		//1.check empty gameOver
		if(aCtrl.IsLocalControll)
		{
			// The local player's death triggers doGameOver at once, but the player is still
			// kicked, removed and despawned below; bots are refilled only by the respawn
			// coroutine.
			doGameOver(true, true);
		}

		//2.On Player Died
		doPlayer_InfoByLosted(aCtrl);

		//3.send to deSpawn
		KickPlayer(aCtrl);		
		RemovePlayer(aCtrl);
		DespawnPlayer(aCtrl);
	}
}
