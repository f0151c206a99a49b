/*
 * Two steering behaviours that return a force equal to desired velocity minus current velocity,
 * scaled by Weight. Seek wants full ModifiedMaxSpeed toward the target and Separation wants it
 * away from the target. Both want zero velocity once the Size2D distance is within MaxStopDist.
 */
using UnityEngine;

namespace SteeringBehaviour
{
    public class Steering_Seek : Steering_Behaviour
    {
        // steering force
        public override Vector3 CalcVelocity( Vector3 inTargetPos )
        {
            var maxSpeed = MovementComp.ModifiedMaxSpeed;
            var loc = MovementComp.Location;
            var tdir = inTargetPos - loc;
            var dist = tdir.Size2D();

            var tHeading = ( ( inTargetPos - loc ).normalized * maxSpeed );
            if ( dist <= MovementComp.MaxStopDist )
            {
                tHeading = Vector3.zero;
            }
            // When the desired velocity is zero, this leaves only minus the current velocity, so
            // the force brakes the agent.
            tHeading = ( tHeading - MovementComp.Velocity ) * Weight;
            return tHeading;
        }
    }

    public class Steering_Separation : Steering_Behaviour
    {
        // steering force
        public override Vector3 CalcVelocity( Vector3 inTargetPos )
        {
            var maxSpeed = MovementComp.ModifiedMaxSpeed;
            var loc = MovementComp.Location;
            var tdir = inTargetPos - loc;
            var dist = tdir.Size2D();

            var tHeading = ( ( loc - inTargetPos ).normalized * maxSpeed );
            if ( dist <= MovementComp.MaxStopDist )
            {
                tHeading = Vector3.zero;
            }
            tHeading = ( tHeading - MovementComp.Velocity ) * Weight;
            return tHeading;
        }
    }
}
