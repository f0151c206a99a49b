/*
 * Waits a fixed delay. Activation stores the current time plus the delay as a deadline, and
 * Process completes once game time reaches that deadline.
 */
using UnityEngine;

/// <summary>
/// Delay
/// </summary>
public class AIGoal_WaitTime : AIGoal_Base
{
    protected float DelayTime;
    protected float ElapseTime;

    public AIGoal_WaitTime(AIPlayer aCtl, float aDelay)
        : base(aCtl, 0)
    {
        DelayTime = aDelay;
    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;

        // Reactivating the goal restarts the deadline from the current time.
        ElapseTime = Time.time + DelayTime;
    }

    public override E_STATE Process()
    {
        activateIfInactive();

        if (Time.time >= ElapseTime)
        {
            eStatus = E_STATE.Completed;
        }

        return eStatus;
    }

    public override void Terminate()
    {
    }
}
