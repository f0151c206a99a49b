/*
 * Runs an arena match against computer-controlled robots on top of GameMode. RestartGame shuffles
 * the spawn points, restarts the local player, spawns enemy bots and, in team play, allied bots,
 * then sets the camera. Each bot's difficulty comes from two quotas, AI_HighCount and
 * AI_MiddileCount, which doBots_GetAIType uses up; the bot's level and score are then scaled to
 * the local player's level. Kills give experience and score to the killer, and the ranking list is
 * sorted again each time doTickOthers runs. doBots_Shutdown kills and removes every robot before a
 * retry or shutdown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;

/******************************************************************/
public class GameMode_Arena : GameMode
{
	/// <summary>
	/// Zero and positive values change bot levels, pawn choice and quota growth; negative values
	/// skip the saved kill and play counters.
	/// </summary>
	[SerializeField]
	protected int arenaType;

	[SerializeField]
	protected int maxPlayers = 2;

	[SerializeField]
	protected bool HasTeamed = false;

	[SerializeField]
	protected int AI_TotalHighCount = 0;

	/// <summary>
	/// Number of VERY_HARD bots at the start, and the base of the quota growth in
	/// doBots_AdjustHighCount.
	/// </summary>
	[SerializeField]
	protected int AI_InitHighCount = 1;

	/// <summary>
	/// Upper bound on live enemy bots; restartBots only ever lowers it, so a restart keeps the
	/// smallest clamp reached so far.
	/// </summary>
	protected int AI_MaxNums = 8;
	/// <summary>
	/// AI_HighCount and AI_MiddileCount are remaining quotas: doBots_GetAIType uses one up for each
	/// VERY_HARD or MIDDILE bot, and GameMode_FreeAll gives one back when such a bot is kicked.
	/// </summary>
	protected int AI_HighCount = 0;
	protected int AI_MiddileCount = 0;

	/// <summary>
	/// Recreated in RestartGame; GameMode_FreeAll adds each restarted robot to it and removes each
	/// kicked one.
	/// </summary>
	protected List<AIRobot> AI_Robots = null;
	/// <summary>
	/// Counter that advances once per doBots_AIWeapon call; it is used modulo 5 for weapons and
	/// modulo 4 for facade picks.
	/// </summary>
	protected int Robot_WeaponType = 0;

	public int ArenaType { get { return arenaType; } }
	public int MaxPlayers { get { return maxPlayers; } }

	public int DBGPawnNums = 0;
	public int DBGProjectileNums = 0;

	/********************************/
	protected override void doTickOthers()
	{
		base.doTickOthers();		
		doUpdateRanking();
	}

	//排行榜
	protected virtual void doUpdateRanking()
	{
		// Sorts the highest CurrentScore first; equal scores compare as 0, and because List.Sort
		// is unstable, tied players may come out in any order.
		RankingList.Sort( delegate(AIController lhs, AIController rhs)
		{
			AIPlayer lhsAI = lhs as AIPlayer;
			AIPlayer rhsAI = rhs as AIPlayer;				
			int lhsScore = lhsAI.CurrentScore;
			int rhsScore = rhsAI.CurrentScore;
			if(lhsScore > rhsScore) { return -1;}
			else if(lhsScore == rhsScore) { return 0;}
			return 1;
		} );
	}

	/// <summary>
	/// AI_Robots and the weapon counter are reset before any bot spawns, and spawn points are
	/// shuffled before anyone takes them. Bots are spawned after restartPlayer, and their levels
	/// read GPlayer.CurrentLevel.
	/// </summary>
	public override void RestartGame()
	{
		base.RestartGame();
		AI_Robots = new List<AIRobot>();
		Robot_WeaponType = 0;

		restartSpawnPos();

		restartPlayer();
		restartBots();
		restartAlliances();

		setCameraPosition();
		doSetInitCamera();
	}

	public override void ShutdownGame()
	{
		doBots_Shutdown();
		base.ShutdownGame();
	}

	//重置生成位置
	protected void restartSpawnPos()
	{
		// Fisher-Yates shuffle: walking from the last index down to 1, each slot swaps with a
		// random index in [0, i] (Random.Range excludes its int max, hence i+1). A list of 0 or 1
		// points is left unchanged.
		int Lth = AllSpawnPoss.Count;
		for (int i= Lth - 1; i>0; i--)         
		{
			int rnd = UnityEngine.Random.Range(0, i+1);
			SpawnPoint tempSP = AllSpawnPoss[i];
			AllSpawnPoss[i] = AllSpawnPoss[rnd];
			AllSpawnPoss[rnd]= tempSP;
		}

	}

