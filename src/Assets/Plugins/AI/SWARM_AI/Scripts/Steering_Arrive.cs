using UnityEngine;

namespace SteeringBehaviour
{
    public class Steering_Arrive : Steering_Behaviour
    {
        // distance from target which I decelerate
        [SerializeField]
        protected float SlowRadius = 1f;

        // steering force
        public override Vector3 CalcVelocity( Vector3 inTargetPos )
        {
            float tLimitSpeed = MovementComp.ModifiedMaxSpeed;

            Vector3 tLocation = MovementComp.Location;
            Vector3 tDelta = inTargetPos - tLocation;
            Vector3 tHeading = tDelta.normalized;
            float tMaxStopDist = MovementComp.MaxStopDist;
            float tDist = tDelta.Size2D();

            //  if we are already there, dont go.
            if ( tDist <= tMaxStopDist )
            {
                tHeading = Vector3.zero;
            }
            else
            {
                // vel is always inverse for the force, this force gets added to the vel later 
                // vel - (-f) == vel + f
                tHeading *= tLimitSpeed;
                if ( tDist < SlowRadius )
                {
                    // Both bounds hold here (tDist > tMaxStopDist and tDist < SlowRadius), so the
                    // divisor is positive. The speed ramps linearly from 0 at tMaxStopDist to full
                    // at SlowRadius. For example, stop 0.5, radius 1 and dist 0.75 give a factor
                    // of 0.5.
                    tHeading *= ( tDist - tMaxStopDist ) / ( SlowRadius - tMaxStopDist );
                }
                // The force is desired velocity minus current velocity, so it brakes as well as
                // accelerates.
                tHeading = ( tHeading - MovementComp.Velocity ) * Weight;
            }

            return tHeading;
        }
    }
}
