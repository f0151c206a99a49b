/*
 * Fires bow arrows whose strength depends on how long the shot was held. StartFire records the
 * start time. StopFire turns the held time into a fire factor, fires the main volley and queues
 * one extra arrow per FireMultipleCount. UpdateComponent releases the queued arrows when they fall
 * due. The shot values live in shared fields (realFireFactor, realDmgFactor, realPullBow_Vec,
 * FireSpread), which the doFire_ helpers read. Callers set these fields before a shot and reset or
 * restore them afterwards. With the long-range modifier, arrows are dropped onto LandedPoint
 * instead of being aimed from the muzzle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WeaponFire_Bows : WeaponFireComponent
{
    protected WeaponProjectileComponent ProjectileComp = null;
    protected WeaponModifierComponent ModifierComp = null;
    protected WeaponRE_PullBow PullBowComp = null;
    /// <summary>
    /// Per-shot values read by the doFire_ helpers; they hold meaningful values only while a shot
    /// is being fired.
    /// </summary>
    protected Vector3 realPullBow_Vec = Vector3.zero;
    protected float realFireFactor = 1f;
    protected float realDmgFactor = 1f;
    protected float fireBeginTime = 0f;
    [SerializeField]
    protected float ThrowUp = 3f;
    /// <summary>
    /// Snapshot of one queued follow-up arrow: the time it becomes due plus the fire, damage,
    /// spread and pull values it must be fired with.
    /// </summary>
    protected class TPendingArrow
    {
        public float NextTime = 0f;
        public float RealFactor = 0f;
        public float RealSpreeds = 0f;
        public float RealDmgFactor = 1f;
        public Vector3 RealPullBow = Vector3.zero;
    };
    /// <summary>
    /// Queued follow-up arrows, consumed from the front by doUpdatePendingFire.
    /// </summary>
    protected List<TPendingArrow> PendingArrows;
    /// <summary>
    /// Recycled TPendingArrow objects: entries come from New when queued and go back through Store
    /// once fired.
    /// </summary>
    protected ObjectPool<TPendingArrow> PendingCaches;
    /// <summary>
    /// Target for long-range arrows; it is zero until SetLandedPoint is called and is reset by
    /// StartFire and NotifyActivate.
    /// </summary>
    protected Vector3 LandedPoint = Vector3.zero;

    public override void InitializeComponent()
    {
        base.InitializeComponent();
        ProjectileComp = gameObject.GetComponent<WeaponProjectileComponent>();
        ModifierComp = gameObject.GetComponent<WeaponModifierComponent>();
        PullBowComp = gameObject.GetComponent<WeaponRE_PullBow>();
        PendingArrows = new List<TPendingArrow>();
        PendingCaches = new ObjectPool<TPendingArrow>(16);
        realPullBow_Vec = Vector3.zero;
        realFireFactor = 0f;
        realDmgFactor = 1f;
        fireBeginTime = 0f;
        LandedPoint = Vector3.zero;
    }

    public override void UpdateComponent(float deltaTime)
    {
        base.UpdateComponent(deltaTime);
        doUpdatePendingFire();
    }

    public override void NotifyActivate()
    {
        base.NotifyActivate();
        LandedPoint = Vector3.zero;
    }

    public void SetLandedPoint(Vector3 landPos)
    {
        LandedPoint = landPos;
    }

    public override void StartFire()
    {
        base.StartFire();
        fireBeginTime = Time.time;
        realFireFactor = 0f;
        realDmgFactor = 1f;
        realPullBow_Vec = Vector3.zero;
        LandedPoint = Vector3.zero;
    }

    /// <summary>
    /// Only a real release while firing shoots; a cancel goes straight to the base class.
    /// </summary>
    public override void StopFire(bool isCancel)
    {
        if (isPendingFire && !isCancel)
        {
            float currTime = Time.time;
            // Held time since StartFire; only a pull-bow component limits it to the fire interval,
            // otherwise the shot counts as fully drawn.
            float offsetTime = Mathf.Abs(currTime - fireBeginTime);
            float maxFireInterval = getCurrFireInterval();
            if (null != PullBowComp)
            {
                realPullBow_Vec = PullBowComp.PullBow_Vec;
                offsetTime = Mathf.Min(maxFireInterval, offsetTime);
            }
            else
            {
                realPullBow_Vec = Vector3.forward;
                offsetTime = maxFireInterval;
            }
            realDmgFactor = 1f;
            // Mathf.Lerp clamps, so the factor runs from 0.1 to 1; e.g. a 0.5 s hold with a 1 s
            // interval gives 0.55, and a boomerang then scales that to 0.385.
            realFireFactor = Mathf.Lerp(0.1f, 1f, offsetTime / maxFireInterval);
            if (ProjectileComp.ProjData.Trajectory == EWEAPON_TRAJECTORY.BOOMERANG)
            {
                realFireFactor *= 0.7f;
            }
            // FireSpread is overridden for this volley and restored at the end, so the component's
            // own spread is unaffected.
            float PrevFireSpread = FireSpread;
            float LongRangeOffsetTime = 0f;
            FireSpread = 0f;

            if (ModifierComp.HasLongRange)
            {
                FireSpread = 1f;
                LongRangeOffsetTime = 0.3f;
            }

            // The main volley uses the values just computed, with spread 0, or 1 under long range.
            FireAmmunition();

            if (0 < FireMultipleCount)
            {
                float FireMultipleOffsetTime = 0f;
                for (int i = 0; i < FireMultipleCount; ++i)
                {
                    TPendingArrow newPending = PendingCaches.New();
                    if (!ModifierComp.HasLongRange)
                    {
                        // The offset accumulates: for i = 0, 1, 2 it is 0, 0.05, 0.15, so later
                        // arrows come slightly sooner than multiples of FireMultipleTime; under
                        // long range the sign flips and they come slightly later.
                        FireMultipleOffsetTime += i * 0.05f;
                    }
                    else
                    {
                        FireMultipleOffsetTime -= i * 0.05f;
                    }
                    newPending.NextTime = currTime + ((i + 1) * FireMultipleTime - FireMultipleOffsetTime);
                    newPending.RealFactor = realFireFactor;
                    // Spread grows per extra arrow: 0.3, 0.6, ... normally, and 1.6, 2.2, ...
                    // under long range (base 1 plus 0.3 and 0.3 per step).
                    newPending.RealSpreeds = FireSpread + (i + 1) * 0.3f + (i + 1) * LongRangeOffsetTime;
                    newPending.RealPullBow = realPullBow_Vec;
                    // Each extra arrow deals less damage: 0.85, 0.65, 0.45 for i = 0, 1, 2.
                    newPending.RealDmgFactor = 1f - (0.15f + i * 0.2f);
                    PendingArrows.Add(newPending);
                }
            }

            // The queued arrows carry their own copies, so the shared values can be cleared now.
            realPullBow_Vec = Vector3.zero;
            realFireFactor = 0f;
            realDmgFactor = 1f;
            fireBeginTime = 0f;
            FireSpread = PrevFireSpread;
        }
        base.StopFire(isCancel);
    }

    /// <summary>
    /// Fires every queued arrow that is due, temporarily swapping its stored values into the shared
    /// fields the fire helpers read, then restores the previous values.
    /// </summary>
    protected void doUpdatePendingFire()
    {
        Vector3 PrevPullBow_Vec = this.realPullBow_Vec;
        float PrevDmgFactor = this.realDmgFactor;
        float PrevFireFactor = this.realFireFactor;
        float PrevFireSpread = this.FireSpread;
        float currTime = Time.time;
        // Only the front entry is checked, so an entry that is not yet due holds back everything
        // behind it until the next update.
        while (null != PendingArrows && 0 < PendingArrows.Count && currTime >= PendingArrows[0].NextTime)
		{
            TPendingArrow pendingArrow = PendingArrows[0];

            realFireFactor = pendingArrow.RealFactor;
            realPullBow_Vec = pendingArrow.RealPullBow;
            realDmgFactor = pendingArrow.RealDmgFactor;
            FireSpread = pendingArrow.RealSpreeds;

            FireAmmunition();

            PendingCaches.Store(pendingArrow);
            PendingArrows.RemoveAt(0);
        }
        FireSpread = PrevFireSpread;
        realFireFactor = PrevFireFactor;
        realDmgFactor = PrevDmgFactor;
        realPullBow_Vec = PrevPullBow_Vec;
    }

    /// <summary>
    /// With the sniper modifier, the active muzzles merge into one arrow from the first muzzle:
    /// with 3 muzzles damage is multiplied by 3 and the scale factor is 0.6, and muzzle effects
    /// still play on all 3. Otherwise each muzzle fires normally or as a long-range arrow.
    /// </summary>
    public override void doFireAmmunition()
    {
        int MuzzleCount = MuzzleActives.Count;
        if (ModifierComp.HasSniper)
        {
            float dmgFactor = MuzzleCount;
            float offFactor = MuzzleCount * 0.2f;
            int muzzleID = MuzzleActives[0];
            realDmgFactor *= dmgFactor;
            doFire_Normal(muzzleID, offFactor);
            for (int i = 0; i < MuzzleCount; ++i)
            {
                muzzleID = MuzzleActives[i];
                doPlayMuzzleEffect(muzzleID);
            }
        }
        else
        {
            for (int i = 0; i < MuzzleCount; ++i)
            {
                int muzzleID = MuzzleActives[i];
                if (ModifierComp.HasLongRange)
                {
                    doFire_LongArrows(muzzleID);
                }
                else
                {
                    doFire_Normal(muzzleID);
                }
                doPlayMuzzleEffect(muzzleID);
            }
        }
    }

    /// <summary>
    /// Converts the pull vector from the muzzle's local space to world space and adds it to the
    /// aim; without a muzzle transform the aim is returned unchanged.
    /// </summary>
    public Vector3 GetAdjustedPullRotate(int idx, Vector3 BaseAim, Vector3 PullBow_Vec)
    {
        Transform muzTransform = GetMuzzleTransform(idx);
        if (null != muzTransform)
        {
            Vector3 pullDir = muzTransform.TransformDirection(PullBow_Vec);
            return BaseAim + pullDir;
        }
        else
        {
            return BaseAim;
        }
    }

    /// <summary>
    /// Fires one arrow from every active muzzle and plays each muzzle effect; unlike the per-muzzle
    /// overload, it applies throw-up without checking the gravity flag.
    /// </summary>
    protected void doFire_Normal()
    {
        for (int i = 0; i < MuzzleActives.Count; ++i)
        {
            int muzzleID = MuzzleActives[i];
            Vector3 StartTrace = GetAimStartTrace(muzzleID);
            Quaternion newRot = Quaternion.identity;
            AProjectile bullet = ProjectileComp.SpawnProjectile(StartTrace + Vector3.up * 0.2f, newRot);
            if (null != bullet)
            {
                Vector3 Aim = GetAimRotate(muzzleID, true);
                Vector3 adjustedPullRotate = GetAdjustedPullRotate(muzzleID, Aim, realPullBow_Vec);
                float AimOffset = GetAimOffset(StartTrace);

                float maxDist = ProjectileComp.CalcTraceDist(AimOffset, realFireFactor);
                ProjectileComp.ProcessProjectileFire(muzzleID, bullet, adjustedPullRotate, maxDist, realFireFactor, realDmgFactor, 0f);
                if (null != bullet.MoveComp)
                {
                    bullet.MoveComp.SetThrowUp(ThrowUp * realFireFactor, -1f);
                }
            }
            doPlayMuzzleEffect(muzzleID);
        }
    }

    /// <summary>
    /// Fires one arrow from a single muzzle, 0.2 units above the aim start, using the shared fire,
    /// damage and pull values.
    /// </summary>
    protected void doFire_Normal(int muzzleID, float scaleFactor = 0f)
    {
        Vector3 StartTrace = GetAimStartTrace(muzzleID);
        Quaternion newRot = Quaternion.identity;
        AProjectile bullet = ProjectileComp.SpawnProjectile(StartTrace + Vector3.up * 0.2f, newRot);
        if (null != bullet)
        {
            Vector3 Aim = GetAimRotate(muzzleID, true);
            Vector3 adjustedPullRotate = GetAdjustedPullRotate(muzzleID, Aim, realPullBow_Vec);
            float AimOffset = GetAimOffset(StartTrace);

            float maxDist = ProjectileComp.CalcTraceDist(AimOffset, realFireFactor);
            ProjectileComp.ProcessProjectileFire(muzzleID, bullet, adjustedPullRotate, maxDist, realFireFactor, realDmgFactor, scaleFactor);
            // Throw-up applies only to gravity arrows and scales with draw, e.g. ThrowUp 3 at
            // factor 0.55 gives 1.65.
            if (null != bullet.MoveComp && bullet.BaseData.bShouldApplyGravity)
            {
                bullet.MoveComp.SetThrowUp(ThrowUp * realFireFactor, -1f);
            }
        }
    }

    /// <summary>
    /// Drops an arrow onto a spread point around LandedPoint from 5 units above the muzzle, with
    /// speed tied to the distance.
    /// </summary>
    protected void doFire_LongArrows(int muzzleID)
    {
        Vector3 StartTrace = GetAimStartTrace(muzzleID) + Vector3.up * 5f;
        Quaternion newRot = Quaternion.identity;
        AProjectile bullet = ProjectileComp.SpawnProjectile(StartTrace, newRot);
        if (null != bullet)
        {
            float orgDist = ProjectileComp.CalcTraceDist(0f, realFireFactor);
            // FireSpread sets how far the landing point may scatter, so queued long-range arrows
            // scatter wider than the main one.
            Vector3 finalPos = MathUtility.RandomSpreadPoint(LandedPoint, FireSpread, 1.5f);
            Vector3 Aim = finalPos - StartTrace;
            // The distance passed on is the Size2D of the vector to the landing point, replacing
            // the computed trace distance.
            orgDist = Aim.Size2D();
            ProjectileComp.ProcessProjectileFire(muzzleID, bullet, Aim.normalized, orgDist, realFireFactor, realDmgFactor, 0f);
            if (null != bullet.MoveComp)
            {
                // Speed is 2.5 times the distance, e.g. 20 units gives 50, so near and far arrows
                // land in similar time.
                float flySpeed = orgDist * 2.5f;
                bullet.MoveComp.SetMoveSpeed(flySpeed, flySpeed);
            }
        }
    }
}
