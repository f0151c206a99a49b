/*
 * Plays a gem race on top of the arena mode, with the ranking sorted by gems. Once a player or a
 * team reaches GEM_WinnerNums, a countdown of ten steps starts; it advances each time rtLimitTime
 * is ready and is broadcast as GameTimeElapsed. If no one is at the threshold any more, the
 * countdown resets. At zero, the team or the local player with the most gems decides win or loss.
 * A dying player drops part of their gems as pickups, is kicked, and after three seconds comes
 * back with the saved level, experience, score, gems and research.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;

/******************************************************************/
public class GameMode_Contend : GameMode_Arena 
{
	protected bool bWinnerCD = false;
	protected float WinnerCDTime = -1;
	/// <summary>
	/// Created in doInitGame, so doInitGame must run before RestartGame or doTickOthers use it.
	/// </summary>
	protected TimerElapsed rtLimitTime = null;

	/// <summary>
	/// Gems that one player, or one team's summed total, needs to start the countdown.
	/// </summary>
	[SerializeField]
	protected int GEM_WinnerNums = 100;

	/********************************/
	protected override void doInitGame()
	{
		base.doInitGame();

		rtLimitTime = new TimerElapsed(1.0f);
		bWinnerCD = false;
		WinnerCDTime = -1;
	}

	public override void RestartGame()
	{
		base.RestartGame();

		rtLimitTime.Reset();
		rtLimitTime.SetNextReady();

		bWinnerCD = false;
		WinnerCDTime = -1;		
	}

	protected override void doTickOthers()
	{
		base.doTickOthers();
		if(!IsGameOver && rtLimitTime.IsReady())
		{
			doCheckGameOver();
		}
	}

	protected override void doUpdateRanking()
	{
		// Same order as the arena ranking, but by CurrentGems.
		RankingList.Sort( delegate(AIController lhs, AIController rhs)
		{
			AIPlayer lhsAI = lhs as AIPlayer;
			AIPlayer rhsAI = rhs as AIPlayer;				
			int lhsScore = lhsAI.CurrentGems;
			int rhsScore = rhsAI.CurrentGems;
			if(lhsScore > rhsScore) { return -1;}
			else if(lhsScore == rhsScore) { return 0;}
			return 1;
		} );
	}

	protected void doCheckGameOver()
	{
		// The first ready check that finds a winner sets 10, and each later check subtracts 1, so
		// the game ends on the eleventh check in a row. Losing the winner resets the value and
		// broadcasts -1.
		bool hasWin = doCheckForWinners();
		if(hasWin)
		{
			if(!bWinnerCD)
			{
				bWinnerCD = true;
				WinnerCDTime = 10.0f;
			}else{
				WinnerCDTime --;
			}
			// tick time Elapsed
			Messenger<float>.Broadcast(MessageTypes.GameTimeElapsed, 
				WinnerCDTime,
				MessengerMode.DONT_REQUIRE_LISTENER);
		}
		else if(!hasWin && bWinnerCD)
		{
			bWinnerCD = false;
			WinnerCDTime = -1;
			// tick time Elapsed
			Messenger<float>.Broadcast(MessageTypes.GameTimeElapsed, 
				WinnerCDTime,
				MessengerMode.DONT_REQUIRE_LISTENER);
		}

		if(hasWin && bWinnerCD && WinnerCDTime == 0)
		{
			// When teamed, team 0 wins only with strictly more gems than the rest. Otherwise the
			// local player must have strictly more gems than every other player, so a tie is a
			// loss.
			bool isWin = HasTeamed ? doCheckTeamForWinner() : doCheckMeForWinner();
			GameOver(!isWin, false);
		}
	}
	//is have a winner
	protected bool doCheckForWinners()
	{
		bool hasOver = false;
		// Teams are split as TeamID 0 against every other ID.
		if(HasTeamed)
		{
			int gemNums0 = 0;
			int gemNums1 = 0;
			int lth = PlayerList.Count;
			for(int i = 0; i < lth; i++)
			{
				AIPlayer aPlayer = PlayerList[i] as AIPlayer;
				if(null == aPlayer) continue;
				int tmpGems = aPlayer.CurrentGems;
				if(0 == aPlayer.TeamID)
				{ gemNums0 += tmpGems; }
				else
				{ gemNums1 += tmpGems; }
			}
			if(GEM_WinnerNums <= gemNums0 ||
				GEM_WinnerNums <= gemNums1)
			{
				hasOver = true;
			}
		}
		else{
			foreach(AIController aCtrl in PlayerList)
			{
				AIPlayer aPlayer = aCtrl as AIPlayer;
				if(null == aPlayer) continue;

				if(GEM_WinnerNums <= aPlayer.CurrentGems)
				{
					hasOver = true;
					break;
				}
			}
		}
		return hasOver;
	}

