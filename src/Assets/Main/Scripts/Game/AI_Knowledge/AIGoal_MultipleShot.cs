/*
 * Holds the trigger for a burst. Activation checks the target, works out how long to fire, and
 * starts firing. Process stops firing and completes when the target becomes invalid or that time
 * has passed.
 */
using UnityEngine;

public class AIGoal_MultipleShot : AIGoal_FireShot
{
    public AIGoal_MultipleShot(AIPlayer aPlayer)
        : base(aPlayer, 13)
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
        // Charged weapons scale the interval by distance over fire range, with a floor of 0.3: at
        // 2 of 10 units the ratio is 0.3, and at 8 it is 0.8.
        if (aWeapon.FireComp.NeedChargedTime)
        {
            float dist = (aPawn.Location - tarTarget.Location).Size2D();
            float fireRange = aPawn.FireRange;

            float maxRatio = dist / fireRange;
            float minRatio = 0.3f;
            maxRatio = Mathf.Max(maxRatio, minRatio);

            fireInterval *= maxRatio;
        }
        else
        if (Instigator.ReasearchComp.HasGatlin || (fireInterval <= 0.3f))
        {
            // Using GatlinGun and Shotgun pick up.
            // Ammo count!
            fireInterval *= aWeapon.AmmosComp.TotalRemainingAmmoForHUD;
        }

        aPawn.StartFire();
        Time_FireTaken = Time.time + fireInterval;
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