	//重置机器人
	protected void restartBots()
	{
		//1.clamp MaxBotsNums
		AI_MaxNums = Mathf.Min(AI_MaxNums, MaxPlayers-1);
		// Together with the clamp above: MaxPlayers 8 and AI_MaxNums 8 give 7 enemy bots without
		// teams, or 4 when teamed, which leaves room for the player and the 3 allies from
		// restartAlliances.
		if(HasTeamed)
		{
			AI_MaxNums = Mathf.Min(AI_MaxNums, (MaxPlayers/2));
		}

		if(0 < AI_MaxNums)
		{
			//2.init AI_HighCount
			AI_HighCount = AI_InitHighCount;
			AI_MiddileCount = 0;
			AI_TotalHighCount = AI_HighCount;
			// A middle quota exists only when there is a high quota and ArenaType is positive.
			// With AI_MaxNums 7 and AI_InitHighCount 1, (7-1)*0.3 = 1.8 rounds to 2, so the bots
			// come as 1 VERY_HARD, 2 MIDDILE and 4 LOW.
			if(0 < AI_HighCount && 0 < ArenaType) {
				AI_MiddileCount = Mathf.RoundToInt((AI_MaxNums - AI_InitHighCount)*0.3f);
			}
			int startID = 1;
			//3.SpawnBots
			for (int i1 = 0; i1 < AI_MaxNums; i1++) {
				// When teamed, every enemy bot joins team 1; otherwise bot i gets team i+1, so
				// each bot is on a team of its own.
				doBots_SpawnAI(startID + (HasTeamed ? 0 : i1));
			}

		}

	}

	/********************************/
	protected override void doGameRetry()
	{
		// Only ARENA mode replaces the bots here, and it does so before the base retry runs.
		if(EGMode == GameMode.EG_MODE.ARENA)
		{
			doBots_Shutdown();
			restartBots();
		}
		base.doGameRetry();
	}

	protected override void doGameOver(bool isFailed,
		bool isNewRecord,
		int KillNums,
		int CurrStars,
		int CurrScore,
		int CurrGems,
		TimeSpan CurrSurTime, bool hasRetry)
	{
		// A negative ArenaType skips the saved kill total.
		if(0 <= ArenaType)
		{
			int oldKilledCount = Singleton<PlayerPrefsManager>.Instance.KilledCount;
			Singleton<PlayerPrefsManager>.Instance.SetKilledCount(oldKilledCount + KillNums);
		}
		base.doGameOver(isFailed, isNewRecord, KillNums, CurrStars, CurrScore, CurrGems, CurrSurTime, hasRetry);
	}

	/********************************/
	protected override SpawnPoint getSpawnPoint(AIController aCtrl)
	{
		// Starts from the first point of the shuffled list. In team play, the first point whose
		// TeamID matches the controller's (a negative ID counts as 0) is used instead, and the
		// first point remains the fallback when none matches.
		SpawnPoint sp = AllSpawnPoss[0];
		if(HasTeamed)
		{
			int teamID = aCtrl.TeamID;
			teamID = Mathf.Max(teamID, 0);
			int maxloop = AllSpawnPoss.Count;
			for(int i = 0; i<maxloop; i++)
			{
				if(teamID == AllSpawnPoss[i].TeamID)
				{
					sp = AllSpawnPoss[i];
					break;
				}
			}
		}

		//suffle next pos
		if(null != sp)
		{
			// Moving the chosen point to the end rotates the list, so calls without teams go
			// through every point once before any point repeats.
			AllSpawnPoss.Remove(sp);
			AllSpawnPoss.Add(sp);
		}

		return sp;
	}

	protected override Color getSkinColor(int PlayerID, int TeamID)
	{
		if(!HasTeamed)
			return base.getSkinColor(PlayerID, TeamID);

		// In team play, TeamID 16 is drawn white, 0 red and every other ID blue.
		if(TeamID == 16) 
			return Color.white;

		if(TeamID == 0) 
			return Color.red;

		return Color.blue;

	}

