/*
 * Drives a melee weapon's striking part through one punch. PlayPunch records the start (PunchOff)
 * and a reach-limited target in the melee owner's local space. Each UpdateMuzzle then moves the
 * part along the chosen trajectory or homes it on a locked target, and PlayOut tweens it back
 * before PlayStop clears the state. IsPunched marks the whole punch and IsBackingOut the return.
 * Hits come either from a per-frame sweep or, when bUsedTrigger is set, from trigger callbacks;
 * both end in doProcessHit, which filters targets and forwards to the owning WeaponFire_Melee.
 * SetParentComp must be called before punching.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// 服务于近战类
/// </summary>
public class Muzzle_Melee : Muzzle_Component
{
	public Muzzle_Melee()
	{
	}

	public bool IsFiring { get { return (IsPunched || IsBackingOut); } }
	public bool IsHited { get; protected set; }
	public bool IsPunched { get; protected set; }
	public bool IsBackingOut { get; protected set; }
    public float ScaleFactor { get; protected set; }


	//--------------------------------------------------------------------
	protected WeaponProjectileComponent ProjectileComp;
	protected WeaponFire_Melee MeleeComp;
	protected Collider CollisionComp;

    [SerializeField]
    protected Vector3 MotionOff = Vector3.zero;
	/// <summary>
	/// Serves both as the search radius for homing and as the farthest the part may travel after
	/// locking on.
	/// </summary>
	protected float TRACK_RADIUS = 1.5f;
	[SerializeField]
	protected bool bAutoRot = false;
	[SerializeField]
	protected Vector3 RotateDegreesPerSecond;

    protected AActor LockedTarget;
	/// <summary>
	/// Chooses the hit path for the current punch: true routes hits through OnTriggerEnter, false
	/// through the per-frame sweep in doUpdateMovement.
	/// </summary>
	protected bool bUsedTrigger;

	protected TProjectileData PunchData;
    protected EWEAPON_TRAJECTORY PunchMethod;
	/// <summary>
	/// Counts down from PunchTimeDuration to 0, and progress is 1 - PunchTimeElapse /
	/// PunchTimeDuration.
	/// </summary>
	protected float PunchTimeElapse;
	protected float PunchTimeDuration;

    [SerializeField]
	protected Vector3 PunchOff = Vector3.zero;
	public Vector3 PunchExtents = Vector3.zero;
	public Vector3 PunchCenter = Vector3.zero;
	public Vector3 PunchWorldPos = Vector3.zero;                  // 拳出射点
	public Vector3 PunchTarget = Vector3.zero;                  // 攻击方向
	public Vector3 PunchStart = Vector3.zero;                   // 起始点
	public Vector3 PunchPos = Vector3.zero;                     // 拳当前位置点

    protected Quaternion PunchBackRotate = Quaternion.identity;
    protected float hitedTime = 0f;
    protected List<WeaponHelper.TImpactInfo> HitImpacts;

    protected Vector3 LockedStartPos = Vector3.zero;
    protected Vector3 ZoomFromScale = Vector3.zero;
    protected Vector3 ZoomTOScale = Vector3.zero;

	//--------------------------------------------------------------------
    public override void NotifyActivate()
    {
        base.NotifyActivate();

        HitImpacts = new List<WeaponHelper.TImpactInfo>();
        CollisionComp = GetComponent<Collider>();
        // Bounds are read in world space once here and reused as the sweep box size. The collider
        // is forced into trigger mode so it reports overlaps instead of blocking, which requires a
        // Collider on this object.
        PunchExtents = CollisionComp.bounds.extents;
        PunchCenter = CollisionComp.bounds.center;
        CollisionComp.isTrigger = true;

        PunchData = new TProjectileData();
        IsBackingOut = false;
        IsPunched = false;
        IsHited = false;

        LockedTarget = null;

        bUsedTrigger = false;
    }

    public override void NotifyDeactivate()
    {
        StopAllCoroutines();

        IsBackingOut = false;
        IsPunched = false;
        IsHited = false;
        LockedTarget = null;

        CollisionComp = null;
        bUsedTrigger = false;

        if(null != HitImpacts)
        {
            HitImpacts.Clear();
        }

        base.NotifyDeactivate();
    }

	public void SetParentComp(WeaponFire_Melee meleeComp)
	{
		MeleeComp = meleeComp;
		// The IsMelee_* checks and the hit data fallback read this component from the melee
		// owner's object.
		ProjectileComp = meleeComp.gameObject.GetComponent<WeaponProjectileComponent>();
	}

	public void SetScaleFactor(float sf)
	{
		ScaleFactor = sf;
		// Scale is relative to OrigScale, so sf 0.2 gives 1.2 times the original.
		RootComp.localScale = OrigScale * (1.0f + sf);
	}

	//--------------------------------------------------------------------
	protected Vector3 getPunchTarget(EWEAPON_TRAJECTORY nMethod)
	{
		float fMax = PunchData.MaxLimitDistance;
		if(nMethod == EWEAPON_TRAJECTORY.AROUND)
		{
			// AROUND punches reach 70% of the limit, so MaxLimitDistance 4 becomes 2.8.
			fMax *= 0.7f;
		}

		Vector3 forwardDir = RootComp.forward;
        Vector3 punchStartPos = RootComp.position;
        float dirFactor = 1.0f;
        if(nMethod == EWEAPON_TRAJECTORY.K_ZONG)
        {
            forwardDir = MeleeComp.transform.forward;
            punchStartPos = MeleeComp.transform.position;
            // K_ZONG measures from the melee owner and adds the offset length instead of
            // subtracting it. With limit 4 and a PunchOff of 2D length 0.5, K_ZONG reaches 4.5,
            // other trajectories 3.5 and AROUND 2.3, never under 0.5.
            dirFactor = -1.0f;
        }

        fMax = Mathf.Max(0.5f, fMax - dirFactor * PunchOff.Size2D());

		Vector3 targetPos = punchStartPos + forwardDir * fMax;

		// Returned in the owner's local space, the same space as PunchStart, which is turned into
		// PunchWorldPos with the owner's TransformPoint.
		return MeleeComp.transform.InverseTransformPoint(targetPos);
	}

	//--------------------------------------------------------------------
	public override void UpdateMuzzle( float deltaTime )
    {
		base.UpdateMuzzle(deltaTime);

		doUpdateScale(deltaTime);
		doUpdateMovement(deltaTime);
    }

	public void UpdateBecomeLS(float deltaTime, float toScale)
	{
		if(0.0f < toScale)
		{
			// PingPong(Time.time * 300, 100) sweeps 0 to 100 and back every 2/3 s. Scaled by 0.01,
			// it blends between the base and peak scale.
			float fTime = Time.time * 100.0f;
			float pp = Mathf.PingPong(fTime * 3.0f, 100.0f);

			Vector3 baseScale = OrigScale * (1.0f + ScaleFactor);
			Vector3 peakScale = OrigScale * (1.0f + ScaleFactor + toScale);
			Vector3 newScale = Vector3.Lerp(baseScale, peakScale, pp * 0.01f);

			// Only the z axis pulses; x and y stay at the base scale.
			newScale.x = baseScale.x; newScale.y = baseScale.y;
			RootComp.localScale = newScale;
		}
	}

    protected bool IsMelee_Fist
    {
        get
        {
            return (ProjectileHelper.IsFist((int)ProjectileComp.ProjData.PrefabBullet));
        }
    }

    protected bool IsMelee_Glodens
    {
        get
        {
            return (ProjectileHelper.IsGlodens((int)ProjectileComp.ProjData.PrefabBullet));
        }
    }

	protected bool IsMelee_Ranged
	{
		get
		{
			return (ProjectileHelper.IsMelee_Ranged((int)ProjectileComp.ProjData.PrefabBullet));
		}
	}

	protected void doUpdateScale(float deltaTime)
	{
		// ZoomTOScale stays zero unless the last punch asked for a zoom.
		if(!ZoomTOScale.IsZero())
		{
			float lerpTime = ( 1.0f - (PunchTimeElapse / PunchTimeDuration) );
			// PingPong(lerpTime * 40, 10) rises to 10 at lerpTime 0.25, falls to 0 at 0.5 and
			// repeats, so the scale swells twice per punch. After the punch times out, lerpTime is
			// 1 and PingPong gives 0, which holds ZoomFromScale.
			float pp = Mathf.PingPong(lerpTime * 40.0f, 10.0f);
			RootComp.localScale = Vector3.Lerp(ZoomFromScale, ZoomTOScale, pp * 0.1f);
		}
	}

	protected void doUpdateMovement(float deltaTime)
	{
		if(IsPunched && !IsBackingOut)
		{
			PunchPos = RootComp.position;

			if(bAutoRot)
			{
				RootComp.Rotate(RotateDegreesPerSecond * deltaTime, Space.Self);
			}

            // Fists always follow the fixed path and never search. Other kinds search while on the
            // path and switch to homing once a target is locked.
            var bIsMeleeFist = ProjectileHelper.IsFist((int)ProjectileComp.ProjData.PrefabBullet);
			if(null == LockedTarget || bIsMeleeFist)
			{
				doUpdateMove_NoLockedTarget(deltaTime);
				if(!bIsMeleeFist)
				{
					doUpdateMove_FindTrack(deltaTime);
				}
			}
			else
			{
				doUpdateMove_Tracking(deltaTime);
			}

			if(!IsHited && !bUsedTrigger)
			{
                // The sweep runs from the fixed world start of the punch to the current position,
                // so the whole travelled segment is tested every frame until something is hit.
                doCalcWeaponFireHit(PunchWorldPos, RootComp.position, bIsMeleeFist);
			}
		}
	}

    /// <summary>
    /// 搜寻目标
    /// </summary>
    protected void doUpdateMove_FindTrack(float deltaTime)
	{
		if(!PunchData.bShouldHoming)
		{
			return;
		}

        if(null == LockedTarget || !LockedTarget.IsAlive)
        {
			// The search is centred on the part's current position. The lock point is recorded so
			// doUpdateMove_Tracking can cap travel after locking.
			LockedTarget = WeaponHelper.FindNearestTarget(MeleeComp.OwnerWeapon.Instigator.TeamID, RootComp.position, TRACK_RADIUS, MeleeComp.OwnerWeapon.TRACE_BULLET);
			if(null != LockedTarget && LockedTarget.IsAlive)
			{
				LockedStartPos = RootComp.position;
			}
        }
	}

	protected void doUpdateMove_Tracking(float deltaTime)
	{
		if(null != LockedTarget)
		{
			if(LockedTarget.IsAlive)
			{
				Vector3 vPos = RootComp.position;

				// 范围判断计算有没有超出散射圆
				float fDist = (vPos - LockedStartPos).Size2D();
				// Leaving the TRACK_RADIUS circle (1.5 by default, measured in 2D) around the lock
				// point ends the punch.
				if(TRACK_RADIUS <= fDist)
				{
					PlayOut();
					return;
				}

				Vector3 dir = (LockedTarget.Location - vPos).normalized;
				// The step is MaxMoveSpeed * deltaTime in world space, so homing speed does not
				// depend on PunchTimeDuration.
				dir *= PunchData.MaxMoveSpeed * deltaTime;
				if(!bAutoRot)
				{
					Vector3 forwardDir = MeleeComp.transform.InverseTransformDirection(dir.normalized);
					RootComp.localRotation = Quaternion.LookRotation(forwardDir, Vector3.up);
				}
				RootComp.Translate(dir, Space.World);
			}
			else
			{
				// 目标被杀死后，回归
				PlayOut();
			}
		}
	}

	protected void doUpdateMove_NoLockedTarget(float deltaTime)
	{
		Vector3 targetPos = Vector3.zero;

		// For example, with PunchTimeDuration 0.5, after 0.25 s PunchTimeElapse is 0.25 and
		// lerpTime is 0.5.
		PunchTimeElapse = Mathf.Max(0.0f, PunchTimeElapse - deltaTime);
        float lerpTime = ( 1.0f - (PunchTimeElapse / PunchTimeDuration) );
		if(PunchMethod == EWEAPON_TRAJECTORY.AROUND)
		{
            // Gives even and odd MuzzleID values opposite signs for the Around call.
            float dir = ( PunchData.MuzzleID % 2 == 0 ? -1 : 1 );

            // The first 20% of the punch moves straight from PunchStart to PunchTarget, reaching
            // it at lerpTime 0.2 (0.1 s of a 0.5 s punch). Around then works from that point about
            // the local origin and may change lerpTime through ref, which the end check below
            // reads.
            targetPos = TrajectoryUtility.Linear(Mathf.Min(1.0f, lerpTime / 0.2f), PunchStart, PunchTarget);
			targetPos = TrajectoryUtility.Around(ref lerpTime, targetPos, Vector3.zero, dir);
			if(!bAutoRot)
			{
				RootComp.localRotation = Quaternion.LookRotation(targetPos.normalized, Vector3.up);
			}
			RootComp.localPosition = targetPos;
		}
		else
		{
			bool isLinear = (EWEAPON_TRAJECTORY.LINEAR == PunchMethod);
            bool isKZong = (EWEAPON_TRAJECTORY.K_ZONG == PunchMethod);
			// Ranged melee takes CubicOut even on a K_ZONG trajectory; only non-ranged K_ZONG uses
			// BackIn.
			if(IsMelee_Ranged)
			{
				targetPos = Interpolation.CubicOut(PunchStart, PunchTarget, lerpTime);
			}
            else if(isKZong)
            {
                targetPos = Interpolation.BackIn(PunchStart, PunchTarget, lerpTime);
            }
			else
			{
				targetPos = Interpolation.CubicOut(PunchStart, PunchTarget, lerpTime);
			}

            if(!IsMelee_Fist && (isKZong) && !bAutoRot)
            {
                var forwardDir = targetPos.normalized;
                RootComp.localRotation = Quaternion.LookRotation(forwardDir, Vector3.up);
            }
			RootComp.localPosition = targetPos;
		}

		// Once progress reaches 1, the part starts returning.
		if(1.0f <= lerpTime )
        {
            PlayOut();
		}
	}

    /// <summary>
    /// 一级出拳
    /// </summary>
    public void PlayPunch(float fDuration, TProjectileData aData)
    {
        // Ignored while a punch or its return is running, so overlapping calls cannot restart it.
        if(!IsPunched && !IsBackingOut)
        {
            // Saved so PlayOut can undo any turns made by homing or the trajectory.
            PunchBackRotate = transform.localRotation;

            PunchData.CopyFrom(aData);
            PunchMethod = aData.Trajectory;
            PunchTarget = getPunchTarget(PunchMethod);
            PunchStart = PunchOff;
            PunchPos = PunchStart;
            PunchWorldPos = MeleeComp.transform.TransformPoint(PunchStart);

            IsBackingOut = false;
            IsPunched = true;
			IsHited = false;
            LockedTarget = null;

            PunchTimeDuration = fDuration;
            PunchTimeElapse = PunchTimeDuration;

			ZoomFromScale = RootComp.localScale;
			ZoomTOScale = Vector3.zero;
			if(0.0f != PunchData.ZoomTOScale)
			{
				ZoomTOScale = OrigScale * (1.0f + PunchData.ZoomScale + PunchData.ZoomTOScale);
			}

            // Ranged melee, and any trajectory other than the enum's default value and K_ZONG, hit
            // by trigger. The default and K_ZONG use the sweep.
            if(IsMelee_Ranged || (default(EWEAPON_TRAJECTORY) != PunchMethod && EWEAPON_TRAJECTORY.K_ZONG != PunchMethod))
            {
                bUsedTrigger = true;
            }
            else
            {
                bUsedTrigger = false;
            }
        }
    }

    public void PlayOut()
    {
        if(IsPunched && !IsBackingOut)
        {
            IsBackingOut = true;
            // Kills running tweens on this transform, such as the idle motion, before restoring
            // the saved rotation and starting the 0.1 s return of position and scale.
            DOTween.Kill(transform);
            transform.localRotation = PunchBackRotate;

            var sequence = DOTween.Sequence();
            sequence.Append(transform.DOLocalMove(PunchOff, 0.1f).SetEase(Ease.Linear).SetAutoKill(false));
            sequence.Join(transform.DOScale(ZoomFromScale, 0.1f));
            // PlayStop runs only when the sequence completes, so IsBackingOut stays true for those
            // 0.1 s and blocks new punches.
            sequence.AppendCallback(PlayStop);
        }
    }

    public void PlayStop()
    {
        IsBackingOut = false;
        IsPunched = false;
		IsHited = false;
        bUsedTrigger = false;
    }

    /// <summary>
    /// 待机动画
    /// </summary>
    public void PlayMotionStart(float fDelay)
    {
        DOTween.Kill(transform);
		// Idle bob: moves to MotionOff in 0.3 s and back, looping forever, starting after fDelay.
		transform.DOLocalMove(MotionOff, 0.3f)
			.SetEase(Ease.Linear)
			.SetLoops(-1, LoopType.Yoyo)
			.SetDelay(fDelay);
    }

    public void PlayMotionStop(float fDelay)
    {
        DOTween.Kill(transform);
		// fDelay is used as the duration of the move back to PunchOff.
		transform.DOLocalMove(PunchOff, fDelay);
    }

    /// <summary>
    /// 走射线检测攻击
    /// </summary>
    protected void doCalcWeaponFireHit(Vector3 StartTrace, Vector3 EndTrace, bool isFist)
    {
        bool bImpact = false;
        HitImpacts.Clear();

        if(isFist)
        {
            // Fists use CalcWeaponFire and other kinds CalcWeaponFire_UseBox. Both use the box
            // extents cached at activation and the owner's TRACE_BULLET mask.
            bImpact = WeaponHelper.CalcWeaponFire(StartTrace, EndTrace, ref HitImpacts, PunchExtents, MeleeComp.OwnerWeapon.TRACE_BULLET);
        }
        else
        {
            bImpact = WeaponHelper.CalcWeaponFire_UseBox(StartTrace, EndTrace, ref HitImpacts, PunchExtents, MeleeComp.OwnerWeapon.TRACE_BULLET);
        }

        for(int i = 0; i < HitImpacts.Count; ++i)
        {
            WeaponHelper.TImpactInfo inImpact = HitImpacts[i];

            doProcessInstantHit(inImpact, 1);
        }
    }

    protected void doProcessInstantHit(WeaponHelper.TImpactInfo currImpact, int NumHits = 1)
    {
        // Impacts with no component or target, or arriving while no punch is active, are dropped.
        if(null != currImpact.HitComponent && null != currImpact.HitTarget)
        {
            if(IsPunched)
            {
                doProcessHit(currImpact.HitTarget, currImpact.HitLocation, currImpact.HitNormal, currImpact.HitRayDir, IsMelee_Ranged);
            }
        }
    }

    protected void OnTriggerEnter(Collider collider)
	{
		// Acts only in trigger mode and only during the outward phase.
		if( !bUsedTrigger || !IsPunched || IsBackingOut )
		{
			return;
		}

        doProcessHit(collider.GetComponentInParent<AActor>(), IsMelee_Ranged);
	}

	protected void OnTriggerStay(Collider collider)
	{
		var isMeleeRanged = IsMelee_Ranged;
		if(!isMeleeRanged)
		{//only for M_ranged
			return;
		}

        // After its first hit, ranged melee keeps striking overlapping targets at most once every
        // 0.25 s until PlayStop clears IsHited. hitedTime is shared with doProcessHit.
        if(!IsHited || hitedTime > Time.time)
        {
            return;
        }
        hitedTime = Time.time + 0.25f;

        doProcessHit(collider.GetComponentInParent<AActor>(), isMeleeRanged);
	}

    protected void doProcessHit(AActor HitTarget, bool isMelee_Ranged)
    {
        if(null == HitTarget || !HitTarget.IsProjectileTarget)
        {
            return;
        }

        TProjectileData punchData = PunchData;
        // Without an active punch, ranged melee uses the projectile component's data instead of
        // the punch copy.
        if(isMelee_Ranged && !IsPunched)
        {
            punchData = ProjectileComp.ProjData;
        }

        // 穿透
        var teamNumber = MeleeComp.OwnerWeapon.Instigator.TeamID;
        if(HitTarget.IsSameTeam(teamNumber))
        {
            return;
        }
        // With wall piercing set, world geometry is passed through without a hit.
        if(HitTarget.IsWorldGeometry && punchData.bShouldPiercedWall)
        {
            return;
        }

        Vector3 HitPos = HitTarget.Location;
        Vector3 HitDir = HitPos - PunchPos;
        Vector3 HitNor = HitDir.normalized;
        Vector3 HitRayDir = HitNor;
        RaycastHit HitInfo;
        // Refines the contact with a ray of at most 2 units from the part toward the target's
        // location. If the ray misses, the target's location and the direct direction are used;
        // the ray direction passed on stays the direct one either way.
        bool bHit = (Physics.Raycast(PunchPos, HitNor, out HitInfo, 2.0f, MeleeComp.OwnerWeapon.TRACE_BULLET));
        if(bHit)
        {
            HitNor = HitInfo.normal;
            HitPos = HitInfo.point;
        }

        doProcessHit(HitTarget, HitPos, HitNor, HitRayDir, isMelee_Ranged);
    }

    protected void doProcessHit(AActor HitTarget, Vector3 HitPos, Vector3 HitNormal, Vector3 HitDir, bool isMelee_Ranged)
    {
        if(null == HitTarget || !HitTarget.IsProjectileTarget)
        {
            return;
        }

        TProjectileData punchData = PunchData;
        if(isMelee_Ranged && !IsPunched)
        {
            punchData = ProjectileComp.ProjData;
        }

        // 穿透
        var teamNumber = MeleeComp.OwnerWeapon.Instigator.TeamID;
        if(HitTarget.IsSameTeam(teamNumber))
        {
            return;
        }
        if(HitTarget.IsWorldGeometry && punchData.bShouldPiercedWall)
        {
            return;
        }

		// Marks the hit so the sweep stops for this punch and OnTriggerStay may start repeating.
		IsHited = true;
        hitedTime = Time.time + 0.25f;
		MeleeComp.ProcessHit(punchData, HitTarget, HitPos, HitNormal, HitDir);

        // Glodens projectiles never end the punch on a hit.
        if(ProjectileHelper.IsGlodens((int)punchData.PrefabBullet))
        {
            return;
        }

		if(!HitTarget.IsWorldGeometry)
		{
			// The punch returns after striking its locked target, or without bShouldThrough on a
			// trajectory that is neither the default nor AROUND. Otherwise it keeps going and may
			// hit more targets.
			if( LockedTarget == HitTarget || ( !punchData.bShouldThrough && ( default(EWEAPON_TRAJECTORY) != punchData.Trajectory && EWEAPON_TRAJECTORY.AROUND != punchData.Trajectory ) ) )
			{
				PlayOut();
				return;
			}
		}
    }
}//Muzzle_Melee
