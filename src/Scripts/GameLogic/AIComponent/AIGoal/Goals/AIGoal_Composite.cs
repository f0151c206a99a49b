/*
 * Goal that runs a list of subgoals and only ever processes the front one. PushSubgoal inserts at
 * the front so the new goal runs next, while QueueSubgoal appends behind the existing ones.
 * ProcessSubgoals terminates and drops finished or failed front entries, then runs the new front.
 * It reports Active when that front has just completed but others remain, and Completed when the
 * list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AIGoal_Composite : AIGoal_Base
{

    protected List<AIGoal_Base> subGoals = new List<AIGoal_Base>();
    //-----------------------------------------
    public AIGoal_Composite(AIPlayer aCtl, int aType)
        : base(aCtl, aType)
    {
    }
    //-----------------------------------------
    override public void PushSubgoal(AIGoal_Base sub)
    {
        subGoals.Insert(0, sub);
    }
    //-----------------------------------------
    public override void Terminate()
    {
        RemoveAllSubgoals();
    }
    //-----------------------------------------
    public void QueueSubgoal(AIGoal_Base sub)
    {
        subGoals.Add(sub);
    }
    //-----------------------------------------
    public override AIGoal_Base.E_STATE Process()
    {
        activateIfInactive();

        eStatus = ProcessSubgoals();

        reactivateIfFailed();

        return (eStatus);
    }
    //-----------------------------------------
    public E_STATE ProcessSubgoals()
    {
        while (subGoals.Count > 0 && (subGoals[0].IsCompleted || subGoals[0].HasFailed))
        {
            subGoals[0].Terminate();
            subGoals.RemoveAt(0);
        }

        if (subGoals.Count > 0)
        {
            E_STATE eStateRet = subGoals[0].Process();
            // With [A, B], A returning Completed yields Active; A is removed on the next call and
            // B runs.
            if (eStateRet == E_STATE.Completed && subGoals.Count > 1)
            {
                return (E_STATE.Active);
            }

            return (eStateRet);
        }

        return (E_STATE.Completed);
    }
    //-----------------------------------------
    public void RemoveAllSubgoals()
    {
        int cnt = subGoals.Count;
        for (int i = 0; i < cnt; ++i)
        {
            subGoals[i].Terminate();
        }

        subGoals.Clear();
    }
    //-----------------------------------------
}