	protected override int getPrefabPawns(AIController aCtrl)
	{
		int retPID = base.getPrefabPawns(aCtrl);
		//AI -> RandomPawn
		if(aCtrl.TeamFaction == 1)
		{
			retPID = doBots_GetAIPawnID(aCtrl as AIRobot);
		}

		return retPID;
	}
	/********************************/
	protected void restartAlliances()
	{
		//1.SpawnBots
		int AllianceMaxNums = (this.MaxPlayers/2-1);
		// When teamed, this adds MaxPlayers/2 - 1 VERY_HARD bots on team 0: with MaxPlayers 8 that
		// is 3, against the 4 team-1 bots from restartBots. Because the type is passed in, these
		// bots leave the quotas untouched.
		if(HasTeamed && 0 < AllianceMaxNums)
		{
			int startID = 0;
			for (int i1 = 0; i1 < AllianceMaxNums; i1++) {
				doBots_SpawnAI(startID, EAI_TYPE.VERY_HARD);
			}
		}

	}

	protected override void restartPlayer()
	{
		base.restartPlayer();

		//++count
		this.begunPlayCount++;
		// Both counters rise on every restart; a negative ArenaType keeps them out of
		// PlayerPrefsManager.
		this.TotalBegunPlayCount++;

		if(0 <= ArenaType)
		{
			Singleton<PlayerPrefsManager>.Instance.BegunPlayCount = this.begunPlayCount;
			Singleton<PlayerPrefsManager>.Instance.SetTotalBegunPlayCount(this.TotalBegunPlayCount);
		}
	}

	/***********/
	protected override void doRestartPlayer(AIController aCtrl)
	{
		base.doRestartPlayer(aCtrl);
		// For an AIPlayer, levels are capped at MAX_LEVELS and the hero's GeniusModif is applied
		// as a research upgrade when positive. OnNotify_LevelUpdate is also subscribed here, and
		// doKickPlayer unsubscribes it again.
		AIPlayer aPlayer = aCtrl as AIPlayer;
		if(null != aPlayer)
		{
			aPlayer.UpgradeComp.MaxLevel = GlobalConst.MAX_LEVELS;
            TDataTable_Heros.TDataElem aInfoHero = Singleton<TDataTable_Heros>.Instance.GetDB(aPlayer.Pawn.PawnID);
            if(0 < aInfoHero.GeniusModif)
            {
                int tmpModif = aInfoHero.GeniusModif;
                aPlayer.ReasearchComp.ModifyReasearch((EREASEARCH_UPGRADE)tmpModif, 1.0f);
            }

            aPlayer.UpgradeComp.OnNotify_LevelUpdate += OnNotify_LevelUpdate;
		}
		// change BuffEffect
		AAgent sPawn = aCtrl.Pawn;
		// Every restarted pawn ends up with an invincible buff; an existing buff is reused, not
		// stacked.
		BuffComp_Invincible aBuff = sPawn.BuffsComp.GetBuff_Invincible();
		if(null == aBuff)
		{
			aBuff = sPawn.BuffsComp.AddBuff_Invincibled();
			aBuff.AttachTo(sPawn.BuffsComp);
		}
	}
	protected override void doKickPlayer(AIController aCtrl)
	{
		AIPlayer aPlayer = aCtrl as AIPlayer;
		if(null != aPlayer)
		{
			aPlayer.UpgradeComp.OnNotify_LevelUpdate -= OnNotify_LevelUpdate;
		}
		base.doKickPlayer(aCtrl);
	}

	/// <summary>
	/// Scales the pawn's skin to the new level and heals LVUP_AddHP*100 when that is positive, so a
	/// LVUP_AddHP of 2 adds 200 health.
	/// </summary>
	protected void OnNotify_LevelUpdate(AController aCtl, int Value)
	{
		AIPlayer aPlayer = aCtl as AIPlayer;
		if(null != aPlayer)
		{
			AAgent aPawn = aPlayer.Pawn;
			if(null != aPawn)
			{
				aPawn.SetSkinScale(Value);
				int addHP = aPlayer.ReasearchComp.LVUP_AddHP;
				if(0 < addHP)
				{
					aPawn.ChangeHealth(addHP*100);
				}
			}
		}
	}

