/*
 * Fires one shot at the locked target. Activation validates the target, sets how long the fire
 * lasts, starts firing, and, for trace missiles or long-range research, aims the projectile's
 * landing point. Process stops fire when the target is lost or the time is up.
 */
using UnityEngine;

public class AIGoal_SingleShot : AIGoal_FireShot
{
    public AIGoal_SingleShot(AIPlayer aPlayer)
        : base(aPlayer, 12)
    {
    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;

        Robot_Analyzer aAnalyzer = Instigator.AnalyzerPtr;
        AAgent tarTarget = aAnalyzer.LockedTarget;
        AAgent aPawn = Instigator.Pawn;
        if (false == isValidTarget(aPawn, tarTarget))
        {
            eStatus = E_STATE.Completed;
            return;
        }

        Weapon aWeapon = aPawn.CurrWeapon;
        float fireInterval = aPawn.FireInterval;
        // Charged weapons fire for a share of the interval equal to distance over fire range, at
        // least 30%: 3 of 10 units gives 0.3, and 6 gives 0.6.
        if (aWeapon.FireComp.NeedChargedTime)
        {
            float dist = (aPawn.Location - tarTarget.Location).Size2D();
            float fireRange = aPawn.FireRange;

            float maxRatio = dist / fireRange;
            float minRatio = 0.3f;
            maxRatio = Mathf.Max(maxRatio, minRatio);

            fireInterval *= maxRatio;
        }

        aPawn.StartFire();
        Time_FireTaken = Time.time + fireInterval;
        // To support the bow.
        if (ProjectileHelper.IsTraceMissile((int)aWeapon.ProjectileComp.ProjData.PrefabBullet) ||
            Instigator.ReasearchComp.HasLongRange)
        {
            // The landing point is set after StartFire and only for these projectiles; the base
            // clamps it to the pawn's fire range.
            base.setMissileLandedPoint(aPawn, tarTarget);
        }
    }

    public override E_STATE Process()
    {
        activateIfInactive();

        Robot_Analyzer aAnalyzer = Instigator.AnalyzerPtr;
        AAgent tarTarget = aAnalyzer.LockedTarget;
        AAgent aPawn = Instigator.Pawn;
        if (false == isValidTarget(aPawn, tarTarget))
        {
            aPawn.StopFire(false);
            eStatus = E_STATE.Completed;
        }
        else
        if (Time_FireTaken <= Time.time)
        {
            aPawn.StopFire(false);
            eStatus = E_STATE.Completed;
        }

        return eStatus;
    }
}
