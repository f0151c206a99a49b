/*
 * Moves a bullet-style projectile each frame along one of several paths (linear, curve, polyline,
 * boomerang or the Around type), or straight at a homing target once one is locked. MoveTowards
 * fixes the path's start and end points and its duration. UpdateMovement then translates the root
 * and subtracts the horizontal distance from CurrentDist. UpdateTouch updates scale, target search
 * and rotation, and stops the bullet when CurrentDist reaches StopDist. Trigger contacts go
 * through doProcessHit, which picks between passing through, boomerang return, bounce and a final
 * touch that stops the bullet.
 */
using System;
using UnityEngine;

public class PC_MovementBullet : PC_Movement
{
    /// <summary>
    /// Set by doUpdateTrack while homing; while it is non-null, UpdateMovement ignores the path and
    /// gravity and flies straight at the target.
    /// </summary>
    protected AActor LockedTarget;
    /// <summary>
    /// When true, MoveTowards zeroes the velocity, UpdateMovement never translates, and both
    /// trigger hits and the range stop are ignored.
    /// </summary>
    public bool bDoNotMove = false;
    public bool bRotationFollowsVelocity = true;
    /// <summary>
    /// Used by doUpdateRotation only when rotation is not following a non-zero velocity.
    /// </summary>
    public Vector3 RotateDegreesPerSecond = Vector3.zero;

    /// <summary>
    /// Total and remaining seconds for the timed paths (curve, polyline, boomerang, Around);
    /// TimeElapse counts down to zero.
    /// </summary>
    protected float TimeDuration;
    protected float TimeElapse;
    /// <summary>
    /// Path points in world space: LineLastPos lies LimitDist ahead of the start along the flat
    /// velocity, and the mid points are control or corner points for the curve and polyline paths.
    /// </summary>
    protected Vector3 LineStartPos;
    protected Vector3 LineLastPos;
    protected Vector3 LineMidPos, LineMidPos_1, LineMidPos_2;

    protected Vector3 LastPos = Vector3.zero;
    /// <summary>
    /// Local scale captured at initialization; UpdateScale always starts from it, so calling it
    /// again after a bounce does not stack the zoom.
    /// </summary>
    protected Vector3 LastScale = Vector3.zero;
    /// <summary>
    /// End points of the scale pulse in doUpdateScale; ZoomTOScale stays zero when no pulse is set,
    /// and that turns the pulse off.
    /// </summary>
    protected Vector3 ZoomFromScale = Vector3.zero;
    protected Vector3 ZoomTOScale = Vector3.zero;

    public override void InitializeComponent(AProjectile aOwner)
    {
        LastScale = RootComp.localScale;   
        base.InitializeComponent(aOwner);
        LockedTarget = null;
        LastPos = Vector3.zero;
        if (null != SFX_Trails)
        {
            doSetArrow_TrailRenderer();
        }
    }

    /// <summary>
    /// For arrows and fireballs the red prefab colour wins, then the extra hit type from
    /// SplitAdditType (1 fire, 2 ice, 3 thunder), then boomerang, then homing; every other case
    /// keeps ORIGIN.
    /// </summary>
    protected int getBullet_TrailIndex()
    {
        int Index = (int)EWEAPON_TRAIL.ORIGIN;
        if ((BaseData.PrefabBullet == EWEAPON_BULLET.ARROW) || (BaseData.PrefabBullet == EWEAPON_BULLET.FIREBALL))
        {
            if (BaseData.PrefabColor == Color.red)
                Index = (int)EWEAPON_TRAIL.RED;
            else
            {
                int aAdditType = WeaponHelper.SplitAdditType(BaseData.HitType);
                if (aAdditType == 1)
                    Index = (int)EWEAPON_TRAIL.FIRE;
                else if (aAdditType == 2)
                    Index = (int)EWEAPON_TRAIL.ICE;
                else if (aAdditType == 3)
                    Index = (int)EWEAPON_TRAIL.THUNDER;
                else if (BaseData.Trajectory == EWEAPON_TRAJECTORY.BOOMERANG)
                    Index = (int)EWEAPON_TRAIL.BLUE;
                else if (BaseData.bShouldHoming)
                    Index = (int)EWEAPON_TRAIL.HOMING;
            }
        }
        return Index;
    }
    /// <summary>
    /// Turns on only the trail whose array position equals the chosen index and sets its duration
    /// from TrailsLength; if the index is past the end of the array, every trail is turned off.
    /// </summary>
    protected void doSetArrow_TrailRenderer()
    {
        if ((BaseData.PrefabBullet == EWEAPON_BULLET.ARROW) || (BaseData.PrefabBullet == EWEAPON_BULLET.FIREBALL))
        {
            int TrailsLength = SFX_Trails.Length;
            int TrailIndex = getBullet_TrailIndex();
            for (int i = 0; i < TrailsLength; i++)
            {
                if (TrailIndex != i)
                    SFX_Trails[i].gameObject.SetActive(false);
                else
                {
                    SFX_Trails[i].gameObject.SetActive(true);
                    SFX_Trails[i].time = BaseData.TrailsLength;
                }
            }
        }
    }

