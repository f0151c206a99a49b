/*
 * Base class for controllable actors. On top of AActor it adds cached movement, rotation and buff
 * components, an owned weapon, aiming at a locked target, skin and facade visuals, timed hit
 * reactions and cleanup on death. Awake caches the components. Respawn resets flags and visuals
 * and then builds the weapon. PossessedBy ties the agent to an AIController. Each TickAI always
 * updates the weapon and buffs, but speed, rotation, movement, aiming and pending fire run only
 * while the agent is neither hit-reacting nor frozen. Lock2Target is the single place that moves
 * the died-event subscription and selection marker between targets.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class AAgent : AActor
{
    /// <summary>
    /// Weapon setup. Default is a prefab used only when the agent has no Weapon child.
    /// initBaseWeapons sets ShouldDestroyWeapon and HasDefault, and doDestroyWeapon reads them to
    /// decide how to release the weapon.
    /// </summary>
    [Serializable]
    public class TWeaponInfo
    {
        public GameObject Default;

        public Transform Socket;

        public bool ShouldDestroyWeapon;

        public bool HasDefault;
    }

    [Serializable]
    public class TBaseInfo
    {
        /// <summary>
        /// Field of view in degrees; the FOV property converts it to radians.
        /// </summary>
        public float FOV = 15f;

        /// <summary>
        /// Passed unchanged to WeaponHelper.CheckVisionAimTarget by CheckVisionAimTarget.
        /// </summary>
        public int Vision = -1;

        public int GiveExpers;

        /// <summary>
        /// Copies the three fields one by one from rhs; rhs must be non-null.
        /// </summary>
        public void Clone(AAgent.TBaseInfo rhs)
        {
            this.FOV = rhs.FOV;
            this.Vision = rhs.Vision;
            this.GiveExpers = rhs.GiveExpers;
        }
    }

    [Serializable]
    public class TDebugInfo
    {
        public bool FOV = true;
    }

    /// <summary>
    /// MaskColor and MaskTexture are the neutral look restored by ResetSkin and UnPossessed. Facade
    /// is the parent transform for an attached facade. Corners is hidden while a facade is
    /// attached.
    /// </summary>
    [Serializable]
    public class TSkinInfo
    {
        public GameObject Socket;

        public MeshRenderer Body;

        public Color MaskColor = Color.white;

        public Texture MaskTexture;

        public Transform Facade;

        public GameObject Corners;

        public GameObject Indicator;
    }

    [Serializable]
    public class TDeathInfo
    {
        public GameObject Effect;

        public AudioClip SFX;
    }

    /// <summary>
    /// Changing the mode through SetAimingMode also drops any locked target.
    /// </summary>
    public enum EAIM_MODE
    {
        NONE,
        VISION,
        FOV_LOCKED,
        TARGET_LOCKED
    }

    /// <summary>
    /// Assign through Lock2Target so that the died-event subscription and the selection marker stay
    /// paired with the current target.
    /// </summary>
    public AAgent LockedTarget;

    /// <summary>
    /// Kept within 0 to 2 by ChangeSpeedModifier and pushed into MoveComp every tick by
    /// doUpdateSpeedModifier.
    /// </summary>
    public float SpeedModifier = 1f;

    [SerializeField]
    protected AAgent.TSkinInfo SkinInfos;

    /// <summary>
    /// Facade instance currently attached to this agent; ResetFacade destroys it.
    /// </summary>
    protected GameObject SkinFacades;

    [SerializeField]
    protected AAgent.TDeathInfo DeathInfo;

    [SerializeField]
    protected AAgent.TWeaponInfo WeaponInfo = new AAgent.TWeaponInfo();

    [SerializeField]
    protected AAgent.TBaseInfo BaseInfo = new AAgent.TBaseInfo();

    [SerializeField]
    protected AAgent.TDebugInfo DebugInfo = new AAgent.TDebugInfo();

    /// <summary>
    /// Multiplies SpeedModifier while firing. It is reset to 0, so unless something raises it, a
    /// firing agent's move speed becomes 0.
    /// </summary>
    public float SpeedFireModifier;

    public AIController Controller
    {
        get;
        protected set;
    }

    public BuffsComponent BuffsComp
    {
        get;
        protected set;
    }

    public MovementComponent MoveComp
    {
        get;
        protected set;
    }

    public RotationComponent RotationComp
    {
        get;
        protected set;
    }

    public AAgent.EAIM_MODE AimMode
    {
        get;
        protected set;
    }

    public bool IsAimFOV
    {
        get
        {
            return this.AimMode == AAgent.EAIM_MODE.FOV_LOCKED;
        }
    }

    public bool IsAimVision
    {
        get
        {
            return this.AimMode == AAgent.EAIM_MODE.VISION;
        }
    }

    public bool NotAiming
    {
        get
        {
            return this.AimMode == AAgent.EAIM_MODE.NONE;
        }
    }

    /// <summary>
    /// True during a hit reaction or while frozen. It blocks MoveTowards and RotateTowards and the
    /// second half of TickAI.
    /// </summary>
    public bool IsStiffly
    {
        get
        {
            return this.IsHitted || this.IsFreezing;
        }
    }

    /// <summary>
    /// Set by doTakeHitBlank while the flash runs, so a second hit does not start an overlapping
    /// flash.
    /// </summary>
    public bool IsBlank
    {
        get;
        protected set;
    }

    /// <summary>
    /// Set by the knockback and wriggle coroutines for their duration; notifyTakeDamage skips new
    /// knockback while it is true.
    /// </summary>
    public bool IsHitted
    {
        get;
        protected set;
    }

    public bool IsMoving
    {
        get;
        protected set;
    }

    public bool IsRotation
    {
        get;
        protected set;
    }

    public bool IsFreezing
    {
        get;
        protected set;
    }

    public Weapon CurrWeapon
    {
        get;
        protected set;
    }

    /// <summary>
    /// For example, the default 15 degrees becomes about 0.2618 radians.
    /// </summary>
    public float FOV
    {
        get
        {
            return Mathf.Deg2Rad * this.BaseInfo.FOV;
        }
    }

    public int Vision
    {
        get
        {
            return this.BaseInfo.Vision;
        }
    }

    public int GiveExpers
    {
        get
        {
            return this.BaseInfo.GiveExpers;
        }
    }

    /// <summary>
    /// MoveComp comes from this object, while rotation and buffs come from children. Any of them
    /// may be null, which is why every use is null-checked.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        this.MoveComp = base.GetComponent<MovementComponent>();
        this.RotationComp = base.GetComponentInChildren<RotationComponent>();
        this.BuffsComp = base.GetComponentInChildren<BuffsComponent>();
        this.IsBlank = false;
        this.IsHitted = false;
        this.IsMoving = false;
        this.IsRotation = false;
        this.IsFreezing = false;
        this.SpeedModifier = 1f;
        this.SpeedFireModifier = 0f;
    }

    /// <summary>
    /// Clears all state flags and the aim lock, restores the neutral skin and removes the facade.
    /// The weapon is rebuilt last and buffs are bound to this agent after everything else is reset.
    /// </summary>
    public override void Respawn()
    {
        base.Respawn();
        this.IsBlank = false;
        this.IsHitted = false;
        this.IsMoving = false;
        this.IsRotation = false;
        this.IsFreezing = false;
        this.LockedTarget = null;
        this.AimMode = AAgent.EAIM_MODE.NONE;
        this.SpeedModifier = 1f;
        this.SpeedFireModifier = 0f;
        if (null != this.MoveComp)
        {
            this.MoveComp.SpeedModifier = 1f;
        }
        this.ResetSkin();
        this.ResetFacade();
        this.initBaseWeapons();
        if (null != this.BuffsComp)
        {
            this.BuffsComp.Bind(this);
        }
    }

    /// <summary>
    /// Prefers a Weapon already in the hierarchy and marks it as not to be destroyed. Otherwise it
    /// asks FactoryWeapons for an ID for the Default prefab; an ID of -1 means no weapon is
    /// created. A factory-created weapon is marked for destruction on death.
    /// </summary>
    protected virtual void initBaseWeapons()
    {
        Weapon weapon = base.GetComponentInChildren<Weapon>();
        if (null != weapon)
        {
            this.WeaponInfo.ShouldDestroyWeapon = false;
        }
        else if (null != this.WeaponInfo.Default)
        {
            int weaponID = MonoSingleton<FactoryWeapons>.Instance.GetWeaponID(this.WeaponInfo.Default);
            if (weaponID != -1)
            {
                weapon = MonoSingleton<FactoryWeapons>.Instance.CreateWeaponByID(weaponID);
                this.CurrWeapon = weapon;
                this.WeaponInfo.ShouldDestroyWeapon = true;
            }
        }
        this.CurrWeapon = weapon;
        // HasDefault ends up true exactly when a weapon was found or created, which is what lets
        // doDestroyWeapon release it later.
        this.WeaponInfo.HasDefault = false;
        if (null != this.CurrWeapon)
        {
            this.WeaponInfo.HasDefault = true;
            // Initialized, attached to the socket and activated in this order after each respawn.
            this.CurrWeapon.InitializeComponent();
            this.CurrWeapon.PossessedBy(this, this.WeaponInfo.Socket);
            this.CurrWeapon.Activate();
        }
    }

    /// <summary>
    /// The weapon and buffs tick even while dead-stiff checks pass, so their timers keep running
    /// during hit reactions and freezes. The remaining steps are skipped then.
    /// </summary>
    public override void TickAI(float deltaTime)
    {
        base.TickAI(deltaTime);
        if (!this.IsAlive)
        {
            return;
        }
        if (null != this.CurrWeapon)
        {
            this.CurrWeapon.UpdateComponent(deltaTime);
        }
        if (null != this.BuffsComp)
        {
            this.BuffsComp.TickAllBuff(deltaTime);
        }
        if (this.IsStiffly)
        {
            return;
        }
        // Runs before MoveComp updates, so the firing slowdown applies to this same frame's
        // movement.
        this.doUpdateSpeedModifier();
        if (null != this.RotationComp)
        {
            this.RotationComp.UpdateComponent(deltaTime);
        }
        if (null != this.MoveComp)
        {
            this.MoveComp.UpdateComponent(deltaTime);
        }
        // Aiming runs after movement so it can override the facing that MoveTowards just set.
        // Pending fire runs after aiming.
        this.doTakeAimLockedTarget();
        this.doTakePendingShoot();
    }

    /// <summary>
    /// Control must be non-null because its TeamID is read before the null check. The controller's
    /// NotifyAgentDied is subscribed to this agent's died event.
    /// </summary>
    public virtual void PossessedBy(AIController Control)
    {
        this.Controller = Control;
        this.TeamID = Control.TeamID;
        this.PlayerID = Control.ControllID;
        this.ChangeSkinColor(Control.PlayerColor);
        if (null != this.Controller)
        {
            this.IsLocalPlayer = this.Controller.IsLocalControll;
            base.OnNotify_EvtDied += new AActor.ENotify_TargetEvent(this.Controller.NotifyAgentDied);
        }
    }

    /// <summary>
    /// Removing a new delegate built from the same controller method unsubscribes the one added in
    /// PossessedBy. Ids become -1 and the neutral mask colour returns.
    /// </summary>
    public virtual void UnPossessed()
    {
        if (null != this.Controller)
        {
            base.OnNotify_EvtDied -= new AActor.ENotify_TargetEvent(this.Controller.NotifyAgentDied);
        }
        this.TeamID = -1;
        this.PlayerID = -1;
        this.Controller = null;
        this.IsLocalPlayer = false;
        this.ChangeSkinColor(this.SkinInfos.MaskColor);
    }

    /// <summary>
    /// Input is ignored when the agent is dead, stiff or has no MoveComp. If the agent is firing a
    /// weapon that cannot fire on the move, it stops instead of moving.
    /// </summary>
    public void MoveTowards(Vector3 deltaMove)
    {
        if (!this.IsAlive || this.IsStiffly || null == this.MoveComp)
        {
            return;
        }
        if (null != this.CurrWeapon && (this.IsFiring && !this.CurrWeapon.MovingFire))
        {
            this.StopMovement();
            return;
        }
        // Movement is planar. Vectors within 0.001 of zero after flattening are dropped without
        // setting IsMoving.
        deltaMove.y = 0f;
        if (deltaMove.IsNearlyZero(0.001f))
        {
            return;
        }
        this.IsMoving = true;
        // Faces the move direction only when no manual rotation is active and there is no locked
        // target that canDoAimTarget allows aiming at.
        if (null != this.RotationComp && !this.IsRotation && (null == this.LockedTarget || !this.canDoAimTarget()))
        {
            this.RotationComp.RotateLocalTo(deltaMove, false);
        }
        this.MoveComp.MoveTowards(deltaMove);
    }
    
    /// <summary>
    /// IsRotation stays true until StopRotate. While it is set, MoveTowards and
    /// doTakeAimLockedTarget do not turn the agent.
    /// </summary>
    public void RotateTowards(Vector3 deltaRotate, bool isForce = false)
    {
        if (!this.IsAlive)
        {
            return;
        }
        if (this.IsStiffly)
        {
            return;
        }
        if (null == this.RotationComp)
        {
            return;
        }
        deltaRotate.y = 0f;
        if (deltaRotate.IsNearlyZero(0.001f))
        {
            return;
        }
        this.IsRotation = true;
        this.RotationComp.RotateLocalTo(deltaRotate, isForce);
    }

    public void StopRotate()
    {
        if (null != this.RotationComp)
        {
            this.RotationComp.StopRotate();
            this.IsRotation = false;
        }
    }

    public void StopMovement()
    {
        if (null != this.MoveComp)
        {
            this.MoveComp.StopMove();
            this.IsMoving = false;
        }
    }

    /// <summary>
    /// Both freezing and unfreezing stop movement, rotation and fire (without cancelling). While
    /// IsFreezing is true, IsStiffly blocks further input.
    /// </summary>
    public void SetFrozen(bool isFrozen)
    {
        this.IsFreezing = isFrozen;
        this.StopMovement();
        this.StopRotate();
        this.StopFire(false);
    }

    /// <summary>
    /// Additive change, clamped. For example, 1 + 1.5 = 2.5 clamps to 2, and 0.3 - 0.5 clamps to 0.
    /// </summary>
    public void ChangeSpeedModifier(float aValue)
    {
        this.SpeedModifier += aValue;
        if (this.SpeedModifier >= 2f)
        {
            this.SpeedModifier = 2f;
        }
        else if (this.SpeedModifier <= 0f)
        {
            this.SpeedModifier = 0f;
        }
    }

    /// <summary>
    /// For example, SpeedModifier 1.2 while firing with SpeedFireModifier 0.5 sends 0.6 to
    /// MoveComp; when not firing it sends 1.2.
    /// </summary>
    protected void doUpdateSpeedModifier()
    {
        if (null != this.MoveComp)
        {
            float speedModifier = this.SpeedModifier;
            if (this.IsFiring)
            {
                speedModifier *= this.SpeedFireModifier;
            }
            this.MoveComp.SpeedModifier = speedModifier;
        }
    }

    /// <summary>
    /// PlayerColor becomes the mask colour, so hit flashes return to it. The texture and indicator
    /// are touched only when a Body renderer exists.
    /// </summary>
    public void ResetSkin()
    {
        this.PlayerColor = this.SkinInfos.MaskColor;
        if (null != this.SkinInfos.Body)
        {
            this.SkinInfos.Body.material.color = this.SkinInfos.MaskColor;
            if (null != this.SkinInfos.MaskTexture)
            {
                this.SkinInfos.Body.material.SetTexture("_MaskTex", this.SkinInfos.MaskTexture);
            }
            if (null != this.SkinInfos.Indicator)
            {
                this.SkinInfos.Indicator.SetActive(false);
            }
        }
    }

    public void SetSkinInfo(Color cr, Texture Tex)
    {
        this.SkinInfos.MaskColor = cr;
        this.SkinInfos.MaskTexture = Tex;
        this.ResetSkin();
    }

    /// <summary>
    /// fVal is a percentage change. For example, 20 gives a scale of 1.2, 0 gives 1, and -100 gives
    /// 0.
    /// </summary>
    public void SetSkinScale(float fVal)
    {
        this.RootComp.localScale = Vector3.one * (1f + fVal * 0.01f);
    }

    /// <summary>
    /// Updates PlayerColor, unlike doChangeSkinColor, so doTakeHitBlank restores this colour after
    /// a flash.
    /// </summary>
    public void ChangeSkinColor(Color cr)
    {
        this.PlayerColor = cr;
        this.doChangeSkinColor(cr);
    }

    public void ChangeSkinTexture(Texture Tex)
    {
        if (null != this.SkinInfos.Body)
        {
            this.SkinInfos.Body.material.SetTexture("_MaskTex", Tex);
        }
    }

    protected void doChangeSkinColor(Color cr)
    {
        if (null != this.SkinInfos.Body)
        {
            this.SkinInfos.Body.material.color = cr;
        }
    }

    /// <summary>
    /// Shows Corners again and removes the facade. It is unparented before Destroy because Unity
    /// destroys objects only after the current update.
    /// </summary>
    public void ResetFacade()
    {
        if (null != this.SkinInfos.Indicator)
        {
            this.SkinInfos.Indicator.SetActive(false);
        }
        if (null != this.SkinInfos.Corners)
        {
            this.SkinInfos.Corners.SetActive(true);
        }
        if (null != this.SkinFacades)
        {
            this.SkinFacades.transform.SetParent(null, false);
            UnityEngine.Object.DestroyObject(this.SkinFacades);
            this.SkinFacades = null;
        }
    }

    /// <summary>
    /// Takes ownership of aFacade, which ResetFacade will later destroy. Passing null only clears
    /// the current facade. The facade is placed under SkinInfos.Facade at AttachPosY height with
    /// identity rotation and a uniform AttachScale.
    /// </summary>
    public void ChangeFacade(GameObject aFacade, float AttachPosY, float AttachScale)
    {
        this.ResetFacade();
        this.SkinFacades = aFacade;
        if (null != this.SkinFacades)
        {
            if (null != this.SkinInfos.Corners)
            {
                this.SkinInfos.Corners.SetActive(false);
            }
            this.SkinFacades.transform.SetParent(this.SkinInfos.Facade, false);
            this.SkinFacades.transform.localPosition = Vector3.up * AttachPosY;
            this.SkinFacades.transform.localRotation = Quaternion.identity;
            this.SkinFacades.transform.localScale = Vector3.one * AttachScale;
        }
    }

    /// <summary>
    /// IDs of 0 or less mean no facade and leave the current one in place, as does an ID missing
    /// from the table.
    /// </summary>
    public void LoadFacade(int facadeID)
    {
        if (0 < facadeID)
        {
            TDataTable_FacadeInfo.TDataElem facadeInfo = Singleton<TDataTable_FacadeInfo>.Instance.GetDB(facadeID);
            if (facadeInfo != null)
            {
                string prefabPath = Singleton<TDataTable_FacadeInfo>.Instance.GetPrefabPath(facadeInfo.ID);
                this.SetFacade(prefabPath, facadeInfo.ScaleVal, facadeInfo.AttachPosY, facadeInfo.AttachScale);
            }
        }
    }

    /// <summary>
    /// aFacade is a Resources path. If the prefab does not load, the current facade is kept.
    /// </summary>
    public void SetFacade(string aFacade, float ScaleVal, float AttachPosY, float AttachScale)
    {
        GameObject facadePrefab = Resources.Load<GameObject>(aFacade);
        if (null != facadePrefab)
        {
            GameObject facadeObject = UnityEngine.Object.Instantiate<GameObject>(facadePrefab);
            if (null != facadeObject)
            {
                this.ChangeFacade(facadeObject, AttachPosY, AttachScale);
            }
        }
    }

    /// <summary>
    /// False when the agent is dead or unarmed, regardless of the weapon's own state.
    /// </summary>
    public bool IsFiring
    {
        get
        {
            return this.IsAlive && null != this.CurrWeapon && this.CurrWeapon.IsFiring;
        }
    }

    /// <summary>
    /// Returns -1 when the agent is dead or unarmed; MinFireRange and FireInterval below follow the
    /// same rule.
    /// </summary>
    public float FireRange
    {
        get
        {
            return (this.IsAlive && null != this.CurrWeapon) ? this.CurrWeapon.FireRange : -1f;
        }
    }

    public float MinFireRange
    {
        get
        {
            return (this.IsAlive && null != this.CurrWeapon) ? this.CurrWeapon.MinFireRange : -1f;
        }
    }

    public float FireInterval
    {
        get
        {
            return (this.IsAlive && null != this.CurrWeapon) ? this.CurrWeapon.FireInterval : -1f;
        }
    }

    public bool IsWeapon_Gun
    {
        get
        {
            return null != this.CurrWeapon && WeaponHelper.IsWeaponGuns(this.CurrWeapon);
        }
    }

    public bool IsWeapon_Bows
    {
        get
        {
            return null != this.CurrWeapon && WeaponHelper.IsWeaponBow(this.CurrWeapon);
        }
    }

    /// <summary>
    /// For a weapon that cannot fire on the move, movement is stopped before firing starts.
    /// MoveTowards enforces the same rule from the other side.
    /// </summary>
    public void StartFire()
    {
        if (!this.IsAlive)
        {
            return;
        }
        if (null == this.CurrWeapon)
        {
            return;
        }
        if (this.IsMoving && !this.CurrWeapon.MovingFire)
        {
            this.StopMovement();
        }
        this.CurrWeapon.StartFire();
    }

    public void StopFire(bool isCancel = false)
    {
        if (null != this.CurrWeapon)
        {
            this.CurrWeapon.StopFire(isCancel);
        }
    }

    public void PendingFire()
    {
        if (null != this.CurrWeapon)
        {
            this.CurrWeapon.PendingFire();
        }
    }

    /// <summary>
    /// Dead agents keep their mode. The lock is cleared only when the mode actually changes.
    /// </summary>
    public void SetAimingMode(AAgent.EAIM_MODE aimMode)
    {
        if (!this.IsAlive)
        {
            return;
        }
        AAgent.EAIM_MODE oldAimMode = this.AimMode;
        this.AimMode = aimMode;
        if (oldAimMode != this.AimMode)
        {
            this.Lock2Target(null);
        }
    }

    /// <summary>
    /// A position whose XZ length is zero, meaning the world origin in the plane, is ignored. The
    /// turn direction is measured from the weapon's first trace start rather than from the agent's
    /// centre.
    /// </summary>
    public void AdjustWeaponAiming(Vector3 AimingPos)
    {
        if (null == this.CurrWeapon)
        {
            return;
        }
        if (!(0f < AimingPos.SizeSquared2D()))
        {
            return;
        }
        Vector3 aimDir = AimingPos - this.CurrWeapon.GetAimStartTrace(0);
        aimDir.y = 0f;
        if (this.IsAlive && null != this.RotationComp)
        {
            this.RotationComp.RotateLocalTo(aimDir, false);
        }
    }

    /// <summary>
    /// Flight time is the 2D distance divided by ProjectileSpeed + MaxSpeed, so their sum must be
    /// positive. For example, a distance of 20 with speeds 15 + 5 gives 1 second, and a target
    /// velocity of (3,0,0) shifts the aim point by 3 on x.
    /// </summary>
    public Vector3 PredictFuturePositionOfTarget(Vector3 aimingPos, Vector3 TargetVel, float MaxSpeed, float ProjectileSpeed)
    {
        Vector3 toTarget = aimingPos - base.Location;
        float flightTime = toTarget.Size2D();
        flightTime /= ProjectileSpeed + MaxSpeed;
        return aimingPos + TargetVel * flightTime;
    }

    /// <summary>
    /// Requires RotationComp, which is dereferenced without a check.
    /// </summary>
    public bool CheckFOVAimTarget(AActor Other)
    {
        return MathUtility.IsSecondInFOVOfFirst(this.Location, this.RotationComp.SideForward, Other.Location, this.FOV);
    }

    /// <summary>
    /// Range is always checked. Line of sight along the weapon's bullet trace layers is added only
    /// when isTestCollider is true. CurrWeapon is used without a null check here.
    /// </summary>
    public bool CheckWeaponAimTarget(AActor Other, bool isTestCollider)
    {
        bool inRange = WeaponHelper.CheckWeaponAimTarget(this.CurrWeapon, this.Location, Other);
        return inRange && (!isTestCollider || WeaponHelper.CheckLineOfSight(this.Location, Other.Location, this.CurrWeapon.TRACE_BULLET));
    }

    /// <summary>
    /// The line-of-sight test here uses the floor trace layers from FactoryProjectiles instead of
    /// the weapon's.
    /// </summary>
    public bool CheckVisionAimTarget(AActor Other, bool isTestCollider)
    {
        bool inVision = WeaponHelper.CheckVisionAimTarget(this.CurrWeapon, this.Location, Other, this.Vision);
        return inVision && (!isTestCollider || WeaponHelper.CheckLineOfSight(this.Location, Other.Location, MonoSingleton<FactoryProjectiles>.Instance.TRACE_FLOOR));
    }

    /// <summary>
    /// Releases only a weapon set up by initBaseWeapons. Every such weapon is put down, unpossessed
    /// and reset, but only a factory-created one is returned to FactoryWeapons.
    /// </summary>
    protected void doDestroyWeapon()
    {
        if (this.WeaponInfo.HasDefault && null != this.CurrWeapon)
        {
            this.CurrWeapon.Putdown();
            this.CurrWeapon.UnPossessed();
            this.CurrWeapon.ResetComponent();
            if (this.WeaponInfo.ShouldDestroyWeapon)
            {
                MonoSingleton<FactoryWeapons>.Instance.DestroyWeapon(this.CurrWeapon);
            }

            this.CurrWeapon = null;
        }
    }

    /// <summary>
    /// True only when the agent is armed and the locked target is alive and at least MinFireRange
    /// plus the target's x collision extent away. For example, a range of 2 and an extent of 0.5
    /// require a distance of 2.5 or more.
    /// </summary>
    protected bool canDoAimTarget()
    {
        if (null != this.CurrWeapon && null != this.LockedTarget && this.LockedTarget.IsAlive)
        {
            Vector3 toTarget = this.LockedTarget.Location - this.Location;
            float dist = toTarget.Size2D();
            float minAimDist = this.CurrWeapon.MinFireRange + this.LockedTarget.GetCollisionExtents().x;
            if (dist >= minAimDist)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The lock is dropped once the target cannot be damaged or leaves vision; vision is tested
    /// without colliders. Automatic turning happens only when manual rotation is not active.
    /// </summary>
    protected void doTakeAimLockedTarget()
    {
        if (this.IsDamageTarget(this.LockedTarget) && this.CheckVisionAimTarget(this.LockedTarget, false))
        {
            if (this.canDoAimTarget() && !this.IsRotation)
            {
                Vector3 location = this.LockedTarget.Location;
                this.AdjustWeaponAiming(location);
            }
        }
        else
        {
            this.Lock2Target(null);
        }
    }

    /// <summary>
    /// Called every unstiff tick, so a held fire keeps feeding PendingFire to the weapon.
    /// </summary>
    protected void doTakePendingShoot()
    {
        if (this.IsFiring)
        {
            this.PendingFire();
        }
    }

    /// <summary>
    /// Compares by ActorID rather than by reference; aTarget must be non-null.
    /// </summary>
    public bool IsLockedTarget(AAgent aTarget)
    {
        return null != this.LockedTarget && aTarget.ActorID == this.LockedTarget.ActorID;
    }

    /// <summary>
    /// Does nothing when aTarget is already locked. Otherwise it unhooks the old target and hooks
    /// the new one. Selection markers are toggled only for locally controlled agents.
    /// </summary>
    public void Lock2Target(AAgent aTarget)
    {
        if (this.LockedTarget != aTarget)
        {
            if (null != this.LockedTarget)
            {
                if (null != this.Controller && this.Controller.IsLocalControll)
                {
                    LockedComponent lockedMark = this.LockedTarget.GetComponent<LockedComponent>();
                    if (null != lockedMark)
                    {
                        lockedMark.Unselect();
                    }
                }
                this.LockedTarget.OnNotify_EvtDied -= new AActor.ENotify_TargetEvent(this.doLockedTarget_Died);
            }
            if (null != aTarget)
            {
                if (null != this.Controller && this.Controller.IsLocalControll)
                {
                    LockedComponent lockedMark = aTarget.GetComponent<LockedComponent>();
                    if (null != lockedMark)
                    {
                        lockedMark.Select();
                    }
                }
                aTarget.OnNotify_EvtDied += new AActor.ENotify_TargetEvent(this.doLockedTarget_Died);
            }
            // Assigned last so the unsubscribe above still refers to the previous target.
            this.LockedTarget = aTarget;
        }
    }

    /// <summary>
    /// Fires when the locked target dies, so the lock never points at a dead actor.
    /// </summary>
    protected void doLockedTarget_Died(AActor aTarget, AActor aKiller)
    {
        this.Lock2Target(null);
    }

    /// <summary>
    /// Five fixed-update steps alternate the colour: white on steps 0, 2 and 4 and PlayerColor on
    /// steps 1 and 3. PlayerColor is set again at the end.
    /// </summary>
    private IEnumerator doTakeHitBlank()
    {
        this.IsBlank = true;
        int i = 0;
        while (i < 5)
        {
            if (i % 2 == 0)
            {
                this.doChangeSkinColor(Color.white);
            }
            else
            {
                this.doChangeSkinColor(this.PlayerColor);
            }
            yield return new WaitForFixedUpdate();
            i++;
        }
        this.doChangeSkinColor(this.PlayerColor);
        this.IsBlank = false;
        yield return null;
    }

    /// <summary>
    /// Seven steps of shrinking displacement, backVec times 7, 6, down to 1, which adds up to 28
    /// times backVec, with 0.01 seconds between steps. Translate without a Space argument moves
    /// along the root's local axes.
    /// </summary>
    private IEnumerator doTakeHitBack(Vector3 backVec, float upVal)
    {
        this.IsHitted = true;
        // Gravity is switched off during a lift so the Rigidbody does not pull against the
        // scripted arc; it is switched back on afterwards.
        if (0f < upVal)
        {
            Rigidbody body = base.GetComponent<Rigidbody>();
            if (null != body)
            {
                body.useGravity = false;
            }
        }
        float prevY = 0f;
        for (int i = 0; i < 7; i++)
        {
            Vector3 deltaMove = backVec * (float)(7 - i);
            if (0f < upVal)
            {
                // t runs from 1/7 to 1. Each step applies only the change in curve height since
                // the previous step, so the total vertical offset follows the curve sampled at t =
                // 1.
                float t = (float)(i + 1) / 7f;
                float y = TrajectoryUtility.BezierCurve(t, 0f, upVal, 0f);
                deltaMove.y = y - prevY;
                prevY = y;
            }
            this.RootComp.Translate(deltaMove);
            yield return new WaitForSeconds(0.01f);
        }
        if (0f < upVal)
        {
            Rigidbody body = base.GetComponent<Rigidbody>();
            if (null != body)
            {
                body.useGravity = true;
            }
        }
        this.IsHitted = false;
        yield return null;
    }

    /// <summary>
    /// hitStrength is rounded and capped at 5. For example, 3.4 gives 3, which turns the body 15
    /// degrees either way at random, waits 0.3 seconds and then turns it back.
    /// </summary>
    private IEnumerator doTakeHitWriggle(float hitStrength)
    {
        this.IsHitted = true;
        if (null != this.RotationComp)
        {
            int maxStrength = Mathf.Min(5, Mathf.RoundToInt(hitStrength));
            if (0 < maxStrength)
            {
                float fDir = (!RandomUtility.Bool()) ? 1f : -1f;
                float fStrength = fDir * 5f * (float)maxStrength;
                this.RotationComp.RootComp.Rotate(0f, fStrength, 0f, Space.Self);
                yield return new WaitForSeconds(0.1f * (float)maxStrength);
                this.RotationComp.RootComp.Rotate(0f, -1f * fStrength, 0f, Space.Self);
            }
        }
        this.IsHitted = false;
        yield return null;
    }

    /// <summary>
    /// Only the minor part of the split damage type decides the reaction; minor types outside 0 to
    /// 4 cause none. For example, a momentum of (30,0,40) has a strength of 50, so backVec is the
    /// direction times 0.5. The first step moves 3.5 units and the whole push moves 14, and type 1
    /// also lifts with upVal 5.
    /// </summary>
    protected void doTakeHitEffect(int dmgType, Vector3 hitLoc, Vector3 hitMomentum)
    {
        int typeMajor = 0;
        int typeMinor = 0;
        WeaponHelper.SplitDamageType(dmgType, ref typeMinor, ref typeMajor);
        float strength = hitMomentum.Size2D();
        Vector3 hitDir = hitMomentum.SafeNormal2D(0.001f);
        switch (typeMinor)
        {
            case 0:
                base.StartCoroutine(this.doTakeHitBack(hitDir * 0.01f * strength, 0f));
                break;
            case 1:
                {
                    float upVal = strength * 0.1f;
                    base.StartCoroutine(this.doTakeHitBack(hitDir * 0.01f * strength, upVal));
                    break;
                }
            case 2:
                base.StartCoroutine(this.doTakeHitBack(hitDir * 0.01f * strength, 0f));
                break;
            case 3:
                base.StartCoroutine(this.doTakeHitBack(hitDir * 0.01f * strength, 0f));
                break;
            case 4:
                base.StartCoroutine(this.doTakeHitBack(hitDir * 0.01f * strength, 0f));
                break;
        }
    }

    /// <summary>
    /// A flash starts only for positive damage when none is running. Knockback needs a MoveComp, no
    /// reaction already in progress and a non-zero momentum, and movement is stopped before it
    /// starts.
    /// </summary>
    protected override void notifyTakeDamage(AActor dmgCauser, int dmgAmount, int dmgType, Vector3 hitLoc, Vector3 hitMomentum)
    {
        base.notifyTakeDamage(dmgCauser, dmgAmount, dmgType, hitLoc, hitMomentum);
        if (!this.IsBlank && 0 < dmgAmount)
        {
            base.StartCoroutine(this.doTakeHitBlank());
        }
        if (null != this.MoveComp && !this.IsHitted)
        {
            if (!Vector3Extensions.IsZero(hitMomentum))
            {
                this.StopMovement();
                this.doTakeHitEffect(dmgType, hitLoc, hitMomentum);
            }
        }
    }

    /// <summary>
    /// Gravity is restored in case the agent dies mid-lift. Buffs are removed and unbound and fire
    /// is cancelled before the lock is released and the weapon is destroyed. The death effect plays
    /// only if one is assigned.
    /// </summary>
    protected override void doDying(AActor dmgCauser, Vector3 hitLoc, Vector3 hitMomentum)
    {
        base.doDying(dmgCauser, hitLoc, hitMomentum);
        Rigidbody body = base.GetComponent<Rigidbody>();
        if (null != body)
        {
            body.useGravity = true;
        }
        if (null != this.BuffsComp)
        {
            this.BuffsComp.DestroyAllBuffs();
            this.BuffsComp.Unbind();
        }
        this.StopFire(true);
        this.StopRotate();
        this.StopMovement();
        this.Lock2Target(null);
        this.doDestroyWeapon();
        if (null != this.DeathInfo && null != this.DeathInfo.Effect)
        {
            MonoSingleton<ExplosionManager>.Instance.ApplyExplode(this.DeathInfo.Effect, this.Location, this.DeathInfo.SFX, 3f);
        }
    }

    /// <summary>
    /// The side directions come from RotationComp, so these need a RotationComp. doCanStep also
    /// needs a weapon.
    /// </summary>
    public bool CanStepLeft(ref Vector3 PositionOfStep, float stepDist = 0f)
    {
        return this.doCanStep(ref PositionOfStep, this.RotationComp.SideRight * -1f, stepDist);
    }

    public bool CanStepRight(ref Vector3 PositionOfStep, float stepDist = 0f)
    {
        return this.doCanStep(ref PositionOfStep, this.RotationComp.SideRight * 1f, stepDist);
    }

    public bool CanStepBackward(ref Vector3 PositionOfStep, float stepDist = 0f)
    {
        return this.doCanStep(ref PositionOfStep, this.RotationComp.SideForward * -1f, stepDist);
    }

    /// <summary>
    /// The trace starts 0.1 outside the agent's x collision extent; with the default stepDist of 0
    /// the target position is that start point. Up to three hits for which IsParent on the agent's
    /// transform holds are skipped by restarting at the hit point. Any other hit makes the step
    /// invalid.
    /// </summary>
    protected bool doCanStep(ref Vector3 PositionOfStep, Vector3 stepVec, float stepDist)
    {
        Vector3 traceStart = this.Location + stepVec * (this.GetCollisionExtents().x + 0.1f);
        Vector3 stepPos = traceStart + stepVec * stepDist;
        RaycastHit raycastHit;
        bool canStep = true;
        int tracesLeft = 3;
        while (0 < tracesLeft)
        {
            if (!CollisionUtility.CheckLineOfSight(out raycastHit, traceStart, stepPos, (int)this.CurrWeapon.TRACE_BULLET))
            {
                break;
            }
            if (!raycastHit.transform.IsParent(base.transform))
            {
                canStep = false;
                break;
            }
            else
            {
                traceStart = raycastHit.point;
                tracesLeft--;
            }
        }
        // PositionOfStep is written only on success, including when all three skips are used up.
        if (canStep)
        {
            PositionOfStep = stepPos;
        }
        return canStep;
    }
}
