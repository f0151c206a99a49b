/*
 * Top-level goal for a robot that holds a list of evaluators and the current subgoals. Evaluator
 * asks each evaluator for a rating and lets the highest positive one give its goal. Process runs
 * the subgoals and sets the status back to inactive when they complete or fail.
 */
using System.Collections.Generic;
using UnityEngine;


public class Robot_Thinker : AIGoal_Composite
{
    public List<AIEval_Base> EvalList { get; protected set; }
    protected AIEval_Base CurrentEval;

    public Robot_Thinker(AIPlayer aCtl)
        : base(aCtl, -1)
    {
        EvalList = new List<AIEval_Base>();
        CurrentEval = null;
    }

    /// <summary>
    /// Checks only the front subgoal: returns true when there are no subgoals or when the front
    /// one's type differs from gType.
    /// </summary>
    public bool IsNotPresent(int gType)
    {
        if (0 < subGoals.Count)
        {
            return !(subGoals[0].Type == gType);
        }

        return true;
    }

    public void Evaluator()
    {
        AIEval_Base bestEval = null;
        // Because the search starts at zero, an evaluator rating zero or less is never chosen, and
        // if every evaluator does, no goal is given.
        double highestRating = 0.0;

        for (int i = EvalList.Count, ii = 0; ii < i; ++ii)
        {
            AIEval_Base curEval = EvalList[ii];
            double evalRating = curEval.CalculateRating(Instigator);
            if (evalRating > highestRating)
            {
                highestRating = evalRating;
                bestEval = curEval;
            }
        }

        if (null != bestEval)
        {
            bestEval.GiveGoal(Instigator);
        }
    }

    public override E_STATE Process()
    {
        activateIfInactive();
        E_STATE subgoalStatus = ProcessSubgoals();

        if ((E_STATE.Completed == subgoalStatus) ||
            (E_STATE.Failed == subgoalStatus))
        {
            eStatus = E_STATE.Inactive;
        }

        return eStatus;
    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;
    }
}
