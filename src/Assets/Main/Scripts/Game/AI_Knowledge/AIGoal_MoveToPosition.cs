using System.Collections.Generic;
using UnityEngine;



public class AIGoal_MoveToPosition : AIGoal_Composite
{
    protected Vector3 destPos;

    public AIGoal_MoveToPosition(AIPlayer aCtl, Vector3 dp)
        : base(aCtl, 11)
    {
        destPos = dp;
    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;

        RemoveAllSubgoals();

        List<Vector3> nnPath = NavigationManager.Instance.FindBestPath(Instigator.Location, destPos);
        if ((null != nnPath) && (0 < nnPath.Count))
        {
            PushSubgoal(new AIGoal_FollowPath(Instigator, nnPath));
        }
        else
        {
            eStatus = E_STATE.Failed;
        }
    }
}
