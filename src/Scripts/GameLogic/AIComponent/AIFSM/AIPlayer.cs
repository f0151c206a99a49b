/*
 * Runs a player controller's AI. Awake caches the money, score, upgrade, research and team
 * components from the same object. Respawn attaches and initializes them, builds a fresh research
 * modifier and starts three timers, and Despawned detaches them again. While the pawn is alive and
 * AI is not paused, TickAI runs goal arbitration, vision analysis and thinker processing, each
 * gated by its own timer. Only non-local controllers get a Robot_Thinker, so the thinker steps are
 * skipped for the local player while vision and auto-aim run for both. DoResearch applies a
 * research upgrade to the components and the soldier pawn, and level-ups from UpgradeComponent
 * feed back into the research modifier.
 */
using System;
using UnityEngine;

public class AIPlayer : AIController
{
    /// <summary>
    /// Rebuilt and filled by BuildAllPropertys on every Respawn; NotifyUpgradeLevel does nothing
    /// while this is still null.
    /// </summary>
    public TReasearch_Modifier RMModifier;

    /// <summary>
    /// Read from this object in Awake; its ThinkTime, VisionTime and ArbitrationTime set the timer
    /// periods on each Respawn.
    /// </summary>
    protected Robot_Parameter goalParams;
    protected Robot_Analyzer goalAnalyzer;
    protected Robot_Thinker goalThinker;    // high logic goal attached

    /// <summary>
    /// Found among the children in Awake and kept inactive until Respawn gives it the team ID;
    /// FindNearestHealth and FindNearestGem read its pickup list and need it to be present.
    /// </summary>
    protected Trigger_Vision                    triggerVision;

    /// <summary>
    /// Created in Respawn, so TickAI must not run before the first Respawn.
    /// </summary>
    protected TimerRegulator    rtThink;
    protected TimerRegulator    rtVision;
    protected TimerRegulator    rtArbitration;

    //---------------------------------------------------------------
    // local player components
    public TeamInfoComponent                    TeamInfoComp { get; protected set; }

    public MoneyComponent                       MoneyComp { get; protected set; }
    public ScoreComponent                       ScoreComp { get; protected set; }
    public UpgradeComponent                     UpgradeComp { get; protected set; }

    public ReasearchComponent                   ReasearchComp { get; protected set; }
    //---------------------------------------------------------------
    public int CurrentGems
    {
        get
        {
            // These pass-through properties assume the matching component was found in Awake.
            return (MoneyComp.CurrentValue);
        }
    }

    public int CurrentScore
    {
        get
        {
            return (ScoreComp.CurrentScore);
        }
    }

    public int CurrentLevel
    {
        get
        {
            return (UpgradeComp.CurrentLevel);
        }
    }

    public int CurrentExper
    {
        get
        {
            return (UpgradeComp.CurrentExper);
        }
    }

    public bool IsUpperLimit_Level
    {
        get
        {
            return (UpgradeComp.IsUpperLimit);
        }
    }

    public Robot_Parameter                      ParamPtr
    {
        get
        {
            return (goalParams);
        }
    }

    public Robot_Thinker                        ThinkerPtr
    {
        get
        {
            return (goalThinker);
        }
    }

