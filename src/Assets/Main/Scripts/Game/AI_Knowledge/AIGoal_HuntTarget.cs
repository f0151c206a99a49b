/*
 * Positions the pawn against the locked target according to the current weapon's ranges. On
 * activation it compares the flat distance with the minimum fire range plus the target's collision
 * extent. Too close queues a retreat, beyond fire range queues a chase, and anywhere in between
 * completes at once. Process keeps running the subgoal but reports completion as soon as the
 * weapon can aim at the target, or when no target remains.
 */
using UnityEngine;

public class AIGoal_HuntTarget : AIGoal_Composite
{
    public AIGoal_HuntTarget(AIPlayer aPlayer)
        : base(aPlayer, 6)
    {
    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;

        RemoveAllSubgoals();
        Robot_Analyzer aAnalyzer = Instigator.AnalyzerPtr;
        
        bool findMovePoint = false;
        if (aAnalyzer.IsTargetPresent)
        {
            Vector3 lockedPos = aAnalyzer.LockedTarget.Location;
            AAgent aPawn = Instigator.Pawn;
            Weapon aWeapon = aPawn.CurrWeapon;

            Vector3 dir = lockedPos - aPawn.Location;
            float dist = dir.Size2D();

            float minRange = aWeapon.MinFireRange;
            float maxRange = aWeapon.FireRange;

            // For example, a minimum range of 2 and a target extent of 0.5 give 2.5, so at
            // distance 1 the retreat distance starts at 1.5.
            float comRange = minRange + aAnalyzer.LockedTarget.GetCollisionExtents().x;
            if (dist < comRange)
            {
                // Backoff
                Vector3 arrivePos = aPawn.Location;

                float backDist = (comRange - dist);
                float activeDist = backDist;

                findMovePoint = true;

                // The retreat distance depends on the weapon: melee uses at least 1, charged
                // weapons use 70% of fire range, shotgun research uses at least 2, and all others
                // use half the fire range.
                if (aWeapon.IsMeleeWepaon)
                {
                    activeDist = (backDist < 1.0f) ? 1.0f : backDist;
                }
                else
                if (aWeapon.FireComp.NeedChargedTime)
                {
                    activeDist= maxRange * 0.7f;
                }
                else
                if (Instigator.ReasearchComp.HasShotgun)
                {
                    activeDist = Mathf.Max(backDist, 2.0f);
                }
                else
                {
                    activeDist =  maxRange * 0.5f;
                }

                // Tries backward, then right, then left, and stops at the first that yields a
                // position; only when none does, the robot wanders using that distance as its
                // radius.
                if (aPawn.CanStepBackward(ref arrivePos, activeDist) ||
                    aPawn.CanStepRight(ref arrivePos, activeDist) ||
                    aPawn.CanStepLeft(ref arrivePos, activeDist))
                {
                    PushSubgoal(new AIGoal_SeekToPos(Instigator, arrivePos));
                }
                else
                {
                    // I cannot move backward.
                    PushSubgoal(new AIGoal_Wander(Instigator, activeDist));
                }
            }
            else
            if (dist > maxRange)
            {
                // Chase
                findMovePoint = true;
                PushSubgoal(new AIGoal_MoveToPosition(Instigator, lockedPos));
            }
        }

        if (false == findMovePoint)
        {
            eStatus = E_STATE.Completed;
        }
    }

    public override E_STATE Process()
    {
        activateIfInactive();
        eStatus = ProcessSubgoals();

        bool isInFacing = true;
        Robot_Analyzer aAnalyzer = Instigator.AnalyzerPtr;
        if (aAnalyzer.IsTargetPresent)
        {
            AAgent aPawn = Instigator.Pawn;
            isInFacing = Instigator.Pawn.CheckWeaponAimTarget(aAnalyzer.LockedTarget, false);
        }
        if (isInFacing)
        {
            eStatus = E_STATE.Completed;
        }

        return eStatus;
    }

    public override void Terminate()
    {
        eStatus = E_STATE.Completed;
        RemoveAllSubgoals();
    }
}
