/*
 * Top-level goal of type -1 that owns a list of evaluators and a stack of subgoals. Evaluator asks
 * each evaluator for a rating and hands the goal to the highest strictly positive score, keeping
 * the earlier one on ties. If every rating is zero or less, nothing changes. When the front
 * subgoal reports Completed or Failed, Process sets the thinker back to Inactive, so it
 * reactivates on the next call instead of finishing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AIGoal_Thinker : AIGoal_Composite
{
    //-----------------------------------------
    public AIGoal_Thinker(AIPlayer aCtl)
        : base(aCtl, -1)
    {
        EvalList = new List<AIEval_Base>();
    }
    //-----------------------------------------
    public List<AIEval_Base> EvalList
    {
        get;
        protected set;
    }
    //-----------------------------------------
    public Boolean IsNotPresent(int gType)
    {
        if (subGoals.Count > 0)
        {
            // Only the front subgoal's type is compared; an empty stack counts as not present.
            return (subGoals[0].Type != gType);
        }

        return (true);
    }
    //-----------------------------------------
    public void Evaluator()
    {
        AIEval_Base newGoal = null;
        Double currBias = 0.0;

        int cnt = EvalList.Count;
        for (int i = 0; i < cnt; ++i)
        {
            AIEval_Base aBase = EvalList[i];
            double BiasRet = aBase.CalculateRating(Instigator);
            if (BiasRet > currBias)
            {
                currBias = BiasRet;
                newGoal = aBase;
            }
        }

        if (null != newGoal)
        {
            newGoal.GiveGoal(Instigator);
        }
    }
    //-----------------------------------------
    public override AIGoal_Base.E_STATE Process()
    {
        activateIfInactive();

        E_STATE retStates = ProcessSubgoals();
        if (retStates == E_STATE.Completed || retStates == E_STATE.Failed)
        {
            eStatus = E_STATE.Inactive;
        }

        return (eStatus);
    }
    //-----------------------------------------
    public override void Activate()
    {
        eStatus = E_STATE.Active;
    }
    //-----------------------------------------
};
