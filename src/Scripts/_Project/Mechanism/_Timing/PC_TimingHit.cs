/*
 * Counts down the armed timer and at zero disarms it, so the owner processes a target-less touch
 * at its own location.
 */
using UnityEngine;

public class PC_TimingHit : PC_Timing
{
    protected override void doProcessTimed(float deltaTime)
    {
        TimeElapse -= deltaTime;
        if (0.0f >= TimeElapse)
        {
            HasActivate = false;
            Owner.ProcessTouch(null, Owner.Location, Vector3.zero, Vector3.zero);
        }
    }
}