    /// <summary>
    /// Widens X and Z by (1 + ZoomScale) and keeps Y; for example, scale (1,1,1) with ZoomScale 0.5
    /// gives (1.5,1,1.5). A non-zero ZoomTOScale adds a pulse target that much wider: 0.5 more
    /// gives (2,1,2).
    /// </summary>
    public override void UpdateScale()
    {
        var scale = LastScale;
        ZoomFromScale = Vector3.zero;
        ZoomTOScale = Vector3.zero;
        var fScale = scale * (1.0f + BaseData.ZoomScale);
        fScale.y = scale.y;
        RootComp.localScale = fScale;
        if (0 != BaseData.ZoomTOScale)
        {
            ZoomFromScale = RootComp.localScale;
            ZoomTOScale = scale * (1.0f + BaseData.ZoomScale + BaseData.ZoomTOScale);
            ZoomTOScale.y = scale.y;
        }
    }

    /// <summary>
    /// Builds a fresh path from the current location; a bounce also calls it, so the path then
    /// restarts from the reflected point.
    /// </summary>
    public override void MoveTowards(Vector3 inForce)
    {
        var wasMoving = IsMoving;
        IsMoving = true;
        currVelocity = bDoNotMove ? Vector3.zero : inForce;
        doUpdateRotation(0.0f);
        PrevTestPos = Location;
        LineStartPos = Location;
        LineLastPos = LineStartPos + currVelocity.SafeNormal2D() * LimitDist;
        if (IsCurve || IsPolyLine || IsBoomerang)
        {
            // For example, MaxDist 10 and MaxMoveSpeed 5 give a 2-second path; timed paths finish
            // by elapsed time, not by distance covered.
            TimeDuration = (1.0f / MaxMoveSpeed) * MaxDist;
            TimeElapse = TimeDuration;
            if (IsCurve || IsPolyLine)
            {
                // Turns the root toward the velocity so that forward and right below describe the
                // travel frame.
                if (!currVelocity.IsZero()) RootComp.rotation = Quaternion.LookRotation(currVelocity);
                var polyOffset = LimitDist;
                if (IsCurve)
                {
                    // Bezier control points sit a quarter and three quarters of the way along,
                    // each pushed sideways by the full LimitDist.
                    LineMidPos_1 = LineStartPos + (RootComp.forward * (LimitDist * 0.25f));
                    LineMidPos_2 = LineStartPos + (RootComp.forward * (LimitDist * 0.75f));
                    // An odd MuzzleID bends the S-curve left first and an even one right first, so
                    // odd and even muzzles get mirror-image paths.
                    if (1 == (BaseData.MuzzleID % 2))
                    {
                        LineMidPos_1 += (RootComp.right * -polyOffset);
                        LineMidPos_2 += (RootComp.right * polyOffset);
                    }
                    else
                    {
                        LineMidPos_1 += (RootComp.right * polyOffset);
                        LineMidPos_2 += (RootComp.right * -polyOffset);
                    }
                }
                else if (IsPolyLine)
                {
                    // Polyline corners sit at about 1/6, 1/2 and 5/6 of the way along, offset
                    // sideways by LimitDist/6, with the middle corner on the other side from the
                    // outer two.
                    LineMidPos = LineStartPos + (RootComp.forward * (LimitDist * 0.50f));
                    LineMidPos_1 = LineStartPos + (RootComp.forward * (LimitDist * 0.167f));
                    LineMidPos_2 = LineStartPos + (RootComp.forward * (LimitDist * 0.83f));
                    polyOffset = polyOffset / 6;
                    if (1 == (BaseData.MuzzleID % 2))
                    {
                        LineMidPos += (RootComp.right * polyOffset);
                        LineMidPos_1 += (RootComp.right * -polyOffset);
                        LineMidPos_2 += (RootComp.right * -polyOffset);
                    }
                    else
                    {
                        LineMidPos += (RootComp.right * -polyOffset);
                        LineMidPos_1 += (RootComp.right * polyOffset);
                        LineMidPos_2 += (RootComp.right * polyOffset);
                    }
                }
            }
        }
        else if (IsRotateARound)
        {
            TimeDuration = (1.0f / MaxMoveSpeed) * MaxDist;
            TimeElapse = TimeDuration;
        }
        else if (BaseData.bShouldApplyGravity)
        {
            // Gravity shots get half a unit of extra range, and the distance budget is refilled to
            // match.
            MaxDist += 0.5f;
            CurrentDist = MaxDist;
        }
        if (!bDoNotMove)
        {
            // OnNotify_MoveStart fires only when the bullet goes from stopped to moving, so a
            // re-aim while still moving, as after a bounce, sends no notification.
            if (wasMoving != IsMoving)
            {
                if (null != OnNotify_MoveStart)
                    OnNotify_MoveStart(this);
            }
        }
    }

