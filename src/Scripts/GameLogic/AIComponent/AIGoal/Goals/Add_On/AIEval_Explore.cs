/*
 * Rates exploring at 0.7 times desiredBias while the pawn lives and the analyzer has no target;
 * when chosen, it clears the thinker and pushes an explore goal unless a type 2 goal is in front.
 */
using UnityEngine;

public class AIEval_Explore : AIEval_Base
{
    public AIEval_Explore(float aBias)
        : base(aBias)
    {
    }

    //---------------------------------------------------------------
    public override float CalculateRating(AIPlayer aPlayer)
    {
        AAgent agent = aPlayer.Pawn;

        float bias = 0.0f;
        if (null != agent && agent.IsAlive)
        {
            Robot_Analyzer RA = aPlayer.AnalyzerPtr;
            if (false == RA.IsTargetPresent)
            {
                // Same fixed score as AIEval_Wander, so with equal desiredBias the earlier one in
                // the thinker's list wins.
                bias = 0.7f;
            }
        }

        return (desiredBias * bias);
    }

    public override void GiveGoal(AIPlayer aPlayer)
    {
        Robot_Thinker RT = aPlayer.ThinkerPtr;
        if (RT.IsNotPresent(2))
        {
            RT.RemoveAllSubgoals();
            RT.PushSubgoal(new AIGoal_Explore(aPlayer));
        }
    }
    //---------------------------------------------------------------
}
