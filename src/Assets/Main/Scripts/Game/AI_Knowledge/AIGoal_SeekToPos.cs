/*
 * Steers the pawn straight toward a point without path planning. It completes once the pawn is
 * within 0.1 units on the flat plane or its time budget runs out, and Terminate stops movement.
 */
using UnityEngine;



public class AIGoal_SeekToPos : AIGoal_Base
{
    protected float timeToReachPos;
    protected float timeStart;
    protected Vector3 destPos = Vector3.zero;

    public AIGoal_SeekToPos(AIPlayer aPlayer, Vector3 tarPos)
        : base(aPlayer, 8)
    {
        destPos = tarPos;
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

        // Adds 0.1 seconds of slack to the estimate; without a move component the estimate is the
        // field's earlier value, which is zero on first use.
        float leaveLatency = 0.1f;
        timeToReachPos += leaveLatency;

        Vector3 dir = destPos - aPawn.Location;
        aPawn.MoveTowards(dir);
    }

    public override E_STATE Process()
    {
        activateIfInactive();

        float timeTaken = (Time.time - timeStart);

        if ((timeTaken >= timeToReachPos) ||
            (destPos - Instigator.Pawn.Location).SizeSquared2D() <= 0.01f)
        {
            eStatus = E_STATE.Completed;
        }

        return eStatus;
    }

    public override void Terminate()
    {
        Instigator.Pawn.StopMovement();
        eStatus = E_STATE.Completed;
    }
}