    /// <summary>
    /// Per-frame order is scale pulse, target search, rotation, and last the range check, which may
    /// stop the bullet and report out of range to the owner.
    /// </summary>
    public override void UpdateTouch(float deltaTime)
    {
        doUpdateScale(deltaTime);
        doUpdateTrack(deltaTime);
        doUpdateRotation(deltaTime);
        doUpdateLimitMovement(deltaTime);
    }

    protected void doUpdateScale(float deltaTime)
    {
        if (!ZoomTOScale.IsZero())
        {
            // The lerp value is PingPong(40 × (1 - DistFactor), 10) × 0.1; it rises from 0 to 1
            // while that quantity goes from 0 to 0.25 and falls back to 0 by 0.5.
            float Distance = 1.0f - DistFactor;
            float time = Mathf.PingPong(Distance * 40.0f, 10.0f);
            RootComp.localScale = Vector3.Lerp(ZoomFromScale, ZoomTOScale, (time * 0.1f));
        }
    }

    protected void doUpdateRotation(float deltaTime)
    {
        // Facing follows the velocity when allowed; otherwise a constant spin is scaled by frame
        // time, which MoveTowards passes as zero.
        if (bRotationFollowsVelocity && !currVelocity.IsZero())
        {
            var direction = currVelocity.normalized;
            var rot = Quaternion.LookRotation(direction);
            RootComp.rotation = rot;
        }
        else if (!RotateDegreesPerSecond.IsNearlyZero(0.001f))
        {
            RootComp.Rotate(RotateDegreesPerSecond * deltaTime);
        }
    }

    protected void doUpdateTrack(float deltaTime)
    {
        // Only homing bullets that don't pass through targets search for a target, and a boomerang
        // never does.
        if (!BaseData.bShouldHoming || BaseData.bShouldThrough)
        {
            return;
        }
        if (!IsBoomerang) // 돌아오는 부메랑인가
        {
            // Searches again each frame, using HitRadius and the bullet trace mask, until a living
            // target is held; a dead target gets replaced.
            if (null == LockedTarget || !LockedTarget.IsAlive)
            {
                LockedTarget = WeaponHelper.FindNearestTarget(Owner.TeamID, Location, BaseData.HitRadius, BaseData.TRACE_BULLET);
            }
        }
    }