	/******** Give Experience and Score ********/
	protected void doAgentDied_GiveExperAndScore(AAgent aAgent, AIController aiKiller)
	{
		// Only an AIPlayer killer is rewarded. The base amount is the victim's GiveExpers,
		// replaced by DataManager's amount for the victim's level when the victim is an AIPlayer.
		AIPlayer aPlayer = aiKiller as AIPlayer;
		if(null != aPlayer)
		{
			float giveExper = aAgent.GiveExpers;
			if(null != aAgent.Controller)
			{
				AIPlayer corpse = aAgent.Controller as AIPlayer;
				if(null != corpse)
				{
					int deathLevel = corpse.CurrentLevel;
					giveExper = Singleton<DataManager>.Instance.GetGiveExper(deathLevel);
				}
			}
			AIRobot aRobot = aPlayer as AIRobot;
			// The local player gets x1 and a robot gets x(AIType+1). Example: a base of 2.5 and an
			// AIType whose int value is 2 give 7.5 experience and 750 score.
			float burstExp = giveExper*(aPlayer.IsLocalControll ?  1 : (int)(aRobot.AIType + 1));
			int burstScore = (int)(burstExp*100);
			aPlayer.ChangeExper(burstExp, true);
			aPlayer.ChangeScores(burstScore);
		}
	}

	//掉落治疗血瓶
	protected void doAgentDied_DropHealth(AAgent aAgent)
	{
		//1.掉落概率
		int rnd = UnityEngine.Random.Range(0, 3);
		// Range(0,3) yields 0, 1 or 2, so an ASoldier victim drops a health pickup one time in
		// three.
		if(0 == rnd && null != (aAgent as ASoldier))
		{
			APickup aPickup = MonoSingleton<DroppedsBuilder>.Instance.DropHealth(aAgent.Location);
			if(null != aPickup)
			{
				int rndPower = UnityEngine.Random.Range(0, 8);	
				// The pickup hops for 0.3 seconds toward one of 8 spread directions; because the
				// offset is normalized, it lands one unit away.
				Vector3 randPoint = MathUtility.GetCircleSpreadPoint(rndPower, 8, 15);

				aPickup.transform.DOJump(aPickup.Location + randPoint.normalized, 3, 1, 0.3f);
			}
		}
	}


	protected override void OnAgentDied(AAgent aAgent, AIController aiKiller)
	{
		base.OnAgentDied(aAgent, aiKiller);

		doAgentDied_GiveExperAndScore(aAgent, aiKiller);

		// Debug counters only, refreshed with the pawn and projectile counts after each death.
		DBGPawnNums = Singleton<PawnManager>.Instance.AllLists.Count;
		DBGProjectileNums = Singleton<ProjectileManager>.Instance.AllLists.Count;
	}

	//---------------------------------
	//---------------------------------
	//---------------------------------
	protected void doBots_Shutdown()
	{
		//1.move out all died and destroyed
		List<AIRobot> aliveBots = new List<AIRobot>();
		// Only robots with a living pawn are collected, so the lethal damage below never goes to a
		// missing or dead pawn.
		int SumLth = AI_Robots.Count;
		for(int i0 = 0; i0 < SumLth; i0++)
		{
			AIRobot aRobot = AI_Robots[i0];
			if(null == aRobot) continue;
			AAgent aPawn = aRobot.Pawn;
			if(null == aPawn || !aPawn.IsAlive)
			{
				continue;
			}
			aliveBots.Add(aRobot);
		}
		//1.4 clear all spawn
		while(0 < aliveBots.Count)
		{
			AIRobot aRobot = aliveBots[0];
			// 99999 damage with no instigator kills each living bot before any bot is removed.
			aRobot.Pawn.TakeDamage(99999, null, new Vector3(0,0,0),new Vector3(0,0,0),-1);
			aliveBots.RemoveAt(0);
		}

		// This loop ends only once these calls take the robot out of AI_Robots;
		// GameMode_FreeAll.doKickPlayer removes a kicked robot from that list.
		while(0 < AI_Robots.Count)
		{
			AIRobot aRobot = AI_Robots[0];
			this.KickPlayer(aRobot);
			RemovePlayer(aRobot);
			this.DespawnPlayer(aRobot);
		}

	}

