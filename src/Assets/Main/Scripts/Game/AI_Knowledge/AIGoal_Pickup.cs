/*
 * Sends the robot to a pickup by queuing a move to the pickup's location on activation, then
 * running that subgoal until it ends.
 */
using UnityEngine;

public class AIGoal_Pickup : AIGoal_Composite
{
    protected APickup TargetPickup;

    public AIGoal_Pickup(AIPlayer aPlayer, APickup aPickup)
        : base(aPlayer, 4)
    {
        TargetPickup = aPickup;
    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;

        RemoveAllSubgoals();

        PushSubgoal(new AIGoal_MoveToPosition(Instigator, TargetPickup.Location));
    }

    public override E_STATE Process()
    {
        activateIfInactive();
        eStatus = ProcessSubgoals();

        return eStatus;
    }
}
