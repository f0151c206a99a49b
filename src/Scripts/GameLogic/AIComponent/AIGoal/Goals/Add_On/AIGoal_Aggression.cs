/*
 * Attack goal of type 1 that builds its plan each time it activates. Activate clears old subgoals
 * and completes at once when there is no target or no weapon. With the target in shootable range,
 * it pushes a hunt goal when CheckWeaponAimTarget returns false, and otherwise an attack goal
 * chosen by weapon kind, with throws as the fallback. Out of range, it moves toward the sensed
 * target position. Process matches the composite's, so a failed subgoal makes this goal Inactive
 * and the next Process runs Activate again to rebuild the plan.
 */
using UnityEngine;
using System;

public class AIGoal_Aggression : AIGoal_Composite
{
    //-------------------------------------------------------
    public AIGoal_Aggression(AIPlayer aPlayer)
        : base(aPlayer, 1)
    {
    }
    //-------------------------------------------------------
    protected Boolean checkTargetIsLocalPlayer(AIRobot aRobot, AAgent aTarget)
    {
        AIController controller = aTarget.Controller;
        // True only when the target has a controller and that controller is locally controlled.
        if (null != controller && controller.IsLocalControll)
        {
            return (true);
        }

        return (false);
    }
    //-------------------------------------------------------
    public override void Activate()
    {
        eStatus = E_STATE.Active;
        RemoveAllSubgoals();

        Robot_Analyzer RA = Instigator.AnalyzerPtr;
        if (false == RA.IsTargetPresent || null == Instigator.Pawn.CurrWeapon)
        {
            eStatus = E_STATE.Completed;
            return;
        }

        AIRobot airobot = Instigator as AIRobot;

        AAgent LockedTarget = RA.LockedTarget;

        //-----------------------------------
        if (RA.IsTargetWithinShootable)
        {
            AAgent Hero = Instigator.Pawn;
            //----------------------------------
            // attack movement weapon
            bool updDir = Hero.CheckWeaponAimTarget(LockedTarget, false);
            if (false == updDir)
            {
                PushSubgoal(new AIGoal_HuntTarget(Instigator));
            }
            else if (WeaponHelper.IsWeaponBow(Hero.CurrWeapon))
            {
                PushSubgoal(new AIGoal_AttackUseBow(Instigator));
            }
            else if (WeaponHelper.IsWeaponGuns(Hero.CurrWeapon))
            {
                PushSubgoal(new AIGoal_AttackUseGuns(Instigator));
            }
            else if (WeaponHelper.IsWeaponMelee(Hero.CurrWeapon))
            {
                PushSubgoal(new AIGoal_AttackUseMelee(Instigator));
            }
            else
            {
                PushSubgoal(new AIGoal_AttackUseThrows(Instigator));
            }
        }
        else
        {
            // Robots only chase an out-of-range local player when they are VERY_HARD; an
            // instigator that is not an AIRobot chases only non-local targets.
            if (false == checkTargetIsLocalPlayer(airobot, LockedTarget) ||
                (null != airobot && airobot.IsAIVeryHard))
            {
                PushSubgoal(new AIGoal_MoveToPosition(Instigator, RA.TargetSensedPosition));
            }
        }
        //-----------------------------------
    }
    //-------------------------------------------------------
    public override E_STATE Process()
    {
        activateIfInactive();

        eStatus = ProcessSubgoals();

        reactivateIfFailed();

        return (eStatus);
    }
    //-------------------------------------------------------
    public override void Terminate()
    {
        // Marks the goal Completed as well as clearing it, so a later Process does not reactivate
        // it.
        eStatus = E_STATE.Completed;
        RemoveAllSubgoals();
    }
    //-------------------------------------------------------
};
