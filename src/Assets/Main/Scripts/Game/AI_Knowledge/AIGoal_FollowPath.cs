/*
 * Walks a path one point at a time. Each activation takes the first point off the list and queues
 * an edge-traversal subgoal for it, flagging the final point. When that subgoal completes and
 * points remain, Process activates again for the next point.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIGoal_FollowPath : AIGoal_Composite
{
    protected List<Vector3> followPath;

    public AIGoal_FollowPath(AIPlayer aCtl, List<Vector3> navPath)
        : base(aCtl, 9)
    {
        followPath = navPath;
    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;

        Vector3 destPos = followPath[0];
        followPath.RemoveAt(0);

        PushSubgoal(new AIGoal_TraverseEdge(Instigator, destPos, 0 == followPath.Count));
    }

    public override E_STATE Process()
    {
        activateIfInactive();
        eStatus = ProcessSubgoals();
        if ((E_STATE.Completed == eStatus) && (followPath.Count > 0))
        {
            Activate();
        }

        return eStatus;
    }
}