    protected void doUpdateLimitMovement(float deltaTime)
    {
        if (bDoNotMove)
        {
            return;
        }
        // Timed paths reach this by setting CurrentDist to StopDist when their time runs out.
        if (CurrentDist <= StopDist)
        {
            StopMove();
            Owner.ProcessOutOfRange();
        }
    }

    public override void UpdateMovement(float deltaTime)
    {
        Vector3 MoveDelta = Vector3.zero;  
        // PrevTestPos keeps the location before the move; doProcessHit raycasts from it and
        // doUpdateMoveY subtracts its height.
        PrevTestPos = Location;
        if (!bDoNotMove && null == LockedTarget)
        {
            // At most one horizontal mover runs, checked in this order; if no path flag is set,
            // the horizontal step stays zero.
            if (IsRotateARound)
            {
                MoveDelta = doUpdateMoveXZ_Around(deltaTime);
            }
            else if (IsBoomerang)
            {
                MoveDelta = doUpdateMoveXZ_Boomerang(deltaTime);
            }
            else if (IsLinear)
            {
                MoveDelta = doUpdateMoveXZ_Linear(deltaTime);
            }
            else if (IsPolyLine)
            {
                MoveDelta = doUpdateMoveXZ_PolyLine(deltaTime);
            }
            else if (IsCurve)
            {
                MoveDelta = doUpdateMoveXZ_Curve(deltaTime);
            }
            // The vertical step comes from the gravity arc; only the horizontal length is taken
            // from the distance budget, which is clamped at StopDist.
            MoveDelta.y = doUpdateMoveY(deltaTime);
            CurrentDist -= MoveDelta.Size2D();
            if (CurrentDist < StopDist)
            {
                CurrentDist = StopDist;
            }
        }
        else if (!bDoNotMove && null != LockedTarget)
        {
            // Homing steps don't clamp CurrentDist here; doUpdateLimitMovement stops the bullet
            // once it is at or below StopDist.
            MoveDelta = doUpdateMoveXYZ_LockedTarget(deltaTime);
            CurrentDist -= MoveDelta.Size2D();
        }
        if (!MoveDelta.IsZero())
        {
            RootComp.Translate(MoveDelta, Space.World);
            doCalcVelocity(MoveDelta.normalized, deltaTime);
        }
    }

    /// <summary>
    /// Returns the height change toward TrajectoryUtility.BezierCurve over BaseUpVal, ThrowUpMax
    /// and 0, taken at 1 - factor. With gravity scale 1 or more, factor is DistFactor × scale,
    /// capped at 1. Below 1, factor is DistFactor, minus 0.1 when it is 0.3 or less, floored at 0.
    /// For example, DistFactor 0.25 gives factor 0.15 and position 0.85.
    /// </summary>
    protected float doUpdateMoveY(float deltaTime)
    {
        float Velocity_z = 0.0f;
        if (BaseData.bShouldApplyGravity)
        {
            float factor = Mathf.Min((1.0f), (DistFactor * BaseData.ProjectileGravityScale));
            if (1.0f > BaseData.ProjectileGravityScale)
            {
                factor = DistFactor;
                if (DistFactor <= 0.3f)
                    factor -= 0.1f;
                factor = Mathf.Max(0.0f, factor);
            }
            var desc_dist = 1.0f - factor;
            Velocity_z = TrajectoryUtility.BezierCurve(desc_dist, BaseUpVal, BaseData.ThrowUpMax, 0.0f);
            // Subtracting the previous height turns the absolute arc height into a per-frame step
            // for Translate.
            Velocity_z -= PrevTestPos.y;
        }
        return Velocity_z;
    }

