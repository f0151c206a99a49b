/*
 * Rates attacking as desiredBias times the pawn's HealthRate when it is alive, armed and the
 * analyzer has a target, and zero otherwise; with bias 1 and HealthRate 0.6 the rating is 0.6.
 */
using UnityEngine;

public class AIEval_Aggression : AIEval_Base
{
    public AIEval_Aggression(float aBias)
        : base(aBias)
    {
    }

    //---------------------------------------------------------------
    public override float CalculateRating(AIPlayer aPlayer)
    {
        AAgent agent = aPlayer.Pawn;

        float bias = 0.0f;
        if (null != agent && agent.IsAlive && null != agent.CurrWeapon)
        {
            Robot_Analyzer RA = aPlayer.AnalyzerPtr;
            if (RA.IsTargetPresent)
            {
                bias = agent.HealthRate;
            }
        }

        return (desiredBias * bias);
    }

    public override void GiveGoal(AIPlayer aPlayer)
    {
        Robot_Thinker RT = aPlayer.ThinkerPtr;
        // Replaces the current plan only when the front subgoal is not already of type 1.
        if (RT.IsNotPresent(1))
        {
            RT.RemoveAllSubgoals();
            RT.PushSubgoal(new AIGoal_Aggression(aPlayer));
        }
    }
    //---------------------------------------------------------------
}
