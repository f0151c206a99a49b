/*
 * Base for the shooting goals. It holds the time at which a shot ends, checks whether the locked
 * target can be fired at right now, and, for soldiers, sets where a projectile should land.
 * Terminate stops the pawn's fire.
 */
using UnityEngine;

public abstract class AIGoal_FireShot : AIGoal_Base
{
    protected float Time_FireTaken;

    public AIGoal_FireShot(AIPlayer aPlayer, int aType)
        : base(aPlayer, aType)
    {
        Time_FireTaken = 0.0f;
    }

    /// <summary>
    /// Passes only when the analyzer has a target that is shootable, the agent can damage it and
    /// aim its weapon at it, and, unless the agent is not aiming, the target lies in its field of
    /// view.
    /// </summary>
    protected bool isValidTarget(AAgent aAgent, AAgent aTarget)
    {
        Robot_Analyzer aAnalyzer = Instigator.AnalyzerPtr;
        if (false == aAnalyzer.IsTargetPresent || false == aAnalyzer.IsTargetWithinShootable)
        {
            return false;
        }

        if (false == aAgent.IsDamageTarget(aTarget) || false == aAgent.CheckWeaponAimTarget(aTarget, false))
        {
            return false;
        }

        if (false == aAgent.NotAiming &&
            false == aAgent.CheckFOVAimTarget(aTarget))
        {
            return false;
        }

        return true;
    }

    protected void setMissileLandedPoint(AAgent aAgent/*Instigator*/, AAgent aTarget)
    {
        ASoldier aSoldier = aAgent as ASoldier;
        if ((null != aSoldier) && isValidTarget(aAgent, aTarget))
        {
            // To support the trace fire.
            Vector3 landedPos = aTarget.Location;
            // The landing point keeps the flat direction but is clamped to fire range: a target 8
            // units away with fire range 5 lands the point 5 units along that direction.
            Vector3 diffPos = landedPos - aAgent.Location;
            float diffSize = diffPos.Size2D();

            // Out range.
            diffSize = Mathf.Min(diffSize, aAgent.FireRange);
            landedPos = aAgent.Location + (diffPos.SafeNormal2D(0.001f) * diffSize);

            aSoldier.SetProjectileLandedPoint(landedPos);
        }
    }

    public override void Terminate()
    {
        Instigator.Pawn.StopFire(false);
        eStatus = E_STATE.Completed;
    }
}
