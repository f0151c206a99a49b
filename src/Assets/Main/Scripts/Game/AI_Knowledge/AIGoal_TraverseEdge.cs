/*
 * Moves the pawn along one path edge by starting a straight move toward a point on activation.
 * Unlike the seek goal, running past the estimated time fails this goal, while getting within 0.1
 * units completes it. Terminate stops movement.
 */
using UnityEngine;



public class AIGoal_TraverseEdge : AIGoal_Base
{
    protected float timeToReachPos;
    protected float timeStart;
    protected bool bLastEdgeInPath;
    protected Vector3 destPos = Vector3.zero;

    public AIGoal_TraverseEdge(AIPlayer aCtl, Vector3 tarPos, bool LastEdge)
        : base(aCtl, 10)
    {
        destPos = tarPos;
        bLastEdgeInPath = LastEdge;
    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;
        timeStart = Time.time;

        AAgent aPawn = Instigator.Pawn;
        if (null != aPawn.MoveComp)
        {
            timeToReachPos = aPawn.MoveComp.CalculateTimeToReachPosition(destPos);
        }

        // Adds 0.1 seconds of slack over the move component's estimate; without a move component
        // the earlier value, zero by default, is used.
        float leaveLatency = 0.1f;
        timeToReachPos += leaveLatency;

        Vector3 dir = destPos - Instigator.Pawn.Location;
        Instigator.Pawn.MoveTowards(dir);
    }

    public override E_STATE Process()
    {
        activateIfInactive();

        float timeTaken = (Time.time - timeStart);

        if ((destPos - Instigator.Pawn.Location).SizeSquared2D() <= 0.01f)
        {
            eStatus = E_STATE.Completed;
        }
        else
        if (timeTaken > timeToReachPos)
        {
            eStatus = E_STATE.Failed;
        }
        return eStatus;
    }

    public override void Terminate()
    {
        Instigator.Pawn.StopMovement();
        eStatus = E_STATE.Completed;
    }
}