	protected bool doCheckTeamForWinner()
	{
		int gemNums0 = 0;
		int gemNums1 = 0;
		int lth = PlayerList.Count;
		for(int i = 0; i < lth; i++)
		{
			AIPlayer aPlayer = PlayerList[i] as AIPlayer;
			if(null == aPlayer) continue;
			int tmpGems = aPlayer.CurrentGems;
			if(0 == aPlayer.TeamID)
			{ gemNums0 += tmpGems; }
			else
			{ gemNums1 += tmpGems; }
		}

		return gemNums0 > gemNums1;
	}
	protected bool doCheckMeForWinner()
	{
		int myGems = GPlayer.CurrentGems;
		int myPlayerID = GPlayer.PlayerID;
		bool isMeWin = true;
		foreach(AIController aCtrl in PlayerList)
		{
			AIPlayer aPlayer = aCtrl as AIPlayer;
			if(null == aPlayer) continue;
			if(aPlayer.PlayerID == myPlayerID) continue;
			if(myGems <= aPlayer.CurrentGems)
			{
				isMeWin = false;
				break;
			}
		}
		return isMeWin;
	}

	protected override void doGameOver(bool isFailed, bool isNewRecord, int KillNums, int CurrStars, int CurrScore, int CurrGems, TimeSpan CurrSurTime, bool hasRetry)
	{
		// AI is paused before the base game-over handling.
		IsPauseAI = true;
		base.doGameOver(isFailed, isNewRecord, KillNums, CurrStars, CurrScore, CurrGems, CurrSurTime, hasRetry);
	}

	protected void doAgentDied_DropGem(AAgent aAgent)
	{
		AIPlayer corpse = aAgent.Controller as AIPlayer;
		if(null != corpse && 0 < corpse.CurrentGems)
		{
			// One pickup per 5 gems, at most 6, minus rounded GEMUP, never below 0; each pickup
			// costs the corpse 5 gems. Example: 37 gems give 7, capped at 6, and GEMUP 2 leaves 4
			// pickups and takes 20 gems.
			int Gems = corpse.CurrentGems/5;
			int normalGems = Mathf.Min(6, Gems);
			normalGems -= Mathf.RoundToInt(corpse.ReasearchComp.GEMUP) ;
			normalGems = Mathf.Max(0, normalGems);

			if(0 < normalGems)
			{
				corpse.ChangeMoneys(-normalGems*5);
			}

			for(int i = 0; i < normalGems; i++)
			{
				APickup aPickup = MonoSingleton<DroppedsBuilder>.Instance.DropGEM(aAgent.Location);
				if(null != aPickup)
				{
					// Pickup i of n gets the i-th spread point, which spaces the pickups around
					// the corpse one unit out.
					Vector3 randPoint = MathUtility.GetCircleSpreadPoint(i, normalGems, 15);

					aPickup.transform.DOJump(aPickup.Location + randPoint.normalized, 3, 1, 0.3f);
				}

			}
		}
	}

