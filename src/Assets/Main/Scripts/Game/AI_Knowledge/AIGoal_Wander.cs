/*
 * Wanders around the robot's initial spot. Each activation picks a random direction, places a
 * point exactly the wander radius from that spot, and queues a move there. A failed move leads to
 * reactivation with a new point.
 */
using UnityEngine;

public class AIGoal_Wander : AIGoal_Composite
{
    protected float wanderRadius = 1.0f;

    public AIGoal_Wander(AIPlayer aPlayer, float fWR = 0.0f)
        : base(aPlayer, 3)
    {
        // A radius of zero or less falls back to the parameter's Wander_Radius.
        wanderRadius = (0.0f < fWR) ? fWR : Instigator.ParamPtr.Wander_Radius;

    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;

        RemoveAllSubgoals();

        // Calculate random-position to go.
        Vector2 circle = Random.insideUnitCircle;
        Vector3 randomPosition = new Vector3(circle.x, 0.0f, circle.y);
        randomPosition.Normalize();
        randomPosition *= wanderRadius;

        // Go to random-position.
        RemoveAllSubgoals();
        Vector3 destPos = Instigator.InitSpot + randomPosition;
        PushSubgoal(new AIGoal_MoveToPosition(Instigator, destPos));
    }

    public override E_STATE Process()
    {
        activateIfInactive();
        eStatus = ProcessSubgoals();
        reactivateIfFailed();

        return eStatus;
    }
}