    public Robot_Analyzer AnalyzerPtr
    {
        get
        {
            return (goalAnalyzer);
        }
    }
    //---------------------------------------------------------------
    public delegate void ENotify_DoReasearch(AIPlayer aCtl, EREASEARCH_UPGRADE Value);
    /// <summary>
    /// Raised at the end of every DoResearch, including the cheat path, after the research has been
    /// applied to the components and the pawn.
    /// </summary>
    public event ENotify_DoReasearch OnNotify_DoReasearch;
    //---------------------------------------------------------------
    public override void Awake()
    {
        base.Awake();

        MoneyComp = this.GetComponent<MoneyComponent>();
        ScoreComp = this.GetComponent<ScoreComponent>();
        UpgradeComp = this.GetComponent<UpgradeComponent>();

        ReasearchComp = this.GetComponent<ReasearchComponent>();

        TeamInfoComp = this.GetComponent<TeamInfoComponent>();

        goalParams = this.GetComponent<Robot_Parameter>();

        // Created once here; doInitGoals only re-initializes it, so the same analyzer instance is
        // reused across respawns.
        goalAnalyzer = new Robot_Analyzer();

        triggerVision = this.GetComponentInChildren<Trigger_Vision>();
        if (null != triggerVision)
        {
            // Vision stays off until Respawn sets its TeamID.
            triggerVision.gameObject.SetActive(false);
        }
    }
    //---------------------------------------------------------------
    protected virtual void doInitGoals()
    {
        goalAnalyzer.Initialize();
    }
    //---------------------------------------------------------------
    public override void Respawn()
    {
        base.Respawn();

        // Components are attached before goals and timers are built. The timers read goalParams,
        // which AIRobot initializes in its doInitGoals override, so doInitGoals must stay ahead of
        // the TimerRegulator constructions.
        respawnComponents();

        doInitGoals();

        rtThink = new TimerRegulator(goalParams.ThinkTime);
        rtVision = new TimerRegulator(goalParams.VisionTime);
        rtArbitration = new TimerRegulator(goalParams.ArbitrationTime);
        // Only the arbitration timer has the random period switched off.
        rtArbitration.HasRandomPeriod = false;

        if (null != triggerVision)
        {
            triggerVision.TeamID = TeamID;
            triggerVision.gameObject.SetActive(true);
        }
    }
    //---------------------------------------------------------------
    public override void Despawned()
    {
        // While the AI is paused, components and vision stay attached, so only a despawn that is
        // not paused undoes respawnComponents.
        if (false == IsPauseAI)
        {
            // Destory Components
            despawnedComponents();
            
            // release Vision
            if (null != triggerVision)
            {
                triggerVision.Clear();
                triggerVision.gameObject.SetActive(false);
            }
        }

        base.Despawned();
    }
    //---------------------------------------------------------------
    protected void respawnComponents()
    {
        // Locally controlled players get no thinker; doAnalysis_CheckGoal and
        // doAnalysis_CheckThinker return before touching it for them.
        if (false == IsLocalControll)
        {
            goalThinker = new Robot_Thinker(this);
        }

        if (null != MoneyComp)
        {
            MoneyComp.AttachTo(this);
            MoneyComp.Initialize();
        }

        if (null != ScoreComp)
        {
            ScoreComp.AttachTo(this);
            ScoreComp.Initialize();
        }

        if (null != UpgradeComp)
        {
            UpgradeComp.AttachTo(this);
            UpgradeComp.Initialize();

            UpgradeComp.MaxLevel = GlobalConst.MAX_LEVELS;
            // This is subscribed on every respawn and removed in despawnedComponents. The two must
            // stay paired, or one level-up would run NotifyUpgradeLevel more than once.
            UpgradeComp.OnNotify_UpgradeLevel += NotifyUpgradeLevel;
        }
        
        if (null != ReasearchComp)
        {
            ReasearchComp.AttachTo(this);
            ReasearchComp.Initialize();
        }

        //-------------------------------
        RMModifier = new TReasearch_Modifier();
        // A fresh modifier each life, so whatever the previous one held is dropped.
        RMModifier.BuildAllPropertys();
    }
    //---------------------------------------------------------------
    public void despawnedComponents()
    {
        // destroy Reseach
        if (null != ReasearchComp)
        {
            ReasearchComp.DeattachFrom();
        }

        UpgradeComp.OnNotify_UpgradeLevel -= NotifyUpgradeLevel;

        UpgradeComp.DeattachFrom();

        if (null != ScoreComp)
        {
            ScoreComp.DeattachFrom();
        }

        if (null != MoneyComp)
        {
            MoneyComp.DeattachFrom();
        }
        //--------------------------------------

        goalThinker = null;
    }
    //---------------------------------------------------------------
    public override void TickAI(float deltaTime)
    {
        base.TickAI(deltaTime);

        // Every step needs a live pawn. Arbitration runs before vision, so Evaluator sees the
        // analyzer state from the previous vision update.
        if(false == IsPauseAI && null != Pawn && Pawn.IsAlive)
        {
            doAnalysis_CheckGoal();
            doAnalysis_CheckVision();

            doAnalysis_CheckThinker();
        }
    }
    //---------------------------------------------------------------
    public void ChangeLevels(int val, bool hasNotifyUL)
    {
        if (null != UpgradeComp)
        {
            UpgradeComp.AddLevels(val, hasNotifyUL);
        }
    }

