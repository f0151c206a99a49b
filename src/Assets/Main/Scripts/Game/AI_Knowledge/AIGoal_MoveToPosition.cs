/*
 * Moves the robot to a fixed point by planning a path from its current location on activation and
 * queuing a path-following subgoal; a null or empty path fails the goal.
 */
using System.Collections.Generic;
using UnityEngine;



public class AIGoal_MoveToPosition : AIGoal_Composite
{
    protected Vector3 destPos;

    public AIGoal_MoveToPosition(AIPlayer aCtl, Vector3 tarPos)
        : base(aCtl, 11)
    {
        destPos = tarPos;
    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;

        RemoveAllSubgoals();

        List<Vector3> navPath = NavigationManager.Instance.FindBestPath(Instigator.Location, destPos);
        if ((null != navPath) && (0 < navPath.Count))
        {
            PushSubgoal(new AIGoal_FollowPath(Instigator, navPath));
        }
        else
        {
            eStatus = E_STATE.Failed;
        }
    }
}