	/*****************/
	protected EAI_TYPE doBots_GetAIType()
	{
		// Hands out VERY_HARD until the high quota is used up, then MIDDILE, then LOW. With quotas
		// 1 and 2, five calls give VERY_HARD, MIDDILE, MIDDILE, LOW, LOW.
		if(0 < AI_HighCount)
		{
			AI_HighCount--;
			return EAI_TYPE.VERY_HARD;
		}

		if(0 < AI_MiddileCount)
		{
			AI_MiddileCount--;
			return EAI_TYPE.MIDDILE;
		}

		return EAI_TYPE.LOW;
	}
	protected int doBots_GetAIPawnID(AIRobot aRobot)
	{
		int retPawnID = 0;

		// A VERY_HARD bot always gets a pawn from the table. Other bots get one only when
		// ArenaType is positive, and then Range(0,10) >= 6 gives them 4 chances in 10; a bot that
		// gets none returns 0.
		bool bChosed = aRobot.IsAIVeryHard ? true : false;
		if(!bChosed && 0 < ArenaType)
		{
			bChosed = (UnityEngine.Random.Range(0,10) >= 6 ) ? true : false;
		}

		if(bChosed)
		{
			// Picks for bots that are not VERY_HARD cycle through facade indices 0 to 3 with the
			// weapon counter; a VERY_HARD bot passes -1.
			int futIdx = (Robot_WeaponType%4);
			if(aRobot.IsAIVeryHard) futIdx = -1;
			TDataTable_FacadeInfo.TDataElem aInfo = Singleton<TDataTable_FacadeInfo>.Instance.GetRandomQuality((int)aRobot.AIType, futIdx);
			if(null != aInfo)
				retPawnID = aInfo.ID;
		}
		return retPawnID;
	}

	//SpawnOne
	protected virtual AIRobot doBots_SpawnAI(int TeamID, EAI_TYPE aiType = EAI_TYPE.NONE )
	{
		// A quota is used up here even if SpawnPlayer returns null. AIType is set before
		// RestartPlayer, and weapon, thinker and level setup follow in that order.
		aiType = (EAI_TYPE.NONE == aiType) ? doBots_GetAIType() : aiType;
		AIController bCtrl = SpawnPlayer(TeamID, 1);
		if(null != bCtrl)
		{
			AIRobot aRobot = bCtrl as AIRobot;
			aRobot.AIType = aiType;
			this.AddPlayer(aRobot);
			RestartPlayer(aRobot);
		
			doBots_AIWeapon(aRobot);
			doBots_AISetup(aRobot);

			doBots_AIAdjust(aRobot);
			return aRobot;
		}
		return null;
	}
	//调整AI的武器和研发
	protected virtual void doBots_AIWeapon(AIRobot aRobot)
	{
		// The weapon type cycles 0 to 4 with the shared counter, a VERY_HARD bot uses its hero's
		// mastery weapon, and a non-negative UsedRndWeapon overrides both. The counter advances on
		// every call.
		int RobotWeaponType = Robot_WeaponType%5;
		if(aRobot.IsAIVeryHard)
		{
			RobotWeaponType = Singleton<TDataTable_Heros>.Instance.GetWeaponMasterys(aRobot.Pawn.PawnID);
		}
		Robot_WeaponType ++;
		//not use [0,RND], use bestWeapon;
		RobotWeaponType = (0 <= UsedRndWeapon) ? UsedRndWeapon : RobotWeaponType;
		aRobot.Research_FillUseWeapon(RobotWeaponType);
		aRobot.Requirement_UpgradeResearch(0);
	}
	//调整AI的搜索路线
	protected virtual void doBots_AISetup(AIRobot aRobot)
	{
		// Any type other than VERY_HARD and MIDDILE gets the low thinker profile.
		switch(aRobot.AIType)
		{
			case EAI_TYPE.VERY_HARD:
			{
				Robot_Helper.Resetup_VeryHard(aRobot.ThinkerPtr);
			}
			break;
			case EAI_TYPE.MIDDILE:
			{
				Robot_Helper.Resetup_Middile(aRobot.ThinkerPtr);
			}
			break;
			default:
			{
				Robot_Helper.Resetup_Low(aRobot.ThinkerPtr);
			}
			break;
		}
	}

	//自动调整AI, 金钱，经验，等级
	protected virtual void doBots_AIAdjust(AIRobot aRobot)
	{
		if(null != aRobot)
		{
			// Level must be set before score, because doBots_AdjustScore reads CurrentLevel.
			doBots_AdjustLevel(aRobot);
			doBots_AdjustScore(aRobot);
		}
	}

	protected void doBots_AdjustLevel(AIRobot aRobot)
	{
		//1.add Level
		int adjLevel = doBots_CalcAdjustLevel(aRobot);
		adjLevel = Mathf.Min(adjLevel, GlobalConst.MAX_LEVELS);
		// Applies the difference from the current level, which is negative when the target is
		// lower.
		aRobot.ChangeLevels(adjLevel - aRobot.CurrentLevel, true);
	}