    public void ChangeExper(float val, bool hasUI = true)
    {
        if(null != ReasearchComp)
        {
            // The research bonus scales the gain: 10 experience with ExperGainUP 0.2 becomes 12.
            val *= 1.0f + ReasearchComp.ExperGainUP;
        }

        if (null != UpgradeComp)
        {
            UpgradeComp.AddExprs(val);
        }
    }

    public void ChangeScores(float val)
    {
        if (null != ScoreComp)
        {
            // Rounded toward positive infinity: 2.1 adds 3, and -1.5 adds -1.
            ScoreComp.AddScore(Mathf.CeilToInt(val));
        }
    }

    public void ChangeMoneys(int val)
    {
        if (null != MoneyComp)
        {
            MoneyComp.AddValue(val);
        }
    }

    public APickup FindNearestHealth()
    {
        // Scans the vision trigger's pickups in order and skips anything that is not a health
        // pickup. The strict comparison keeps the first of equally distant ones, and null is
        // returned when none is visible.
        int cnt = triggerVision.AllPickup.Count;

        float minDist = Single.MaxValue;
        APickup ret = null;
        for (int i = 0; i < cnt; ++i)
        {
            APickup_Health asHealth = triggerVision.AllPickup[i] as APickup_Health;
            if (null == asHealth)
            {
                continue;
            }

            float dist = (this.Location - asHealth.Location).Size2D();
            if (dist < minDist)
            {
                minDist = dist;
                ret = asHealth;
            }
        }

        return (ret);
    }
    
    /// <summary>
    /// Same nearest search as FindNearestHealth, limited to gem pickups.
    /// </summary>
    public APickup FindNearestGem()
    {
        int cnt = triggerVision.AllPickup.Count;
        
        float minDist = Single.MaxValue;
        APickup ret = null;
        for (int i = 0; i < cnt; ++i)
        {
            APickup_Gems asGem = triggerVision.AllPickup[i] as APickup_Gems;
            if (null == asGem)
            {
                continue;
            }

            float dist = (this.Location - asGem.Location).Size2D();
            if (dist < minDist)
            {
                minDist = dist;
                ret = asGem;
            }
        }

        return (ret);
    }

