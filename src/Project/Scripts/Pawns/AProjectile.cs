/*
 * A projectile keeps its own copy of the shot data and drives the movement, impact and timing
 * components found among its children. InitializeComponent copies the data and resets the owner
 * fields, and ProcessRun starts moving and timing. UpdateComponent ticks the components each
 * frame, and hits go through ImpactComp. ProcessTouch and ProcessOutOfRange end the projectile
 * through Deactivate. Every entry point returns at once when IsActive is false, so a projectile
 * ends only once.
 */
using UnityEngine;

/// <summary>
/// 投射物：数据 + 移动(PC_Movement) + 撞击(PC_Impact) + 计时(PC_Timing) 组件，由 ProjectileManager 驱动
/// </summary>
public class AProjectile : AObject
{
    public TProjectileData BaseData { get; protected set; }
    public PC_Movement MoveComp { get; protected set; }
    public PC_Impact ImpactComp { get; protected set; }
    public PC_Timing TimingComp { get; protected set; }

    public int OwnerID { get; set; }
    public int TeamID { get; set; }
    public Color TeamColor { get; set; }
    public bool IsLocalPlayer { get; set; }
    public bool IsActive { get; protected set; }

    /// <summary>
    /// K_ZONG trajectories count as linear, just like LINEAR.
    /// </summary>
    public bool IsLinear { get { return EWEAPON_TRAJECTORY.LINEAR == BaseData.Trajectory || EWEAPON_TRAJECTORY.K_ZONG == BaseData.Trajectory; } }
    public bool IsRotateARound { get { return EWEAPON_TRAJECTORY.AROUND == BaseData.Trajectory; } }
    public bool IsCurve { get { return EWEAPON_TRAJECTORY.CURVE == BaseData.Trajectory; } }
    public bool IsBoomerang { get { return EWEAPON_TRAJECTORY.BOOMERANG == BaseData.Trajectory; } }
    public bool IsPolyLine { get { return EWEAPON_TRAJECTORY.POLYLINE == BaseData.Trajectory; } }

    // copies aData: the projectile changes its own data while flying (bounces, throughs)
    public virtual void InitializeComponent(TProjectileData aData)
    {
        if (null == BaseData) { BaseData = new TProjectileData(); }
        BaseData.CopyFrom(aData);

        OwnerID = -1;
        TeamID = -1;
        TeamColor = Color.white;
        IsLocalPlayer = false;
        IsActive = true;

        MoveComp = GetComponentInChildren<PC_Movement>();
        ImpactComp = GetComponentInChildren<PC_Impact>();
        TimingComp = GetComponentInChildren<PC_Timing>();
        if (null != MoveComp) { MoveComp.InitializeComponent(this); }
        if (null != ImpactComp) { ImpactComp.InitializeComponent(this); }
        if (null != TimingComp) { TimingComp.InitializeComponent(this); }
    }

    public virtual void ProcessRun(Vector3 aimDir)
    {
        // Speed comes from the data and direction from aimDir. A zero aimDir normalizes to zero
        // and gives no speed.
        if (null != MoveComp) { MoveComp.MoveTowards(aimDir.normalized * BaseData.InitialMoveSpeed); }
        if (null != TimingComp) { TimingComp.StartTimer(); }
    }

    public void UpdateComponent(float deltaTime)
    {
        if (!IsActive) { return; }
        if (null != MoveComp) { MoveComp.UpdateComponent(deltaTime); }
        // IsActive is checked again so that, if the movement step ended the projectile, the timer
        // does not also tick that frame.
        if (null != TimingComp && IsActive) { TimingComp.UpdateComponent(deltaTime); }
    }

    // hit without ending (through, bounce)
    public void ProcessHit(AActor HitTarget, Vector3 HitLocation, Vector3 HitNormal, Vector3 HitDir)
    {
        if (!IsActive) { return; }
        if (null != ImpactComp) { ImpactComp.ProcessHit(HitTarget, HitLocation, HitNormal, HitDir); }
    }

    // hit then end
    public void ProcessTouch(AActor HitTarget, Vector3 HitLocation, Vector3 HitNormal, Vector3 HitDir)
    {
        if (!IsActive) { return; }
        // The hit runs before Deactivate, because ProcessHit returns at once on an inactive
        // projectile.
        ProcessHit(HitTarget, HitLocation, HitNormal, HitDir);
        Deactivate();
    }

    // flown its whole range then end
    public void ProcessOutOfRange()
    {
        if (!IsActive) { return; }
        if (null != ImpactComp) { ImpactComp.ProcessOutOfRange(Location, SideForward); }
        Deactivate();
    }

    // stops at once; ProjectileManager returns it to the pool on its next update
    public void Deactivate()
    {
        IsActive = false;
        if (null != MoveComp) { MoveComp.StopMove(); }
        if (null != TimingComp) { TimingComp.StopTimer(); }
    }
}