	protected void doBots_AdjustScore(AIRobot aRobot)
	{
		int adjLevel = aRobot.CurrentLevel;
		// Experience is the total for the previous level plus 0 to 89 percent of this level's
		// requirement, and score is that sum times 100. Example: totals of 40 and 20 with a ratio
		// of 0.5 add 10 experience and set a score of 5000.
		int IniScore = Singleton<DataManager>.Instance.GetTotalExper(adjLevel-1);
		int LVscore = Singleton<DataManager>.Instance.GetLevelExper(adjLevel);
		float ratio = UnityEngine.Random.Range(0,90)*0.01f;
		LVscore = Mathf.FloorToInt(LVscore*ratio);
		// adjust Experiences
		aRobot.UpgradeComp.AddExprs(LVscore);
		aRobot.ScoreComp.SetCurrentScore((IniScore+LVscore)*100);
	}

	//--------
	//根据等级适配AI的等级
	protected int doBots_CalcAreanLevel(EAI_TYPE aiType, int ArenaType, int ratio, int playerLevel)
	{
		// With ints, Random.Range excludes the max, so Range(6,8) is 6 or 7. ArenaType 0 scales by
		// ratio alone; otherwise a player at level 3 or lower meets bots of level 1 to 3. This
		// starting value of 2 or 3 times ratio is kept only for a low bot when ArenaType is not 0
		// and ratio is above 5.
		int adjLevel = UnityEngine.Random.Range(2,4)*ratio;
		switch(aiType)
		{
			case EAI_TYPE.VERY_HARD:
			{
				if(0 == ArenaType)
					adjLevel = UnityEngine.Random.Range(6,8)*ratio;
				else if(playerLevel <= 3)
					adjLevel = UnityEngine.Random.Range(1,4);
				else
					adjLevel = UnityEngine.Random.Range(6,8)*ratio;
			}
			break;
			case EAI_TYPE.MIDDILE:
			{
				if(0 == ArenaType)
					adjLevel = UnityEngine.Random.Range(2,4)*ratio;
				else if(playerLevel <= 3)
					adjLevel = UnityEngine.Random.Range(1,4);
				else
					adjLevel = UnityEngine.Random.Range(3,6)*ratio;
			}
			break;
			default:
			{
				if(0 == ArenaType)
					adjLevel = ratio;
				else if(1 == ratio)
					adjLevel = UnityEngine.Random.Range(1,4);
				else if(2 == ratio)
					adjLevel = UnityEngine.Random.Range(4,7);
				else if(3 == ratio)
					adjLevel = UnityEngine.Random.Range(7,10);
				else if(4 == ratio)
					adjLevel = UnityEngine.Random.Range(10,13);
				else if(5 == ratio)
					adjLevel = UnityEngine.Random.Range(15,18);
			}
			break;
		}
		return adjLevel;
	}
	//计算Bot的等级
	protected virtual int doBots_CalcAdjustLevel(AIRobot aRobot)
	{
		int currLevel = this.GPlayer.CurrentLevel;
		// Ratio is 1 up to level 3, then level/5+1: level 4 gives 1, level 12 gives 3 and level 25
		// gives 6.
		int ratio = (currLevel <= 3) ? 1 : (currLevel / 5) + 1;
		int adjLevel = currLevel;
		adjLevel = doBots_CalcAreanLevel(aRobot.AIType, ArenaType, ratio, currLevel);
		adjLevel = Mathf.Min(adjLevel, GlobalConst.MAX_LEVELS);
		return adjLevel;
	}
	//调整AI_HighCount
	protected void doBots_AdjustHighCount()
	{
		// ArenaType 0 divides the player's level by 10, and ArenaType 1 and above divide it by 5.
		// With AI_InitHighCount 1 at level 12, the target total is 2 or 3. Only the rise over
		// AI_TotalHighCount is added, so the high quota only grows here.
		int AdjArenaType = Mathf.Max(1,(2 - ArenaType));

		int NewTotalHighCount = AI_InitHighCount + this.GPlayer.CurrentLevel/(5*AdjArenaType);
		if(NewTotalHighCount > AI_TotalHighCount)
		{
			//Calc Adjust AI_HighRatio
			int addParam = NewTotalHighCount - AI_TotalHighCount;
			AI_HighCount += addParam;
			AI_TotalHighCount += addParam;
		}
	}
}
