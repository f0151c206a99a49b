/*
 * Drives a soldier agent that is built on AAgent across its respawn, AI tick, possession, damage
 * and death. On respawn it reads its base stats from the hero table, sets up the inventory and
 * weapons, and binds the HUD widgets. While alive it updates a list of companion twins each tick.
 * Damage taken is reduced in a fixed order: base rules, the optional hook, armor, then research
 * reductions. Research upgrades, read from the controller's research component, change the current
 * weapon's modifier component and the twins. Bullet and specialization picks can only be held one
 * at a time, so the old pick is reverted before the new one is applied.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public class ASoldier : AAgent
{
    /// <summary>
    /// Found among the child objects in Awake. Respawn and doDying use it to set up and tear down
    /// weapons, and weapon-change events come from it.
    /// </summary>
    public InventorysComponent InventorysComp { get; protected set; }
    /// <summary>
    /// Borrowed from the possessing AIPlayer in PossessedBy and set to null in UnPossessed. Several
    /// methods read it without a null check, so they expect the soldier to be possessed.
    /// </summary>
    public ReasearchComponent ReasearchComp { get; protected set; }

    [SerializeField]
    protected GameObject InfoCanvas;
    [SerializeField]
    protected HUDHealthBar healthBar;

    /// <summary>
    /// The base* fields hold the raw hero-table values from LoadFromTable. Armor, health and speed
    /// upgrades are always recomputed from these, so repeated upgrades do not compound on
    /// already-modified values.
    /// </summary>
    protected int baseArmorMastery = 0;
    protected int baseArmor = 0;
    protected int baseMaxHealth = 0;
    protected float baseMaxMoveSpeed = 0.0f;
    [SerializeField]
    protected HUDMagAmmo magAmmo;

    /// <summary>
    /// Companion twins owned by this soldier, oldest first. Respawn creates the list, TickAI
    /// updates each twin, and doDying destroys and clears them all, so Respawn must run before any
    /// of those.
    /// </summary>
    protected List<ATwining> AllTwins;

    /// <summary>
    /// Snapshot of BaseInfo taken after the table values are loaded. The sniper and long-range
    /// specializations rewrite BaseInfo and restore it from this snapshot when they are reverted.
    /// </summary>
    protected AAgent.TBaseInfo BKBaseInfo = new AAgent.TBaseInfo();

    [SerializeField]
    protected GameObject LandedPoint;
    /// <summary>
    /// WeaponID of the hero's weapon mastery. The default -1 never matches a weapon ID, so
    /// CalcAdditionalDamage gives no mastery bonus until the table sets a value of 0 or more.
    /// </summary>
    protected int baseWeapMastery = -1;

    /// <summary>
    /// Hook run by CalcReductionDamage after the base reduction, which can replace the damage
    /// amount. With several subscribers, C# multicast semantics keep only the last one's return
    /// value.
    /// </summary>
    public delegate float ENotify_CalcTakeDamage(AActor thisTarget, AActor dmgCauser, float dmgAmount, Vector3 hitLoc);
    public ENotify_CalcTakeDamage OnNotify_CalcTakeDamage;

    public override void Awake()
    {
        base.Awake();

        InventorysComp = GetComponentInChildren<InventorysComponent>();
    }

    public override void Respawn()
    {
        // BaseInfo is snapshotted here and again inside LoadFromTable. If the table has no row for
        // this hero, the snapshot still holds the values the base Respawn left.
        base.Respawn();

        BKBaseInfo.Clone(BaseInfo);

        if (null != InventorysComp)
        {
            InventorysComp.Initialize();
            InventorysComp.AttachTo(this);
        }

        // Weapons are given before LoadFromTable, so health and speed from the table are set after
        // the inventory is ready.
        initAllWeapons();
        LoadFromTable();

        // A new list is made on each respawn, which drops references to any twins that doDying did
        // not already clear.
        AllTwins = new List<ATwining>();

        if (null != healthBar)
        {
            healthBar.BindTarget(this);
            healthBar.SetHealth(Health);
        }

        // doDying removes this handler, which pairs each respawn with one subscription and keeps
        // weapon changes from calling into a dead soldier.
        InventorysComp.OnNotify_ChangedWeapon += OnNotify_ChangedWeapon;

        if (null != magAmmo)
        {
            magAmmo.BindTarget(this);
        }
    }

    public override void TickAI(float deltaTime)
    {
        base.TickAI(deltaTime);

        // Twins are updated only while the soldier is alive. After death doDying has already
        // destroyed them.
        if (IsAlive)
        {
            int nCounts = AllTwins.Count;
            for (int nInd = 0; nInd < nCounts; ++nInd)
            {
                AllTwins[nInd].UpdateComponent(deltaTime);
            }
        }
    }

    /// <summary>
    /// Copies the hero-table row for PawnID into BaseInfo and the base* fields, then sets max
    /// health, current health and move speed from them. If there is no row, nothing changes.
    /// </summary>
    public virtual void LoadFromTable()
    {
        int hero_id = PawnID;

        var data = Singleton<TDataTable_Heros>.Instance.GetDB(hero_id);
        if (null != data)
        {
            // The table's FOV is halved, so a table value of 90 becomes 45 in BaseInfo.
            BaseInfo.FOV = data.FOV / 2;
            BaseInfo.Vision = data.Vision;
            BaseInfo.GiveExpers = data.GiveExpers;

            // The snapshot is taken after FOV, Vision and GiveExpers are set but before any
            // specialization changes them, so a revert returns to the table values.
            BKBaseInfo.Clone(BaseInfo);

            baseArmor = data.Armor;

            baseMaxHealth = data.Health;
            MaxHealth = baseMaxHealth;
            ChangeHealth(MaxHealth);

            baseMaxMoveSpeed = data.MoveSpeed;
            MoveComp.MaxMoveSpeed = baseMaxMoveSpeed;

            baseWeapMastery = data.WeaponMastery;
            baseArmorMastery = data.ArmorMastery;

            // A FacadeID of 0 or less means no facade is loaded.
            if (0 < data.FacadeID)
            {
                LoadFacade(data.FacadeID);
            }
        }
    }

    /// <summary>
    /// When the controller is an AIPlayer, takes its research component. It shows the indicator
    /// only for a locally controlled player and names the health bar, green for team 0 and red for
    /// every other team.
    /// </summary>
    public override void PossessedBy(AIController Control)
    {
        base.PossessedBy(Control);

        AIPlayer instigator = Control as AIPlayer;
        if (null != instigator)
        {
            ReasearchComp = instigator.ReasearchComp;
            if (instigator.IsLocalControll && (null != SkinInfos.Indicator))
            {
                SkinInfos.Indicator.SetActive(true);
            }

            if (null != healthBar)
            {
                Color PlayerNameColor = instigator.TeamID == 0 ? Color.green : Color.red;
                healthBar.SetName(instigator.PlayerName, PlayerNameColor);
            }
        }
    }

    public override void UnPossessed()
    {
        // The research component is dropped before the base unpossess runs, so no research bonus
        // applies once the controller is gone.
        ReasearchComp = null;

        base.UnPossessed();
    }

    /// <summary>
    /// The skin socket is always toggled. The info canvas, buffs, twins and team info are toggled
    /// only when a controller is present. Team info is hidden only for soldiers that are not
    /// controlled locally, so a local player still sees their own.
    /// </summary>
    public void SetInvisible(bool bHide)
    {
        bool bSelfVisible = (false == bHide);

        IsInvisible = bHide;
        if (null != SkinInfos.Socket) SkinInfos.Socket.SetActive(bSelfVisible);

        if (null != Controller)
        {
            if (null != InfoCanvas)
            {
                InfoCanvas.SetActive(bSelfVisible);
            }
            BuffsComp.ShowBuffs(bSelfVisible);

            int nCounts = AllTwins.Count;
            for (int nInd = 0; nInd < nCounts; ++nInd)
            {
                AllTwins[nInd].gameObject.SetActive(bSelfVisible);
            }

            TeamInfoComponent teamInfo = Controller.GetComponentInChildren<TeamInfoComponent>(true);
            if (null != teamInfo && (false == Controller.IsLocalControll))
            {
                teamInfo.SetEnable(bSelfVisible);
            }
        }
    }

    /// <summary>
    /// nCounts works out to 56 - 50 - 1 = 5, so weapon slots 0 to 4 are given or spawned on the
    /// weapon socket. The active weapon is then thrown.
    /// </summary>
    protected void initAllWeapons()
    {
        int nFirst = 50;
        int nLast = 56;
        int nCounts = nLast - nFirst - 1;

        for (int i = 0; i < nCounts; ++i)
        {
            InventorysComp.GiveOrSpawnWeapon(i, WeaponInfo.Socket);
        }

        InventorysComp.ThrowActiveWeapon();
    }

    /// <summary>
    /// CurrWeapon is read back from the inventory rather than from newWeapon. The aiming mode,
    /// however, follows newWeapon: FOV_LOCKED for joystick weapons and VISION for the rest.
    /// </summary>
    protected void OnNotify_ChangedWeapon(AActor aActor, Weapon oldWeapon, Weapon newWeapon)
    {
        CurrWeapon = InventorysComp.CurrWeapon;
        if (null != CurrWeapon)
        {
            if (WeaponHelper.IsJoystickWeapon(newWeapon))
            {
                SetAimingMode(EAIM_MODE.FOV_LOCKED);
            }
            else
            {
                SetAimingMode(EAIM_MODE.VISION);
            }

            magAmmo.ChangeWeapon(oldWeapon, newWeapon);

            WeaponModifierComponent WMC = CurrWeapon.ModifierComp;
            // Reads ReasearchComp without a null check, so a weapon change is expected only while
            // the soldier is possessed.
            if (0 < ReasearchComp.Genius_Affluent)
            {
                WMC.Modify_Genius((int)EREASEARCH_UPGRADE.GENIUS_AFFLUENT);
            }
        }
    }

    /// <summary>
    /// The marker's local position is reset to zero and its uniform scale is set to the radius, so
    /// a radius of 2 gives a scale of (2, 2, 2).
    /// </summary>
    public void ShowProjectileLandedPoint(bool hasShow, float fRadius)
    {
        if (null != LandedPoint)
        {
            LandedPoint.SetActive(hasShow);
            if (hasShow)
            {
                LandedPoint.transform.localPosition = Vector3.zero;
                LandedPoint.transform.localScale = Vector3.one * fRadius;
            }
        }
    }

    /// <summary>
    /// A landed point is needed when the weapon's projectile is a trace missile or when the
    /// research component reports HasLongRange.
    /// </summary>
    protected bool IsWeapon_NeedLandedPoint()
    {
        if (null != CurrWeapon)
        {
            return CurrWeapon.ProjectileComp.IsUse_TraceMissile || ReasearchComp.HasLongRange;
        }

        return false;
    }

    /// <summary>
    /// The target height is set to 5 before the floor query with a distance of 10, so the query
    /// starts above the ground. The result is written back into landedPoint and raised by 0.1 so
    /// the marker sits just above the floor.
    /// </summary>
    public void SetProjectileLandedPoint(Vector3 landedPoint)
    {
        if (IsWeapon_NeedLandedPoint())
        {
            landedPoint.y = 5.0f;
            CollisionUtility.PointOnFloor_Pos(landedPoint, 10.0f, MonoSingleton<FactoryProjectiles>.Instance.TRACE_BULLET, out landedPoint);
            landedPoint.y += 0.1f;

            if (null != LandedPoint && LandedPoint.activeSelf)
            {
                LandedPoint.transform.position = landedPoint;
            }

            // Only one fire component receives the point: a thrower is checked first, then a bow.
            // Any other fire type gets nothing.
            var fThrower = CurrWeapon.FireComp as WeaponFire_Thrower;
            var fBows = CurrWeapon.FireComp as WeaponFire_Bows;
            if (null != fThrower)
            {
                fThrower.SetLandedPoint(landedPoint);
            }
            else if (null != fBows)
            {
                fBows.SetLandedPoint(landedPoint);
            }
        }
    }

    public override void KilledTarget(AActor aActor)
    {
        base.KilledTarget(aActor);

        if (null != ReasearchComp)
        {
            if (0 < ReasearchComp.Genius_KillAddHP)
            {
                // 100% - 400%
                float fCalcRegain = 100.0f + ((1.0f - HealthRate) * 300.0f);
                // The regain grows as health drops. At a HealthRate of 0.25 it is 100 + 0.75 * 300
                // = 325, and at full health it is 100.
                ChangeHealth((int)fCalcRegain);
            }
        }
    }

    /// <summary>
    /// The ammo HUD is unbound before the base dying logic runs. The inventory, twins and health
    /// bar are torn down after it, so the base logic still sees the current weapon and the bound
    /// HUD.
    /// </summary>
    protected override void doDying(AActor dmgCauser, Vector3 hitLoc, Vector3 hitMomentum)
    {
        if (null != magAmmo)
        {
            magAmmo.UnbindWeapon(CurrWeapon);
            magAmmo.UnbindTarget();
        }

        base.doDying(dmgCauser, hitLoc, hitMomentum);

        if (null != InventorysComp)
        {
            InventorysComp.OnNotify_ChangedWeapon -= OnNotify_ChangedWeapon;

            InventorysComp.DestroyAllWeapon();
            InventorysComp.DeattachFrom();
        }

        // Each twin is unpossessed before its object is destroyed through the factory. The list is
        // then cleared so TickAI and SetInvisible find no twins.
        foreach (var aTwin in AllTwins)
        {
            aTwin.UnPossessed();
            MonoSingleton<FactoryObjects>.Instance.DestroyObject(aTwin.gameObject);
        }

        AllTwins.Clear();

        if (null != healthBar)
        {
            healthBar.BindTarget(null);
        }
    }

    /// <summary>
    /// Because the flag is static, every soldier shares it. While any reflection's TakeDamage call
    /// is running, no soldier reflects damage.
    /// </summary>
    protected static bool isReflecting = false;    // a reflected share is not reflected back

    protected override void notifyTakeDamage(AActor dmgCauser, int dmgAmount, int dmgType, Vector3 hitLoc, Vector3 hitMomentum)
    {
        base.notifyTakeDamage(dmgCauser, dmgAmount, dmgType, hitLoc, hitMomentum);

        // Only damage from a valid damage target with a non-negative type can be reflected.
        if (IsDamageTarget(dmgCauser) && (0 <= dmgType) )
        {
            // 反伤 Antiinjury
            if (null != ReasearchComp)
            {
                // Each AntiDamage level reflects 20 percent. At level 2 a 30 point hit sends back
                // ceil(30 * 0.4) = 12. At level 1 a 7 point hit sends back ceil(1.4) = 2.
                float fAntiPercent = ReasearchComp.AntiDamage * 0.2f;
                float fAntiDamage = dmgAmount * fAntiPercent;
                if (0 < fAntiDamage && !isReflecting)
                {
                    Vector3 reflectHit = dmgCauser.Location;
                    dmgCauser.GetHitPoint(ref reflectHit);
                    // The flag is set around the call so that a soldier receiving the reflected
                    // damage does not reflect it back again.
                    isReflecting = true;
                    dmgCauser.TakeDamage(Mathf.CeilToInt(fAntiDamage), this, reflectHit, Vector3.zero);
                    isReflecting = false;
                }
            }
        }

        int nDamageAddit = 0;
        int nWeapType = 0;
        // dmgType is split into a hit type, a weapon type and an add-on code. doGiveHitType runs
        // for every hit and returns early on its own when there is no add-on. The bomb drop and
        // the heal run only for positive damage with a non-negative type.
        int nHitType = WeaponHelper.SplitDamageType(dmgType, ref nWeapType, ref nDamageAddit);

        doGiveHitType(dmgCauser, nHitType, nDamageAddit);
        if ((0 < dmgAmount) && (0 <= dmgType))
        {
            doGiveHitEffect(dmgAmount);
            doGiveHitRevised(dmgAmount, nHitType, nWeapType);
        }
    }

    /// <summary>
    /// Applies or refreshes the status buff picked by the add-on code, but only when the buff
    /// component has a valid instigator.
    /// </summary>
    protected void doGiveHitType(AActor dmgCauser, int hitType, int additType)
    {
        if ((0 >= additType) || (null == BuffsComp.Instigator) || (false == BuffsComp.Instigator.IsValidTarget()))
        {
            return;
        }

        // Add-on codes are 1-based offsets from 200. Code 1 maps to enum value 200, which reverses
        // the eID - 200 + 1 mask that doApplyReasearch stores for the ADDIT upgrades. A code with
        // no matching case, such as a poison code, does nothing here.
        EREASEARCH_UPGRADE eRU = (EREASEARCH_UPGRADE)(additType - 1 + 200);
        // The buff factor is 1, or 2 when HasBSSUp is set.
        float sRU = 1.0f;

        if ((null != ReasearchComp) && ReasearchComp.HasBSSUp)
        {
            sRU += 1.0f;
        }

        switch (eRU)
        {
            case EREASEARCH_UPGRADE.ADDIT_BURN:
            {
                var buffBurn = BuffsComp.GetBuff_BurnFire();
                // A new burn buff records who caused it, using -1 when the causer is not a valid
                // damage target. An existing burn buff only has its factor reset and its duration
                // extended, and its killer is left as it was.
                if (null == buffBurn)
                {
                    buffBurn = BuffsComp.AddBuff_BurnFire();
                        buffBurn.SetFactor(sRU);
                    buffBurn.AttachTo(BuffsComp);
                    if (IsDamageTarget(dmgCauser))
                    {
                        buffBurn.SetKiller(dmgCauser.ActorID);
                    }
                    else
                    {
                        buffBurn.SetKiller(-1);
                    }
                        
                }
                else
                {
                        buffBurn.SetFactor(sRU);
                    buffBurn.AccumulateDuration();
                }
            }
                break;
            case EREASEARCH_UPGRADE.ADDIT_SLOWED:
            {
                // Slow and shock follow the same create-or-extend rule as burn but record no
                // killer.
                var buffSlow = BuffsComp.GetBuff_Slowed();
                if (null == buffSlow)
                {
                    buffSlow = BuffsComp.AddBuff_Slowed();
                    buffSlow.SetFactor(sRU);
                    buffSlow.AttachTo(BuffsComp);
                }
                else
                {
                        buffSlow.SetFactor(sRU);
                    buffSlow.AccumulateDuration();
                }
            }
                break;
            case EREASEARCH_UPGRADE.ADDIT_SHOCKED:
            {
                    var buffShock = BuffsComp.GetBuff_Shock();
                if (null == buffShock)
                {
                        buffShock = BuffsComp.AddBuff_Shock();
                        buffShock.SetFactor(sRU);
                        buffShock.AttachTo(BuffsComp);
                }
                else
                {
                        buffShock.SetFactor(sRU);
                        buffShock.AccumulateDuration();
                }
            }
                break;
        }
    }

    /// <summary>
    /// Builds fixed projectile data for the bombs dropped when hit. It takes the trace layer and
    /// weapon ID from CurrWeapon, so a weapon must be equipped.
    /// </summary>
    protected TProjectileData getGiveBombData()
    {
        TProjectileData retData = new TProjectileData();

        retData.TRACE_BULLET = CurrWeapon.TRACE_BULLET;

        retData.InitialMoveSpeed = 15.0f;
        retData.MaxMoveSpeed = 15.0f;
        retData.MaxLimitDistance = 3.0f;
        retData.HitRadius = 0.0f;

        retData.bShouldHoming = false;

        retData.bShouldExplode = true;
        retData.ExplodeFactor = 1.0f;
        retData.ExplodeRadius = 2.0f;
        retData.ExplodeAddDamage = 50;
        retData.bShouldExplode_NotSelf = true;
        retData.bShouldExplode_NotTeamed = true;

        int nWeapID = CurrWeapon.WeaponID;
        // The hit type is combined from the weapon ID, 1 and 0, using the same packing that
        // SplitDamageType unpacks in notifyTakeDamage.
        retData.HitType = WeaponHelper.CombDamageType(nWeapID, 1, 0);
        retData.HitDamage = 50.0f;
        retData.HitMomentum = 2.0f;

        return retData;
    }

    /// <summary>
    /// With at least one CursesBomb level, each qualifying hit has a one in three chance to drop
    /// that many bombs around the soldier.
    /// </summary>
    protected void doGiveHitEffect(int dmgAmount)
    {
        if (null != ReasearchComp)
        {
            int nGiveBomb = ReasearchComp.CursesBomb;
            // The integer Random.Range excludes its upper bound, so nRandom is 0, 1 or 2 and the
            // drop happens only on 2.
            int nRandom = UnityEngine.Random.Range(0, 3);

            if ((0 < nGiveBomb) && (2 == nRandom))
            {
                TProjectileData sBombData = getGiveBombData();

                int nCounts = nGiveBomb;
                // The spacing scales with the bomb count. With 3 bombs, fPerCent is 120, the first
                // angle falls in [0, 120), and each later bomb adds another random 0 to 120
                // degrees. The bombs therefore fan out, but not at even spacing.
                float fPerCent = 360.0f / nCounts;
                float fBaseAngle = UnityEngine.Random.Range(0.0f, fPerCent);
                for (int nInd = 0; nInd < nCounts; ++nInd)
                {
                    Vector3 dropLocation = Location + Vector3.up;

                    Vector3 dropDirection = MathUtility.RotateRound(Vector3.forward, Vector3.zero, Vector3.up, fBaseAngle);
                    // The integer Random.Range(1, 3) gives a distance of 1 or 2 units from the
                    // soldier.
                    dropDirection = dropDirection.SafeNormal2D() * UnityEngine.Random.Range(1, 3);

                    GameObject objProj = MonoSingleton<FactoryProjectiles>.Instance.Proj_DROP_BOMB;
                    var aProj = Singleton<ProjectileManager>.Instance.Spawn(objProj, dropLocation, Quaternion.identity);
                    ABomb aBomb = aProj as ABomb;
                    if (null != aBomb)
                    {
                        aBomb.InitializeComponent(sBombData);
                        aBomb.OwnerID = this.ActorID;
                        aBomb.TeamID = this.TeamID;
                        aBomb.TeamColor = this.PlayerColor;
                        aBomb.ProcessRun(Vector3.zero);

                        // Each bomb spawns one unit above the soldier and hops to its landing spot
                        // with a jump power of 3, taking one jump over 0.3 seconds.
                        aBomb.transform.DOJump(Location + dropDirection, 3.0f, 1, 0.3f, false);
                    }

                    fBaseAngle += UnityEngine.Random.Range(0.0f, fPerCent);
                }
            }
        }
    }

    protected void doGiveHitRevised(int dmgAmount, int hitType, int weapType)
    {
        if (null == ReasearchComp)
        {
            return;
        }

        // A soldier already at zero health gets no heal.
        if (0 >= Health)
        {
            return;
        }

        if (0.0f < ReasearchComp.Reduction_Arson)
        {
            if (true == ProjectileHelper.IsBomb(hitType))
            {
                // Bomb hits heal 20 percent of max health when Reduction_Arson is active. A 500
                // max health gives 100.
                ChangeHealth((int)(MaxHealth * 0.2f));
            }
        }
    }

    /// <summary>
    /// Shortens the fire interval by FireInterval research, with a minimum of 0.1. It also sets
    /// SpeedFireModifier to the new-to-base ratio, clamped to [0.5, 1]. CurrWeapon is dereferenced
    /// unconditionally, so a weapon must be equipped.
    /// </summary>
    public override float CalcFireInterval(float baseInterval)
    {
        float retValue = baseInterval;

        if (null != ReasearchComp)
        {
            if (CurrWeapon.IsMeleeWepaon)
            {
                // A melee weapon gains a quarter of the ranged reduction per point. With a base of
                // 0.5 and FireInterval 40, melee gives 0.45 and ranged gives 0.3.
                retValue -= ReasearchComp.FireInterval * 0.00125f;
            }
            else
            {
                retValue -= ReasearchComp.FireInterval * 0.005f;
            }

            retValue = Mathf.Max(0.1f, retValue);
        }

        float flApplyAdd = retValue / baseInterval;
        if (CurrWeapon.IsMeleeWepaon)
        {
            // Melee adds 0.5 before clamping. In the example above, melee gives 0.9 + 0.5, which
            // clamps to 1.0. Ranged gives 0.3 / 0.5 = 0.6, which lies inside the range and stays
            // 0.6.
            flApplyAdd += 0.5f;
        }

        SpeedFireModifier = Mathf.Min(1.0f, flApplyAdd);
        SpeedFireModifier = Mathf.Max(0.5f, SpeedFireModifier);

        return retValue;
    }

    /// <summary>
    /// Adds research bonuses to the base extra damage and decides the crit. hasCrit from the base
    /// call is overwritten whenever baseDamage is positive and research is present.
    /// </summary>
    public override float CalcAdditionalDamage(float baseDamage, int dmgType, ref bool hasCrit)
    {
        float retDamage = base.CalcAdditionalDamage(baseDamage, dmgType, ref hasCrit);

        if ((0.0f < baseDamage) && (null != ReasearchComp))
        {
            int nCritCount = ReasearchComp.CritCount;
            // The crit stack only counts while Genius_FrenzyCrit is active. Otherwise it is
            // treated as zero for this hit.
            if (0 >= ReasearchComp.Genius_FrenzyCrit)
            {
                nCritCount = 0;
            }


            // 武器专精计算
            int nMasteryID = this.baseWeapMastery;
            if ((0 <= nMasteryID) && (CurrWeapon.WeaponID == nMasteryID))
            {
                // Matching the mastery weapon adds 35 percent of base damage, so 100 base damage
                // gives 35.
                retDamage += baseDamage * 0.35f;
            }

            // 爆头计算(一次计算)
            float fCritPercent = ReasearchComp.HeadShot * 30.0f;

            hasCrit = false;
            if (0 < fCritPercent)
            {
                // Random.Range(0, 100) with integer bounds gives 0 to 99, so HeadShot level 1 (30)
                // succeeds on 31 of 100 rolls.
                float fRandom = UnityEngine.Random.Range(0, 100);
                if (fRandom <= fCritPercent)
                {
                    var fCritAddition = retDamage + baseDamage;
                    // A crit scales base plus the accumulated extra damage. If the base call
                    // returned 0, base damage is 100 with no mastery, and the stack is 2, this
                    // adds 100 * 0.9 = 90.
                    retDamage += fCritAddition * (0.7f + (nCritCount * 0.1f));

                    hasCrit = true;
                    nCritCount += 1;
                }
            }
            else if (0 < nCritCount) // 无需真正爆头则直接叠加伤害
            {
                // When there is no headshot chance, the stack still adds 10 percent of base damage
                // per level. It is then reset below because no crit happened.
                retDamage += baseDamage * (nCritCount * 0.1f);
            }

            if (0 < ReasearchComp.Genius_RedBlood_AddDamage)
            {
                // At or below half health, damage gains base damage times the missing fraction. At
                // a HealthRate of 0.3 that is 70 percent more.
                if (0.5f >= HealthRate)
                {
                    var flComplement = 1.0f - HealthRate;

                    retDamage += baseDamage * flComplement;
                }
            }

            // Any hit that is not a crit resets the stored stack, including a failed headshot
            // roll. A crit stores the raised stack, capped at 10, only while FrenzyCrit is active.
            if (false == hasCrit)
            {
                ReasearchComp.CritCount = 0;
            }
            else if (0 < ReasearchComp.Genius_FrenzyCrit)
            {
                ReasearchComp.CritCount = Mathf.Min(10, nCritCount);
            }
        }

        return retDamage;
    }

    /// <summary>
    /// Applies at most one 35 percent reduction. Melee weapon type 0 uses Reduction_Melees, and
    /// weapon types 2 and 3 use Reduction_Projectile. The two never stack, so 100 becomes 65.
    /// </summary>
    protected float calcReasearchReduction(float amount, int dmgType)
    {
        // 主动技能减伤计算
        float fReductionPercent = 0.0f;
        if (null != ReasearchComp)
        {
            int nDamageAddit = 0;
            int nWeapType = 0;
            int nHitType = WeaponHelper.SplitDamageType(dmgType, ref nWeapType, ref nDamageAddit);

            // When Reduction_Melees is set but the weapon type is not 0, the check falls through
            // to the projectile rule.
            if ((0.0f < ReasearchComp.Reduction_Melees) && (0 == nWeapType))
            {
                fReductionPercent = 0.35f;
            }
            else if (0.0f < ReasearchComp.Reduction_Projectile)
            {
                if (2 == nWeapType || 3 == nWeapType)
                {
                    fReductionPercent = 0.35f;
                }
            }
        }

        return amount * (1.0f - fReductionPercent);
    }

    /// <summary>
    /// Negative damage is clamped to 0. With positive armor, the reduction is 0.06a / (1 + 0.06a).
    /// Armor 10 gives 0.6 / 1.6 = 37.5 percent, so 100 damage becomes 62.5 and is floored to 62.
    /// </summary>
    protected float calcArmorDamage(float amount, int armor, int dmgType)
    {
        amount = Mathf.Max(amount, 0.0f);

        if ((0.0f < amount) && (0 < armor))
        {
            float fArmorCalc = 0.06f;

            float flArmor = armor;
            float flArmorCoeff = flArmor * fArmorCalc;

            float flReduction = flArmorCoeff / (1.0f + flArmorCoeff);
            float flRemaining = amount * (1.0f - flReduction);

            amount = Mathf.FloorToInt(flRemaining);
            amount = Mathf.Max(0.0f, amount);
        }

        return amount;
    }

    /// <summary>
    /// The order is base reduction, then the hook, then armor, then research. Each step after the
    /// base works on the previous step's result. The armor step floors the value, while the
    /// research step can leave a fraction.
    /// </summary>
    public override float CalcReductionDamage(AActor dmgCauser, float dmgAmount, int dmgType, Vector3 hitLoc)
    {
        dmgAmount = base.CalcReductionDamage(dmgCauser, dmgAmount, dmgType, hitLoc);

        if (0.0f < dmgAmount)
        {
            if (OnNotify_CalcTakeDamage != null)
            {
                dmgAmount = OnNotify_CalcTakeDamage(this, dmgCauser, dmgAmount, hitLoc);
            }

            int nValueArmor = getUnitArmor();
            if ((0.0f < dmgAmount) && (0 < nValueArmor))
            {
                dmgAmount = calcArmorDamage(dmgAmount, nValueArmor, dmgType);
            }

            dmgAmount = calcReasearchReduction(dmgAmount, dmgType);
        }

        return dmgAmount;
    }

    /// <summary>
    /// Armor is the table value plus (5 + armor mastery) per ArmorUP level. With base 4, mastery 1
    /// and ArmorUP 2, that is 4 + 12 = 16. Any fraction is truncated.
    /// </summary>
    protected int getUnitArmor()
    {
        float fValueArmor = baseArmor;

        if (null != ReasearchComp)
        {
            fValueArmor += (5 + baseArmorMastery) * ReasearchComp.ArmorUP;
        }

        return (int)fValueArmor;
    }

    /// <summary>
    /// Max health is the table value plus 100 per HPUP level, so 300 with HPUP 2 gives 500.
    /// </summary>
    protected int getUnitHealth()
    {
        float fValueHealth = baseMaxHealth;
        
        if (null != ReasearchComp)
        {
            fValueHealth += 100.0f * ReasearchComp.HPUP;
        }

        return (int)fValueHealth;
    }

    /// <summary>
    /// Values of 0 or less are ignored. The health bar is bound to this soldier again after the max
    /// changes.
    /// </summary>
    protected void setUnitMaxHealth(int val, bool hasFill = true)
    {
        if (0 < val)
        {
            MaxHealth = val;
            if (hasFill)
            {
                ChangeHealth(MaxHealth);
            }

            if (null != healthBar)
            {
                healthBar.BindTarget(this);
            }
        }
    }

    /// <summary>
    /// Routes a research ID to its handler. HP_UP, ANTI_DAMAGE and ADD_MOVESPEED have their own
    /// paths. IDs 90 to 98 spawn twins, and every other ID goes to the weapon-modifier switch.
    /// </summary>
    public virtual void ApplyReasearch(int eID)
    {
        EREASEARCH_UPGRADE eRU = (EREASEARCH_UPGRADE)eID;
        if (EREASEARCH_UPGRADE.HP_UP == eRU)
        {
            int nCalcHealth = getUnitHealth();
            // The new max is set without refilling, so current health is not topped up by the
            // upgrade.
            setUnitMaxHealth(nCalcHealth, false);
        }
        else if (EREASEARCH_UPGRADE.ANTI_DAMAGE == eRU)
        {
            ApplyAntiDamage();
        }
        else if (EREASEARCH_UPGRADE.ADD_MOVESPEED == eRU)
        {
            ApplyMoveSpeed();
        }
        else if (90 <= (int)eRU && (int)eRU < 99)
        {
            doApplyGetBody(eRU, eID);
        }
        else
        {
            doApplyReasearch(eRU, eID);
        }
    }

    /// <summary>
    /// Recomputed from the table speed each time, so repeated calls do not compound. A base of 5
    /// with MaxMoveSpeed research 2 gives 6.
    /// </summary>
    public void ApplyMoveSpeed()
    {
        float baseMoveSpeedAddition = ReasearchComp.MaxMoveSpeed * 0.5f; // 50%
        MoveComp.MaxMoveSpeed = baseMaxMoveSpeed + baseMoveSpeedAddition;
    }

    /// <summary>
    /// Adds the anti-damage buff once, only when the buff component has a valid instigator. Later
    /// calls find the existing buff and do nothing.
    /// </summary>
    public void ApplyAntiDamage()
    {
        if ((null == BuffsComp.Instigator) || (false == BuffsComp.Instigator.IsValidTarget()))
        {
            return;
        }

        var buffAntiDmg = BuffsComp.GetBuff_AntiDamage();
        if (null == buffAntiDmg)
        {
            buffAntiDmg = BuffsComp.AddBuff_AntiDamage();
            buffAntiDmg.AttachTo(BuffsComp);
        }
    }

    /// <summary>
    /// Keeps the twin count within MaxTwinCounts plus ATwining.MAX_TWINING by destroying the oldest
    /// twins first. With a cap of 6, 5 twins and 3 new ones, the first 2 are removed.
    /// </summary>
    protected void doApplyGetTwining(int eID, int nNums)
    {
        int nEnumMax = ReasearchComp.MaxTwinCounts + ATwining.MAX_TWINING;
        int nNowTwins = AllTwins.Count;
        if ((nNowTwins + nNums) > nEnumMax)
        {
            int nRemove = (nNowTwins + nNums) - nEnumMax;
            for (int nInd = 0; nInd < nRemove; ++nInd)
            {
                var peddingRemove = AllTwins[0];
                peddingRemove.UnPossessed();
                MonoSingleton<FactoryObjects>.Instance.DestroyObject(peddingRemove.gameObject);
                AllTwins.RemoveAt(0);
            }
        }

        for (int nInd = 0; nInd < nNums; ++nInd)
        {
            // Each new twin takes the slot given by the current count and the cap. The local
            // offset is converted to world space through RootComp, and the twin is possessed with
            // that local offset.
            var localPosition = ATwining.GetTwinPos(AllTwins.Count, nEnumMax);
            var twinPosition = RootComp.TransformPoint(localPosition);

            var objTwin = MonoSingleton<FactoryObjects>.Instance.CreateObjectByID(eID, twinPosition, Quaternion.identity);
            if (null != objTwin)
            {
                var comTwin = objTwin.GetComponent<ATwining>();
                if (null != comTwin)
                {
                    comTwin.ObjectID = eID;
                    comTwin.PossessedBy(localPosition, this);
                    comTwin.ModifyScale(1.0f + ReasearchComp.TwinScale);
                    // New twins get the current TwinScale: a scale of 1 + TwinScale and a damage
                    // modifier of twice TwinScale.
                    comTwin.ModifyDamage(ReasearchComp.TwinScale * 2.0f);

                    AllTwins.Add(comTwin);
                }
            }
        }

        // Every twin, old and new, is given a fresh path index out of the new total so they spread
        // out evenly again.
        int nCounts = AllTwins.Count;
        for (int nInd = 0; nInd < nCounts; ++nInd)
        {
            AllTwins[nInd].SetInitialPath(nInd, nCounts);
        }
    }

    protected void doApplyGetBody(EREASEARCH_UPGRADE eRU, int eID)
    {
        int nAmount = 1;

        // Shield and shuriken give three twins. Every other body upgrade gives one.
        if ((eRU == EREASEARCH_UPGRADE.GET_SHIELD) || (eRU == EREASEARCH_UPGRADE.GET_SHURIKEN))
        {
            nAmount = 3;
        }

        doApplyGetTwining(eID, nAmount);
    }

    /// <summary>
    /// Applies a weapon or twin research upgrade to the current weapon's modifier component.
    /// Nothing is applied if that component is missing.
    /// </summary>
    protected void doApplyReasearch(EREASEARCH_UPGRADE eRU, int eID)
    {
        WeaponModifierComponent WMC = CurrWeapon.ModifierComp;
        if (null == WMC)
        {
            return;
        }

        switch (eRU)
        {
            // 生存技能
            case EREASEARCH_UPGRADE.TWINING_ZOOMS:
                {
                    // Adds 0.2 to the twin scale and rescales every twin. At a TwinScale of 0.4,
                    // twins get a scale of 1.4 and a damage modifier of 0.8, then their paths are
                    // reset.
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.TWINING_ZOOMSCALE, 0.2f);

                    float flScale = 1.0f + ReasearchComp.TwinScale;
                    float flDamge = ReasearchComp.TwinScale * 2.0f;
                    int nCounts = AllTwins.Count;
                    for (int nIndex = 0; nIndex < nCounts; ++nIndex)
                    {
                        AllTwins[nIndex].ModifyScale(flScale);
                        AllTwins[nIndex].ModifyDamage(flDamge);
                    }

                    for (int nIndex = 0; nIndex < nCounts; ++nIndex)
                    {
                        AllTwins[nIndex].SetInitialPath(nIndex, nCounts);
                    }
                }
                break;
            case EREASEARCH_UPGRADE.TWINING_ANGELS:
                {
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.TWINING_SPEED, 0.6f);
                    int nCounts = AllTwins.Count;
                    for (int nIndex = 0; nIndex < nCounts; ++nIndex)
                    {
                        AllTwins[nIndex].SetInitialPath(nIndex, nCounts);
                    }
                }
                break;
            case EREASEARCH_UPGRADE.TWINING_COPYIED:
                {
                    // The cap is raised by 2 before copying, so the two copies of the newest
                    // twin's object ID fit without removing an older twin.
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.TWINING_MAXS, 2.0f);
                    if (0 < AllTwins.Count)
                    {
                        int nCounts = AllTwins.Count;
                        var aTwin = AllTwins[nCounts - 1];
                        if (null != aTwin)
                        {
                            doApplyGetTwining(aTwin.ObjectID, 2);
                        }
                    }
                }
                break;
            case EREASEARCH_UPGRADE.B_TRACK:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.B_TRACK, 1.0f);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_DAMAGE, -0.15f);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.PROJECTILE_SPEED, -5.0f);
                }
                break;
            case EREASEARCH_UPGRADE.B_BOUNCE:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.B_BOUNCE, 1.0f);
                }
                break;
            case EREASEARCH_UPGRADE.B_RANGES:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.FIRE_RANGE, 1.0f);
                }
                break;
            case EREASEARCH_UPGRADE.B_AMMOCLIP:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.AMMO_SPARE, 15.0f);
                }
                break;
            case EREASEARCH_UPGRADE.B_COFFEE:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_DAMAGE, -0.4f);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.ZOOM_SCALE, -0.2f);
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.B_INTERVAL, 100.0f);
                }
                break;
            case EREASEARCH_UPGRADE.B_ANALEPTIC:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.FIRE_SPREED, 0.15f);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.FIRE_RANGE, 1.5f);
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.ADD_MOVESPEED, 2.0f);
                    ApplyMoveSpeed();
                }
                break;
            case EREASEARCH_UPGRADE.B_TOOTHPICKS:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.PROJECTILE_SPEED, 10.0f);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.ZOOM_SCALE, -0.3f);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.B_THROUGH, 99.0f);
                }
                break;
            case EREASEARCH_UPGRADE.B_S2L:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.ZOOM_TOSCALE, 1.0f);
                }
                break;
            case EREASEARCH_UPGRADE.B_TINY:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.ZOOM_SCALE, -0.3f);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_MOMENTUM, 2.0f);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.PROJECTILE_SPEED, 6.0f);
                }
                break;
            case EREASEARCH_UPGRADE.B_LARGE:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.ZOOM_SCALE, 0.5f);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_MOMENTUM, 2.0f);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.PROJECTILE_SPEED, -6.0f);
                }
                break;
            case EREASEARCH_UPGRADE.B_STRONGER:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_DAMAGE, 0.5f);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.ZOOM_SCALE, 0.3f);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.PROJECTILE_SPEED, -10.0f);
                }
                break;
            case EREASEARCH_UPGRADE.B_FORWARD:
            case EREASEARCH_UPGRADE.B_SCATTERING:
            case EREASEARCH_UPGRADE.B_CONTINUE:
            case EREASEARCH_UPGRADE.B_BACKWARD:
            case EREASEARCH_UPGRADE.B_LEFT_RIGHT:
            case EREASEARCH_UPGRADE.B_FORWARD_3:
            case EREASEARCH_UPGRADE.B_SIDE_4:
                {
                    // The barrage type is the upgrade ID minus 130, and the count comes from the
                    // research component's current value for that upgrade.
                    int nBarrType = eID - 130;
                    int nBarrNums = (int)ReasearchComp.Value(eRU);
                    WMC.Modify_Barrage(nBarrType, nBarrNums);

                    if ((EREASEARCH_UPGRADE.B_FORWARD == eRU) || (EREASEARCH_UPGRADE.B_FORWARD_3 == eRU) || (EREASEARCH_UPGRADE.B_SCATTERING == eRU))
                    {
                        // Forward shrinks the projectile zoom by 0.025, while forward-3 and
                        // scattering shrink it by 0.05.
                        int nModifyScale = EREASEARCH_UPGRADE.B_FORWARD == eRU ? 1 : 2;
                        WMC.Modify_Weapons(EWEAPON_ATTRIB.ZOOM_SCALE, -0.025f * nModifyScale);
                    }
                }
                break;
            case EREASEARCH_UPGRADE.C_KNIFE:
            case EREASEARCH_UPGRADE.C_RUBBER:
            case EREASEARCH_UPGRADE.C_GLODENS:
            case EREASEARCH_UPGRADE.C_FIREBALL:
            case EREASEARCH_UPGRADE.C_LASERBEAM:
            case EREASEARCH_UPGRADE.C_LIGHTSABER:
            case EREASEARCH_UPGRADE.C_GASBOMB:
            case EREASEARCH_UPGRADE.C_DYNAMITE:
            case EREASEARCH_UPGRADE.C_SUPERSBOMB:
            case EREASEARCH_UPGRADE.C_TRACEMISSILE:
                {
                    // Only one bullet type is held at a time. A non-negative PrevBullets is
                    // reverted with aOpp -1 before the new one is applied, and then the new ID is
                    // recorded.
                    int nPrevBullets = ReasearchComp.PrevBullets;
                    if (0 <= nPrevBullets)
                    {
                        doReasearch_ModifyBullet(-1, (EREASEARCH_UPGRADE)nPrevBullets, WMC);
                    }

                    doReasearch_ModifyBullet(1, eRU, WMC);
                    ReasearchComp.PrevBullets = eID;
                }
                break;
            // 子弹类型 eID - 150 = eT
            case EREASEARCH_UPGRADE.T_LINEAR:
            case EREASEARCH_UPGRADE.T_AROUND:
            case EREASEARCH_UPGRADE.T_K_ZONG:
            case EREASEARCH_UPGRADE.T_CURVE:
            case EREASEARCH_UPGRADE.T_BOOMERANG:
            case EREASEARCH_UPGRADE.T_POLYLINE:
                {
                    // The trajectory method is the upgrade ID minus 150.
                    int eT = eID - 150;
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.TRAJECTORY_METHOD, eT);
                }
                break;
            case EREASEARCH_UPGRADE.T_ANTI_GRAVITY:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.TRAJECTORY_ANTIGRAVITY, 1.0f);
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.B_INTERVAL, 15);
                }
                break;
            case EREASEARCH_UPGRADE.ADDIT_BURN:
            case EREASEARCH_UPGRADE.ADDIT_SLOWED:
            case EREASEARCH_UPGRADE.ADDIT_SHOCKED:
            case EREASEARCH_UPGRADE.ADDIT_POISONED:
                {
                    // The add-on mask is the upgrade ID minus 200 plus 1, the 1-based code that
                    // doGiveHitType turns back into the ADDIT upgrade.
                    int nDamageMask = eID - 200 + 1;
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_ADDIT, nDamageMask);
                }
                break;
            // 武器强化 专精
            case EREASEARCH_UPGRADE.SPEC_SNIPER:
            case EREASEARCH_UPGRADE.SPEC_LONGRANGE:
            case EREASEARCH_UPGRADE.SPEC_GATLIN:
            case EREASEARCH_UPGRADE.SPEC_SHOTGUN:
            case EREASEARCH_UPGRADE.SPEC_FLAMEBURN:
                {
                    // Specializations are exclusive in the same way as bullets, tracked through
                    // PrevSpecify.
                    int nPrevSpecify = ReasearchComp.PrevSpecify;
                    if (0 <= nPrevSpecify)
                    {
                        doReasearch_ModifySpec(-1, (EREASEARCH_UPGRADE)nPrevSpecify, WMC);
                    }

                    doReasearch_ModifySpec(1, eRU, WMC);
                    ReasearchComp.PrevSpecify = eID;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// aOpp is 1 to apply and -1 to revert. It is passed to every weapon and research change, so a
    /// revert reverses the same amounts. Move speed is recomputed after its research value changes.
    /// </summary>
    protected void doReasearch_ModifyRate(int aOpp, EREASEARCH_UPGRADE eRU, WeaponModifierComponent WMC)
    {
        switch (eRU)
        {
            case EREASEARCH_UPGRADE.B_COFFEE:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_DAMAGE, -0.4f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.ZOOM_SCALE, -0.2f, aOpp);
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.B_INTERVAL, 120 * aOpp);
                }
                break;
            case EREASEARCH_UPGRADE.B_ANALEPTIC:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.FIRE_SPREED, 0.15f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.FIRE_RANGE, 1.5f, aOpp);
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.ADD_MOVESPEED, 2 * aOpp);
                    ApplyMoveSpeed();
                }
                break;
        }
    }

    protected void doReasearch_ModifyBullet(int aOpp, EREASEARCH_UPGRADE eRU, WeaponModifierComponent WMC)
    {
        // The bullet index is the upgrade ID minus 170. The bullet and hit type are set only when
        // applying, and a revert undoes only the stat changes in the switch below.
        int exceptIndex = (int)eRU - 170;

        if (0 < aOpp)
        {
            WMC.Modify_Bullet(exceptIndex);
            WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_TYPE, exceptIndex, aOpp);
        }

        switch (eRU)
        {
            case EREASEARCH_UPGRADE.C_KNIFE:
                {
                    // 刀 - 穿透 - 增幅
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_MOMENTUM, 1.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.B_THROUGH, 99.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_DAMAGE, 0.4f, aOpp);
                }
                break;
            case EREASEARCH_UPGRADE.C_RUBBER:
                {
                    // 橡皮筋 - 弹射
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.B_BOUNCE, 2.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.PROJECTILE_SPEED, -5.0f, aOpp);
                }
                break;
            case EREASEARCH_UPGRADE.C_FIREBALL: // 火焰弹
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.B_EXPLOSIVE, 0.5f, aOpp);
                }
                break;
            case EREASEARCH_UPGRADE.C_LASERBEAM: // 激光束
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.B_THROUGH, 99.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_DAMAGE, -0.7f, aOpp);
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.B_INTERVAL, -20 * aOpp);
                }
                break;
            case EREASEARCH_UPGRADE.C_GLODENS: // 金箍棒
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_MOMENTUM, 1.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.B_THROUGH, 99.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.B_PIERCEDWALL, 1.0f, aOpp); // 是否可以穿过障碍物
                }
                break;
            case EREASEARCH_UPGRADE.C_LIGHTSABER: // 光剑
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_MOMENTUM, 1.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.B_THROUGH, 99.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.B_PIERCEDWALL, 1.0f, aOpp); // 是否可以穿过障碍物
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_DAMAGE, -0.5f, aOpp);
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.ADD_MOVESPEED, -1 * aOpp);
                    ApplyMoveSpeed();
                }
                break;
            case EREASEARCH_UPGRADE.C_DYNAMITE: // 炸药包
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_DAMAGE, -0.35f, aOpp);
                }
                break;
            case EREASEARCH_UPGRADE.C_SUPERSBOMB: // 恐怖原子弹
                {
                    // Applying a super bomb locks aim to targets, and reverting returns aim to
                    // FOV_LOCKED.
                    SetAimingMode(0 < aOpp ? EAIM_MODE.TARGET_LOCKED : EAIM_MODE.FOV_LOCKED);

                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_MOMENTUM, 5.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_DAMAGE, 3.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.ZOOM_SCALE, 1.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.EXPLODE_FACTOR, 3.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.EXPLODE_RADIUS, 2.0f, aOpp);
                }
                break;
            case EREASEARCH_UPGRADE.C_TRACEMISSILE: // 追蹤飛彈
                {
                    // The trace missile uses the same aim switch. It also lowers move speed by one
                    // research level, which ApplyMoveSpeed then picks up.
                    SetAimingMode(0 < aOpp ? EAIM_MODE.TARGET_LOCKED : EAIM_MODE.FOV_LOCKED);

                    WMC.Modify_Weapons(EWEAPON_ATTRIB.EXPLODE_FACTOR, 2.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_MOMENTUM, 5.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.FIRE_RANGE, 2.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.PROJECTILE_SPEED, -5.0f, aOpp);
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.ADD_MOVESPEED, -1 * aOpp);
                    ApplyMoveSpeed();
                }
                break;
            default:
                break;
        }
    }

    protected void doReasearch_ModifySpec(int aOpp, EREASEARCH_UPGRADE eRU, WeaponModifierComponent WMC)
    {
        // The specialization index is the upgrade ID minus 300. Applying sets it on the weapon,
        // while reverting lowers the research level of that upgrade by one.
        int eSpecify = (int)eRU - 300;
        if (0 < aOpp)
        {
            WMC.Modify_Specify(eSpecify);
        }
        else
        {
            ReasearchComp.ModifyReasearch(eRU, aOpp);
        }

        switch (eRU)
        {
            case EREASEARCH_UPGRADE.SPEC_SNIPER:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.FIRE_RANGE, 1.0f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.B_PIERCEDWALL, 1.0f, aOpp); // 是否可以穿过障碍物
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.PROJECTILE_SPEED, 10.0f, aOpp);
                    if (0 < aOpp)
                    {
                        // The sniper narrows FOV to 5 and raises vision to at least the rounded
                        // fire range. A revert restores all of BaseInfo from the snapshot taken in
                        // LoadFromTable.
                        BaseInfo.FOV = 5.0f;
                        BaseInfo.Vision = Mathf.Max(BaseInfo.Vision, Mathf.RoundToInt(FireRange));
                    }
                    else
                    {
                        BaseInfo.Clone(BKBaseInfo);
                    }
                }
                break;
            case EREASEARCH_UPGRADE.SPEC_LONGRANGE:
                {
                    SetAimingMode(0 < aOpp ? EAIM_MODE.TARGET_LOCKED : EAIM_MODE.FOV_LOCKED);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.SHOULD_APPLY_GRAVITY, 1.0f, aOpp);
                    // The speed change is passed the negated aOpp, so applying this specialization
                    // reduces projectile speed and reverting gives it back.
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.PROJECTILE_SPEED, 5.0f, -1 * aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_DAMAGE, 0.35f, aOpp);
                    // For bows, the scattering level moves by aOpp, and the barrage is then set to
                    // the resulting total.
                    if (true == IsWeapon_Bows)
                    {
                        ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.B_SCATTERING, aOpp);
                        int nFireScattering = (int)ReasearchComp.Value(EREASEARCH_UPGRADE.B_SCATTERING);
                        WMC.Modify_Barrage((int)EWEAPON_BARRAGE.SCATTERING, nFireScattering);
                    }
                    if (0 < aOpp)
                    {
                        BaseInfo.Vision = Mathf.Max(BaseInfo.Vision, Mathf.RoundToInt(FireRange));
                    }
                    else
                    {
                        BaseInfo.Clone(BKBaseInfo);
                    }
                }
                break;
            case EREASEARCH_UPGRADE.SPEC_GATLIN:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_MOMENTUM, 2.0f, aOpp);
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.B_INTERVAL, 120 * aOpp);
                }
                break;
            case EREASEARCH_UPGRADE.SPEC_SHOTGUN:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_DAMAGE, -0.65f, aOpp);
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.ZOOM_SCALE, -0.2f, aOpp);
                    ReasearchComp.ModifyReasearch(EREASEARCH_UPGRADE.B_INTERVAL, -30 * aOpp);
                }
                break;
            case EREASEARCH_UPGRADE.SPEC_FLAMEBURN:
                {
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.EXPLODE_RADIUS, 0.5f, aOpp);
                    int nAppendFire = 1;
                    // Adds add-on mask 1 to the weapon's hit add-on, which doGiveHitType maps to
                    // the burn buff.
                    WMC.Modify_Weapons(EWEAPON_ATTRIB.HIT_ADDIT, nAppendFire, aOpp);
                }
                break;
            default:
                break;
        }
    }
}
