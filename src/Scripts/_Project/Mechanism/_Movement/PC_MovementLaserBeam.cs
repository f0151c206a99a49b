/*
 * Drives a laser-beam projectile. UpdateMovement doesn't translate the root; it spends CurrentDist
 * at ModifiedMaxSpeed. The beam drawn each frame is MaxDist - CurrentDist long, cut short at
 * TRACE_WALL walls except for the Around type. Initialization pushes the path flags, the side from
 * MuzzleID and the lengths to the child LaserBeam, and UpdateScale sets the width range that
 * doUpdateScale pulses through.
 */
using UnityEngine;

public class PC_MovementLaserBeam : PC_Movement
{
    [SerializeField] protected LayerMask TRACE_WALL;

    protected LaserBeam laserBeam;

    protected AActor LockedTarget0;
    protected AActor LockedTarget1;
    protected AActor LockedTarget2;

    protected float ZoomFromScale;
    protected float ZoomTOScale;

    public float ZoomScale = 1.0f;

    public override void InitializeComponent(AProjectile aOwner)
    {
        base.InitializeComponent(aOwner);
        LockedTarget0 = null;
        LockedTarget1 = null;
        LockedTarget2 = null;
        laserBeam = GetComponentInChildren<LaserBeam>();
        laserBeam.InitializeComponent();
        laserBeam.IsBeamLR = 1 == BaseData.MuzzleID % 2;
        laserBeam.IsRotateARound = IsRotateARound;
        laserBeam.IsBeamPolyLine = IsPolyLine;
        laserBeam.IsBeamCurve = IsCurve;
        laserBeam.SetWidth(ZoomFromScale);
        laserBeam.SetMaxLength(MaxDist, LimitDist);
    }

    /// <summary>
    /// Curve, polyline and boomerang beams also set MaxDist directly and refill CurrentDist to the
    /// new range.
    /// </summary>
    public override void SetMaxRange(float maxDist)
    {
        base.SetMaxRange(maxDist);
        if (IsBoomerang || IsCurve || IsPolyLine)
        {
            MaxDist = maxDist;
            CurrentDist = MaxDist;
        }
    }
    public override void UpdateScale()
    {
        // For example, ZoomScale 1 with data ZoomScale 0.2 gives width 1.2, and a ZoomTOScale of
        // 0.3 raises the pulse target to 1.5; without it the target equals the start, so the width
        // holds steady.
        ZoomFromScale = ZoomScale * (1.0f + BaseData.ZoomScale);
        ZoomTOScale = ZoomFromScale;
        if (0 != BaseData.ZoomTOScale)
        {
            ZoomTOScale = ZoomScale * (1.0f + BaseData.ZoomScale + BaseData.ZoomTOScale);
        }
    }

    public override void MoveTowards(Vector3 inForce)
    {
        var wasMoving = IsMoving;
        IsMoving = true;
        PrevTestPos = Location;
        currVelocity = inForce;
        laserBeam.SetMaxLength(MaxDist, LimitDist);
        if (null != SFX_Moving)
        {
            Owner.PlayAudio(SFX_Moving, 1.0f, true);
        }
        if (wasMoving != IsMoving)
        {
            if (null != OnNotify_MoveStart)
                OnNotify_MoveStart(this);
        }
    }

    public override void UpdateTouch(float deltaTime)
    {
        doUpdateScale(deltaTime);
        doUpdateTrack(deltaTime);
        doUpdateLaserLength(deltaTime);
    }

    protected void doUpdateScale(float deltaTime)
    {
        if (0 < ZoomTOScale)
        {
            float Distance = 1.0f - DistFactor;
            // Width pulses with PingPong(30 × (1 - DistFactor), 10) × 0.1, so a full rise takes a
            // change of one third in that quantity.
            float time = Mathf.PingPong(Distance * 30.0f, 10.0f);
            var width = Mathf.Lerp(ZoomFromScale, ZoomTOScale, (time * 0.1f));
            laserBeam.SetWidth(width);
        }
    }

    protected void doUpdateTrack(float deltaTime)
    {
        if (!BaseData.bShouldHoming)
        {
            return;
        }
    }

    public override void UpdateMovement(float deltaTime)
    {
        var velocity = currVelocity.SafeNormal2D() * ModifiedMaxSpeed;
        PrevTestPos = Location;

        currVelocity = doCalcVelocity(velocity, deltaTime);

        if (!currVelocity.IsNearlyZero(0.001f))
        {
            var delta = currVelocity * deltaTime;
            var dist = delta.Size2D();
            var remainDist = CurrentDist - dist;
            // Clamps the budget at StopDist; for example, CurrentDist 3, StopDist 0 and a 5-unit
            // step leave CurrentDist at 0.
            if(remainDist < StopDist)
            {
                delta = delta.normalized * (CurrentDist - StopDist);
                CurrentDist = StopDist;
            }
            else
            {
                CurrentDist = remainDist;
            }
        }
    }

    protected void doUpdateLaserLength(float deltaTime)
    {
        // The beam grows as distance is spent; MaxDist 10 with CurrentDist 4 gives 6 units before
        // wall clipping.
        var rayLength = MaxDist - CurrentDist;
        if (!IsRotateARound)// 회전오비탈 레이저는 Ray에 관계없이 원래 길이대로만 출력해야 합니다.
        {
            doRayHitPos(ref rayLength, rayLength);
        }
        laserBeam.SetLength(rayLength, true);
    }
    /// <summary>
    /// Starting inside a wall gives a 0.1 stub; otherwise a ray along the beam's forward cuts it to
    /// the flat distance to the hit. Returns true when the length changed.
    /// </summary>
    protected bool doRayHitPos(ref float rayLength, float inLength)
    {
        var pos = laserBeam.transform.position;
        var dir = laserBeam.transform.forward;
  
        rayLength = inLength;
        if (Physics.CheckSphere(pos, 0.1f, TRACE_WALL))
        {
            rayLength = 0.1f;
        }
        else if (Physics.Raycast(pos, dir, out RaycastHit hit, inLength, TRACE_WALL))
        {
            rayLength = (hit.point - pos).Size2D();
        }
        return rayLength != inLength;
    }
}