    /// <summary>
    /// For the first 20% of the time the point moves linearly from the start toward LineLastPos
    /// (Factor/0.2, capped at 1). That point, the start and a side sign (+1 for even MuzzleID, -1
    /// for odd) then go to TrajectoryUtility.Around.
    /// </summary>
    protected Vector3 doUpdateMoveXZ_Around(float deltaTime)
    {
        Vector3 Velocity = Vector3.zero;
        if (0.0f < TimeElapse)
        {
            float Factor = 1.0f - (TimeElapse / TimeDuration);
            Vector3 Position = TrajectoryUtility.Linear(Mathf.Min(1.0f, Factor / 0.2f), LineStartPos, LineLastPos);
            int LR = 0 == (BaseData.MuzzleID % 2) ? 1 : -1;
            Position = TrajectoryUtility.Around(ref Factor, Position, LineStartPos, LR);
            // Timed movers return the offset from the current location to the path point,
            // flattened to XZ, not a speed-based step.
            Velocity = Position - Location;
            Velocity.y = 0.0f;
            TimeElapse = Mathf.Max(0.0f, TimeElapse - deltaTime);
            if (0.0f >= TimeElapse)
            {
                CurrentDist = StopDist;
            }
        }
        return Velocity;
    }
    /// <summary>
    /// Samples a cubic Bezier through the start, both control points and the end at the elapsed
    /// fraction; for example, 1.5 s left of 2 s gives Factor 0.25.
    /// </summary>
    protected Vector3 doUpdateMoveXZ_Curve(float deltaTime)
    {
        Vector3 Velocity = Vector3.zero;
        if (0.0f < TimeElapse)
        {
            float Factor = 1.0f - (TimeElapse / TimeDuration);
            Vector3 Position = Vector3.zero;
            TrajectoryUtility.BezierCurve(Factor, out Position, LineStartPos, LineMidPos_1, LineMidPos_2, LineLastPos);
            Velocity = Position - Location;
            Velocity.y = 0.0f;
            TimeElapse = Mathf.Max(0.0f, TimeElapse - deltaTime);
            if (0.0f >= TimeElapse)
            {
                CurrentDist = StopDist;
            }
        }
        return Velocity;
    }
    protected Vector3 doUpdateMoveXZ_Linear(float deltaTime)
    {
        // Speed eases from InitialMoveSpeed to ModifiedMaxSpeed by a cosine on 1 - DistFactor,
        // floored at 0.01, along a fixed flat direction.
        float Factor = Mathf.Max(0.01f, 1.0f - DistFactor);
        float MoveSpeed = Interpolation.Cosine(BaseData.InitialMoveSpeed, ModifiedMaxSpeed, Factor);
        Vector3 Velocity = (LineLastPos - LineStartPos).SafeNormal2D();
        Velocity *= (MoveSpeed * deltaTime); 
        return Velocity;
    }
    protected Vector3 doUpdateMoveXZ_PolyLine(float deltaTime)
    {
        Vector3 Velocity = Vector3.zero;
        if (0.0f < TimeElapse)
        {
            float Factor = 1.0f - (TimeElapse / TimeDuration);
            Vector3 Position = Vector3.zero;
            // Four straight legs by elapsed fraction: up to 0.167 to corner 1, up to 0.5 to the
            // middle corner, up to 0.83 to corner 2, then to the end. For example, Factor 0.3
            // gives (0.3 - 0.167)/0.334, about 0.40 along the second leg.
            if (0.167f >= Factor) 
                Position = TrajectoryUtility.Linear(Factor/0.167f, LineStartPos, LineMidPos_1);
            else if (0.5f >= Factor)
                Position = TrajectoryUtility.Linear((Factor - 0.167f) / 0.334f, LineMidPos_1, LineMidPos);
            else if (0.83f >= Factor)
                Position = TrajectoryUtility.Linear((Factor - 0.5f) / 0.334f, LineMidPos, LineMidPos_2);
            else
                Position = TrajectoryUtility.Linear((Factor - 0.83f) / 0.167f, LineMidPos_2, LineLastPos);
            Velocity = Position - Location;
            Velocity.y = 0.0f;
            TimeElapse = Mathf.Max(0.0f, TimeElapse - deltaTime);
            if (0.0f >= TimeElapse)
            {
                CurrentDist = StopDist;
            }
        }
        return Velocity;
    }
    protected Vector3 doUpdateMoveXZ_Boomerang(float deltaTime)
    {
        Vector3 Velocity = Vector3.zero;
        if (0.0f < TimeElapse)
        {
            float Factor = 1.0f - (TimeElapse / TimeDuration);
            // Doubling Factor and PingPong-ing it over 1 sends the point out to LineLastPos in the
            // first half of the time and back to the start in the second; for example, 0.75
            // becomes 1.5, then 0.5, halfway home.
            Factor = Mathf.Min(2.0f, Factor * 2.0f);
            float Val = Mathf.PingPong(Factor, 1.0f);
            Vector3 Position = Vector3.Lerp(LineStartPos, LineLastPos, Val);
            Velocity = Position - Location;
            Velocity.y = 0.0f;
            TimeElapse = Mathf.Max(0.0f, TimeElapse - deltaTime);
            if (0.0f >= TimeElapse)
            {
                CurrentDist = StopDist;
            }
        }
        return Velocity;
    }
    
