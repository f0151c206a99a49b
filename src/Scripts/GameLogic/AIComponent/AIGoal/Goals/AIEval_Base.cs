/*
 * Abstract evaluator: CalculateRating scores a goal for a player, and AIGoal_Thinker.Evaluator
 * calls GiveGoal on the best scorer.
 */
using UnityEngine;

public abstract class AIEval_Base
{
    //-------------------------------------------------
    public AIEval_Base(float aBias)
    {
        desiredBias = aBias;
    }
    //-------------------------------------------------
    public abstract float CalculateRating(AIPlayer aRobot);
    public abstract void GiveGoal(AIPlayer aRobot);
    //-------------------------------------------------
    protected float desiredBias;
}