	protected override void OnAgentDied(AAgent aAgent, AIController aiKiller)
	{
		// Gems are dropped before the base handling, and the respawn is skipped once the game is
		// over.
		doAgentDied_DropGem(aAgent);

		base.OnAgentDied(aAgent, aiKiller);
		if(!IsGameOver)
		{
			doAgentDied_CheckPlayerDied(aAgent, aiKiller);
		}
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

	protected void doPlayerDied(AIPlayer aPlayer)
	{
		bool isLocalPlayer = aPlayer.IsLocalControll;
		//2.On Player Died
		doPlayer_InfoByLosted(aPlayer);
		if(isLocalPlayer)
		{
			doSetDeathCamera();
		}

		// Pawn ID, level, experience, score, gems and research records are saved before
		// KickPlayer, and the delayed call restores them 3.0 seconds later.
		List<int> oldResearchs = new List<int>();
		int oldPawnID = aPlayer.Pawn.PawnID;
		int oldLevels = aPlayer.CurrentLevel;
		int oldScore = aPlayer.CurrentScore;
		int oldExper = aPlayer.CurrentExper;
		int oldGems = aPlayer.CurrentGems;
		aPlayer.ReasearchComp.CopyRecord(ref oldResearchs);

		KickPlayer(aPlayer);

		this.StartCoroutine( doDelayAction(3.0f, () =>
		{
			doRelivePlayer(aPlayer,
				oldPawnID,
				oldLevels,
				oldExper,
				oldScore,
				oldGems,
				oldResearchs);
		}) );

		if(isLocalPlayer)
		{
			// The local player's HUD gets DoGameReady(3), the same 3 as the respawn delay.
			MonoSingleton<GameHUD>.Instance.DoGameReady(3);
		}

	}

	protected void doRelivePlayer(AIPlayer aPlayer, int oldPawnID)
	{
		SpawnPoint aSpawnPoint = null;
		aSpawnPoint = getSpawnPoint(aPlayer);
		if(null != aSpawnPoint)
		{
			aPlayer.Location = aSpawnPoint.GetSpawnPos();
			aPlayer.InitSpot = aSpawnPoint.Location;
		}
		aPlayer.Respawn();
		aPlayer.OnNotify_AgentDied += this.OnAgentDied;
		// Only the local player gets a fresh pawn from getPrefabPawns; robots keep their previous
		// pawn ID.
		int agentPawnID = aPlayer.IsLocalControll ? getPrefabPawns(aPlayer) : oldPawnID;
		TDataTable_Heros.TDataElem gInfoHero = Singleton<TDataTable_Heros>.Instance.GetDB(agentPawnID);
		AAgent aAgent = Singleton<PawnManager>.Instance.Spawn(
			agentPawnID,
			gInfoHero.BodyID,
			aPlayer.Location, aPlayer.Rotation) as AAgent;

		if(null != aAgent)
		{
			aAgent.Respawn();
			aPlayer.Possess(aAgent);
		}

		Messenger<AIController>.Broadcast(MessageTypes.PlayerRestart, aPlayer, MessengerMode.DONT_REQUIRE_LISTENER);

	}
	protected void doRelivePlayer(AIPlayer aPlayer,
		int oldPawnID,
		int oldLevels,
		int oldExper,
		int oldScore,
		int oldGems,
		List<int> oldResearchs)
	{
		AIRobot aRobot = aPlayer as AIRobot;

		doRelivePlayer(aPlayer, oldPawnID);
		// Restores the state as changes: levels by oldLevels - 1, then experience, score and gems
		// added back, and each saved research replayed in turn.
		aPlayer.ChangeLevels((oldLevels - 1), false);
		aPlayer.ChangeExper(oldExper, false);
		aPlayer.ChangeScores(oldScore);
		aPlayer.ChangeMoneys(oldGems);
		//retry Research
		for(int i = 0; i<oldResearchs.Count; i++)
		{
			aPlayer.DOCheatResearch(oldResearchs[i]);
		}		

		if(aPlayer.IsLocalControll)
		{
			aPlayer.Pawn.RotateTowards( Vector3.back,true);
			doSetInitCamera();
		}
		else if(null != aRobot )
		{
			doBots_AISetup(aRobot);
		}
	}
	//--------
	protected override int doBots_CalcAdjustLevel(AIRobot aRobot)
	{
		//根据等级适配AI的等级
		int adjLevel = base.doBots_CalcAdjustLevel(aRobot);
		return adjLevel;
	}

	protected override void doBots_AISetup(AIRobot aRobot)
	{
		// Every bot gets the very-hard thinker whatever its AIType, including on respawn through
		// doRelivePlayer.
		Robot_Helper.Resetup_VeryHard(aRobot.ThinkerPtr);
	}
}
