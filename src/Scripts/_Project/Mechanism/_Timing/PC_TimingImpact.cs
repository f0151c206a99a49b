/*
 * Timer that, while armed, sweeps a box every SliceTime seconds and hits each non-teammate it
 * finds. When time runs out it disarms and reports a final touch at the owner's location.
 * SliceElapse starts at zero, so the first sweep runs on the first timed update. Subclasses can
 * replace the sweep or the expiry action.
 */
using System.Collections.Generic;
using UnityEngine;

public class PC_TimingImpact : PC_Timing
{
    protected float SliceElapse = 0.0f;
    protected List<WeaponHelper.TImpactInfo> collImpacts;
    [SerializeField]
    protected float SliceTime = 0.2f;

    public override void InitializeComponent(AProjectile aOwner)
    {
        base.InitializeComponent(aOwner);
        collImpacts = new List<WeaponHelper.TImpactInfo>();
    }

    public override void StartTimer()
    {
        base.StartTimer();
        SliceElapse = 0.0f;
    }

    protected override void doProcessTimed(float deltaTime)
    {
        TimeElapse -= deltaTime;
        SliceElapse -= deltaTime;

        // A SliceTime of zero or less turns off periodic sweeps, leaving only the expiry touch.
        if (0.0f < SliceTime)
        {
            if (0.0f >= SliceElapse)
            {
                doProcessSlice(deltaTime);
                SliceElapse = SliceTime;
            }
        }

        if (0.0f >= TimeElapse)
        {
            HasActivate = false;
            doProcessTouch(deltaTime);
        }
    }

    protected virtual void doProcessTouch(float deltaTime)
    {
        Owner.ProcessTouch(null, Owner.Location, Vector3.zero, Vector3.zero);
    }
    /// <summary>
    /// When the owner has a collision component, sweeps a box of its collision extents from its
    /// location one unit along its flattened facing. The list is cleared first so only this sweep's
    /// impacts are handled.
    /// </summary>
    protected virtual void doProcessSlice(float deltaTime)
    {
        #region Line Hit Check
        if (null != Owner.CollisionComp)
        {
            Vector3 source = Owner.Location;
            Vector3 target = source + Owner.SideForward.SafeNormal2D();
            Vector3 kCenter = Owner.GetCollisionCenter();
            Vector3 kExtents = Owner.GetCollisionExtents();

            collImpacts.Clear();
            WeaponHelper.CalcWeaponFire_UseBox(source, target, ref collImpacts, kExtents, BaseData.TRACE_BULLET);
            var cntHit = collImpacts.Count;
            for (int i = 0; i < cntHit; i++)
            {
                var currImpact = collImpacts[i];
                doProcessInstantHit(currImpact);
            }
        }
        #endregion
    }

    protected void doProcessInstantHit(WeaponHelper.TImpactInfo currImpact, int NumHits = 1)
    {
        // Only impacts with both a component and a target count, and teammates are skipped.
        if (null != currImpact.HitComponent && null != currImpact.HitTarget)
        {
            if (!currImpact.HitTarget.IsSameTeam(Owner.TeamID))
            {
                Owner.ProcessHit(currImpact.HitTarget, currImpact.HitLocation,
                    currImpact.HitNormal, currImpact.HitRayDir);
            }
        }
    }
}
