/*
 * Starts a bow attack by queuing a single-shot tactic and then a dodge tactic on the robot's pawn
 * each time the goal activates.
 */
using UnityEngine;

public class AIGoal_AttackUseBow : AIGoal_AttackTarget
{
    public AIGoal_AttackUseBow(AIPlayer aPlayer)
        : base(aPlayer, 14)
    {
    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;

        doTactics_SingleShot(Instigator as AIRobot, Instigator.Pawn);
        doTactics_Dodge(Instigator as AIRobot, Instigator.Pawn);
    }
}