    protected Vector3 doUpdateMoveXYZ_LockedTarget(float deltaTime)
    {
        Vector3 Velocity = Vector3.zero;
        if( null != LockedTarget )
        {
            // The direction is not flattened, so homing also closes the height gap, at
            // ModifiedMaxSpeed.
            Velocity = (LockedTarget.Location - Location).normalized;
            Velocity *= (ModifiedMaxSpeed * deltaTime);
        }
        return Velocity;
    }
  
    protected void OnTriggerEnter(Collider collider)
    {
        // Only moving bullets react; the actor is looked up on the collider first and then on its
        // parents.
        if (!IsMoving || bDoNotMove) return;
        var detected = collider.GetComponent<AActor>();
        if (null == detected)
        {
            detected = collider.GetComponentInParent<AActor>();
        }
        doProcessHit(detected);
    }
    /// <summary>
    /// Skips null or non-targetable actors, teammates, and walls when walls are pierced. A 2-unit
    /// raycast from PrevTestPos refines the hit point and normal; without a ray hit, the actor's
    /// location and the travel direction are used.
    /// </summary>
    protected void doProcessHit(AActor HitTarget)
    {
        if (null == HitTarget || !HitTarget.IsProjectileTarget) return;
        if (HitTarget.IsSameTeam(Owner.TeamID)) return;
        if (HitTarget.IsWorldGeometry && BaseData.bShouldPiercedWall) return;
        var NormalDir = currVelocity.normalized;
        var HitRayDir = NormalDir;
        var HitPos = HitTarget.Location;
        #region Hit Test
        RaycastHit Hit;
        if (Physics.Raycast(PrevTestPos, NormalDir, out Hit, 2.0f, BaseData.TRACE_BULLET))
        {
            NormalDir = Hit.normal;
            HitPos = Hit.point;
        }
        #endregion
        bool bEnd = false;
        // Pass-through: damage the actor and keep flying, using up one pass; walls never take this
        // branch.
        if (!HitTarget.IsWorldGeometry && (BaseData.bShouldThrough && 0 < BaseData.MaxThroughCount))
        {
            if (null != HitTarget)
                Owner.ProcessHit(HitTarget, HitPos, NormalDir, HitRayDir);
            BaseData.MaxThroughCount--;
            bEnd = true;
        }
        else if (HitTarget.IsWorldGeometry && IsBoomerang)
        {
            if (null != HitTarget)
                Owner.ProcessHit(HitTarget, HitPos, NormalDir, HitRayDir);
            LineLastPos = HitPos;
            TimeElapse = (TimeDuration * 0.5f);
            bEnd = true;
        }
        else if (BaseData.bShouldBounce && 0 < BaseData.MaxBounceCount)
        {
            if (null != HitTarget)
                Owner.ProcessHit(HitTarget, HitPos, NormalDir, HitRayDir);
            var vReflectNormal = Vector3.Reflect(HitRayDir, NormalDir).normalized;
            if(!BaseData.bShouldApplyGravity)
                vReflectNormal.y = 0.0f;
            BaseData.MaxBounceCount--;
            #region 위치, 반사 음수 처리
            // The relaunch point lies along the reflected direction, as far beyond the hit as
            // PrevTestPos was before it.
            var Delta = HitPos - PrevTestPos;
            var refPos = HitPos + (vReflectNormal * Delta.magnitude);
            #endregion
            // UpdateScale restarts from the initial scale, and MoveTowards rebuilds the path from
            // the relaunch point.
            UpdateScale();
            MoveToPosition(refPos);
            SetMaxRange(MaxDist * 0.5f);
            BaseData.HitDamage = BaseData.HitDamage * 0.5f;
            if (BaseData.bShouldApplyGravity)
            {
                SetThrowUp(BaseData.ThrowUpMax * 0.5f, -1.0f);
            }
            MoveTowards(vReflectNormal * BaseData.InitialMoveSpeed);
            bEnd = true;
        }
        // A hit that no branch handled ends the flight, and the owner processes the final touch.
        if (!bEnd)
        {
            StopMove();
            Owner.ProcessTouch(HitTarget, HitPos, NormalDir, HitRayDir);
        }
    }

