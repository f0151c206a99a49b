/*
 * Walks the robot toward a random waypoint. Activation picks a waypoint once and keeps it across
 * reactivations, plans a path from the robot's location, and queues a path-following subgoal. A
 * null path, or one with fewer than two points, fails the goal.
 */
using System.Collections.Generic;
using UnityEngine;



public class AIGoal_Explore : AIGoal_Composite
{
    protected WayPoint currNavPos;

    public AIGoal_Explore(AIPlayer aPlayer)
        : base(aPlayer, 2)
    {
    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;

        RemoveAllSubgoals();

        if (null == currNavPos)
        {
            currNavPos = WayPoint.FindRandomWayPoint(currNavPos);
        }

        List<Vector3> navPath = NavigationManager.Instance.FindBestPath(Instigator.Location, currNavPos.transform.position);
        if ((null != navPath) && (1 < navPath.Count))
        {
            PushSubgoal(new AIGoal_FollowPath(Instigator, navPath));
        }
        else
        {
            eStatus = E_STATE.Failed;
        }
    }

    public override E_STATE Process()
    {
        activateIfInactive();
        eStatus = ProcessSubgoals();

        return eStatus;
    }
}
