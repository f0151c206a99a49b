/*
 * Abstract base for steering behaviours. Each subclass computes a force for a target from the
 * state of the assigned MovementComp and scales it by Weight.
 */
using UnityEngine;

public abstract class Steering_Behaviour : MonoBehaviour
{
    // multiplier for force
    [SerializeField]
    protected float Weight = 1f;

    protected bool isOn = true;

    public bool HasOn
    {
        get { return isOn; }
        set { isOn = value; }
    }

    // get velocity
    public abstract Vector3 CalcVelocity( Vector3 inTargetPos );

    public SteeringMovementComponent MovementComp
    {
        get;
        set;
    }
}