    //---------------------------------------------------------------
    protected void doAnalysis_CheckThinker()
    {
        // The local-control test must come first, because goalThinker is null for local players.
        if (IsLocalControll || false == rtThink.IsReady())
        {
            return;
        }

        goalThinker.Process();
    }
    //---------------------------------------------------------------
    protected void doAnalysis_CheckGoal()
    {
        if (IsLocalControll || false == rtArbitration.IsReady())
        {
            return;
        }

        goalThinker.Evaluator();
    }
    //---------------------------------------------------------------
    protected void doAnalysis_CheckVision()
    {
        if (false == rtVision.IsReady())
        {
            return;
        }

        if (null != Pawn)
        {
            // Vision is refreshed from every pawn in PawnManager before the vision target and the
            // auto-aim lock are checked.
            goalAnalyzer.UpdateVision(Pawn, PawnManager.Instance.AllLists);
            goalAnalyzer.CheckVisionTarget(Pawn);

            AAgent LockTarget = null;
            // Locking only happens while the pawn is aiming with a weapon flagged AutoAim; a null
            // lock result is still passed to Lock2Target.
            if (false == Pawn.NotAiming && null != Pawn.CurrWeapon && Pawn.CurrWeapon.AutoAim)
            {
                bool bSpring = IsLocalControll && Pawn.IsAimFOV;
                LockTarget = goalAnalyzer.CheckLockedTarget(Pawn, bSpring);
                Pawn.Lock2Target(LockTarget);
            }
        }
    }
    //---------------------------------------------------------------
    public void AdjustHawkEye(float additSize, float adjustTime = 0.5f)
    {
        float currSize = Camera.main.orthographicSize;

        // The zoom target is 6, plus 0.7 per EyeLV, plus additSize: EyeLV 2 with additSize 0 gives
        // 7.4.
        float fromHero = 6.0f;
        fromHero += ReasearchComp.EyeLV * 0.7f;

        float setSize = fromHero + additSize;
        // Exact float comparison; the tween only starts when the target differs from the current
        // size.
        if (setSize != currSize)
        {
            TweenOrthoSize.Begin((Camera.main.gameObject), adjustTime, setSize);
        }
    }

    protected void doModifyLocalResearch(EREASEARCH_UPGRADE eRU)
    {
        // Only the local player's camera reacts, and only the EYE research changes anything here.
        if (IsLocalControll)
        {
            switch (eRU)
            {
                case EREASEARCH_UPGRADE.EYE:
                {
                    AdjustHawkEye(0.0f, 0.5f);
                }
                break;
                
                default:
                {
                    return;                    
                }
            }
        }
    }
    //---------------------------------------------------------------
    public void DOCheatResearch(int ID)
    {
        // Cheat path: CheatRemove runs on the ID first, DoResearch is called without the info
        // text, and the modifier is reshuffled afterwards.
        RMModifier.CheatRemove(ID);

        DoResearch(ID, false);

        RMModifier.ApplyShuffle();
    }

    /// <summary>
    /// Applies one level of research ID. It updates and records the research on ReasearchComp, runs
    /// the local camera effect, and applies pawn effects when the pawn is an ASoldier. It then
    /// optionally shows the enum name as info text and raises OnNotify_DoReasearch.
    /// </summary>
    public void DoResearch(int ID, bool hasNR = true)
    {
        //---------------------------
        EREASEARCH_UPGRADE eRU = (EREASEARCH_UPGRADE)ID;
        //---------------------------
        ReasearchComp.ModifyReasearch(eRU, 1.0f);
        ReasearchComp.AddRecord(eRU);
        
        doModifyLocalResearch(eRU);
        
        ASoldier asSoldier = Pawn as ASoldier;
        if (null != asSoldier)
        {
            // ID : 51 ~ 55 == EREASEARCH_UPGRADE.WEAPON_GLOVES ~ EREASEARCH_UPGRADE.WEAPON_STAFF
            if (ID > 50 && ID < 56)
            {
                // Maps 51..55 to inventory slots 0..4: ID 53 gives weaponType 3 and switches to
                // slot 2.
                int weaponType = ID - 50;
                asSoldier.InventorysComp.SwitchToWeapon(weaponType - 1);
                // CurrWeapon is read right after the switch, so the stored value comes from the
                // newly selected weapon's bullet prefab.
                this.ReasearchComp.PrevBullets = (int)asSoldier.CurrWeapon.ProjectileComp.PrefabBullet;
                this.ReasearchComp.PrevBullets += 170;  // _170
  
                // Gloves also grant B_FORWARD and HP_UP. They apply the HP bonus to the soldier,
                // refill health to the new maximum, and shift modifier counts from B_FORWARD to
                // B_LEFT_RIGHT.
                if (eRU == EREASEARCH_UPGRADE.WEAPON_GLOVES)
                {
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.B_FORWARD, 1.0f);
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.HP_UP, 1.0f);

                    asSoldier.ApplyReasearch((int)EREASEARCH_UPGRADE.HP_UP);

                    asSoldier.ChangeHealth(asSoldier.MaxHealth);
                    RMModifier.ModifyCount((int)EREASEARCH_UPGRADE.B_FORWARD, -1);    // remove B_FORWARD
                    RMModifier.ModifyCount((int)EREASEARCH_UPGRADE.B_LEFT_RIGHT, 1);
                }
                else if (eRU == EREASEARCH_UPGRADE.WEAPON_THROW)
                {
                    // Throwing weapons also grant movement speed, which is applied to the soldier
                    // at once.
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.ADD_MOVESPEED, 1.0f);

                    asSoldier.ApplyReasearch((int)EREASEARCH_UPGRADE.ADD_MOVESPEED);
                }
                
