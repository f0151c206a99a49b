/*
 * Chooses a firing tactic on activation: a multiple-shot tactic if the research component reports
 * a gatling or shotgun, otherwise a single shot followed by a dodge.
 */
using UnityEngine;

public class AIGoal_AttackUseGuns : AIGoal_AttackTarget
{
    public AIGoal_AttackUseGuns(AIPlayer aPlayer)
        : base(aPlayer, 15)
    {
    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;

        if (Instigator.ReasearchComp.HasGatlin || Instigator.ReasearchComp.HasShotgun)
        {
            doTactics_MultipleShot(Instigator as AIRobot, Instigator.Pawn);
        }
        else
        {
            doTactics_SingleShot(Instigator as AIRobot, Instigator.Pawn);
            doTactics_Dodge(Instigator as AIRobot, Instigator.Pawn);
        }
    }
}