    /// <summary>
    /// Makes the same decision as doProcessHit, except that the bounce direction is always
    /// flattened with SafeNormal2D, even when gravity applies.
    /// </summary>
    protected void doProcessHitActor(AActor HitTarget)
    {
        if (null == HitTarget || !HitTarget.IsProjectileTarget) return;
        if (HitTarget.IsSameTeam(Owner.TeamID)) return;
        if (HitTarget.IsWorldGeometry && BaseData.bShouldPiercedWall) return;
        var NormalDir = currVelocity.normalized;
        var HitRayDir = NormalDir;
        var HitPos = HitTarget.Location;
        #region Hit Test
        RaycastHit Hit;
        if (Physics.Raycast(PrevTestPos, NormalDir, out Hit, 2.0f, BaseData.TRACE_BULLET))
        {
            NormalDir = Hit.normal;
            HitPos = Hit.point;
        }
        #endregion
        bool bEnd = false;
        if (!HitTarget.IsWorldGeometry && (BaseData.bShouldThrough && 0 < BaseData.MaxThroughCount))
        {
            if (null != HitTarget)
                Owner.ProcessHit(HitTarget, HitPos, NormalDir, HitRayDir);
            BaseData.MaxThroughCount--;
            bEnd = true;
        }
        else if (HitTarget.IsWorldGeometry && IsBoomerang)
        {
            if (null != HitTarget)
                Owner.ProcessHit(HitTarget, HitPos, NormalDir, HitRayDir);
            LineLastPos = HitPos;
            TimeElapse = (TimeDuration * 0.5f);
            bEnd = true;
        }
        else if (BaseData.bShouldBounce && 0 < BaseData.MaxBounceCount)
        {
            if (null != HitTarget)
                Owner.ProcessHit(HitTarget, HitPos, NormalDir, HitRayDir);
            // Reflect Normal
            var vReflectNormal = Vector3.Reflect(HitRayDir, NormalDir).normalized;
            BaseData.MaxBounceCount--;
            vReflectNormal = vReflectNormal.SafeNormal2D(); // y 축 제거
            #region 위치, 반사 음수 처리
            var Delta = HitPos - PrevTestPos;
            var refPos = HitPos + (vReflectNormal * Delta.magnitude);
            #endregion
            UpdateScale();
            MoveToPosition(refPos);
            SetMaxRange(MaxDist * 0.5f);
            BaseData.HitDamage = BaseData.HitDamage * 0.5f;
            if (BaseData.bShouldApplyGravity)
            {
                SetThrowUp(BaseData.ThrowUpMax * 0.5f, -1.0f);
            }
            MoveTowards(vReflectNormal * BaseData.InitialMoveSpeed);
            bEnd = true;
        }
        if (!bEnd)
        {
            StopMove();
            Owner.ProcessTouch(HitTarget, HitPos, NormalDir, HitRayDir);
        }
    }
}
