/*
 * Activates a melee attack by queuing the same single-shot and dodge tactics that the bow goal
 * uses, on the robot's pawn.
 */
using UnityEngine;

public class AIGoal_AttackUseMelee : AIGoal_AttackTarget
{
    public AIGoal_AttackUseMelee(AIPlayer aPlayer)
        : base(aPlayer, 16)
    {
    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;

        doTactics_SingleShot(Instigator as AIRobot, Instigator.Pawn);
        doTactics_Dodge(Instigator as AIRobot, Instigator.Pawn);
    }
}