                // HeroData's
                TDataTable_Heros.TDataElem TDE = TDataTable_Heros.Instance.GetDB(asSoldier.PawnID);
                // Hero data looked up by the soldier's PawnID lists extra research granted on this
                // weapon switch.
                for (int i = 0; i < TDE.ReaseachModifs.Length; ++i)
                {
                    // Entries at or below zero are skipped. The others are granted when the hero's
                    // WeaponMastery is negative, equals the current WeaponID, or the entry is
                    // neither C_GLODENS nor SPEC_SNIPER, so those two need the mastered weapon in
                    // hand.
                    int ID_Reseach = TDE.ReaseachModifs[i];
                    if (0 >= ID_Reseach)
                    {
                        continue;
                    }

                    // 武器技能加持 WeaponMastery
                    // weapon mastery : P0000_01 == 0, P0001_02 == 1    , P0002_03 == 2 ...
                    if(0 > TDE.WeaponMastery ||
                        TDE.WeaponMastery == asSoldier.CurrWeapon.WeaponID ||
                        (ID_Reseach != (int)EREASEARCH_UPGRADE.C_GLODENS && ID_Reseach != (int)EREASEARCH_UPGRADE.SPEC_SNIPER)  // 特異功能 - 多彈頭  176
                        // 特異功能 - 大狗    301
                        )
                    {
                        ReasearchComp.ModifyReasearch((EREASEARCH_UPGRADE)ID_Reseach, 1.0f);

                        doModifyLocalResearch((EREASEARCH_UPGRADE)ID_Reseach);
                        // The pawn-side application happens only when the modifier says the ID
                        // needs it; each granted ID is also passed to CheatRemove.
                        if (RMModifier.NeedApplyUnit(ID_Reseach))
                        {
                            asSoldier.ApplyReasearch(ID_Reseach);
                        }

                        RMModifier.CheatRemove(ID_Reseach);
                    }
                }
            }
            else
            {
                // Non-weapon research reaches the soldier only when the modifier requires it and a
                // weapon is equipped.
                if (RMModifier.NeedApplyUnit(ID) && null != asSoldier.CurrWeapon)
                {
                    asSoldier.ApplyReasearch(ID);
                }
            }
        }

        // Passing hasNR false, as DOCheatResearch does, suppresses the info text; non-local
        // players never show it.
        if (hasNR && IsLocalControll)
        {
            string txt = eRU.ToString();
            Messenger<string, bool>.Broadcast(MessageTypes.InfoText, txt, true);
        }
        
        if (null != OnNotify_DoReasearch)
        {
            OnNotify_DoReasearch(this, eRU);
        }
    }

    //---------------------------------------------------------------
    virtual protected void NotifyUpgradeLevel(AController aCtl, int oldValue, int newValue)
    {
        // Guards the level-up handler until respawnComponents has built RMModifier.
        if (null == RMModifier)
        {
            return;
        }

        // Unlocks research for the new level, and reshuffles the choices only while the pawn holds
        // a weapon.
        RMModifier.UnlockUseLevel(newValue);
        if (null != Pawn.CurrWeapon)
        {
            RMModifier.ApplyShuffle();
        }
    }
    //---------------------------------------------------------------
}
