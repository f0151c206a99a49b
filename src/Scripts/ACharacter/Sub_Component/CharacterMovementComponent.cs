/*
 * Drives a character from a stored acceleration. MoveTowards records the acceleration and starts
 * movement, raising OnNotify_MoveStart only when a stopped character starts moving. Each
 * UpdateMovement turns the acceleration into a velocity capped at ModifiedMaxSpeed and moves
 * RootComp by velocity times deltaTime. StopMove clears the acceleration, then the base class
 * clears velocity and raises the end event.
 */
using UnityEngine;

public class CharacterMovementComponent : MovementComponent {

	[SerializeField]
	protected float BrakingDist = 0.3f;

  public Vector3 CurrAccel { get; set; }

	public override void Awake () {
		base.Awake ();
		CurrAccel = Vector3.zero;
	}

	//Input - can be called once per frame
	public override void MoveTowards( Vector3 inForce)
	{
		// Near-zero input is ignored, so it neither starts movement nor replaces the current
		// acceleration.
		if (!inForce.IsNearlyZero()) {
			bool wasMoving = IsMoving;
			IsMoving = true;
			CurrAccel = inForce;

			if (wasMoving != IsMoving && null != OnNotify_MoveStart) { OnNotify_MoveStart (this); }
		}
	}

	public override void StopMove() { CurrAccel = Vector3.zero;
		base.StopMove ();
	}

  public override void UpdateTouch( float deltaTime){}

  // called during UpdateControl, while IsMoving is true
  public override void UpdateMovement( float deltaTime )
	{
    Vector3 finForce = CalculateForce (deltaTime);
		if( !finForce.IsNearlyZero() )
		{      
			currVelocity = doCalcVelocity(finForce, deltaTime);
			if( !currVelocity.IsNearlyZero() )
			{
				Vector3 delta = doComputeMoveDelta(currVelocity, deltaTime);
				RootComp.Translate (delta);
			}
		}  
	}

  protected override Vector3 doCalcVelocity(Vector3 inAccel, float deltaTime)
	{
		float currMaxSpeed = ModifiedMaxSpeed;
		// Input acts as a fraction of top speed: MaxMoveSpeed 3, modifier 1 and input (0.5,0,0)
		// give (1.5,0,0) before the cap.
		currVelocity = inAccel * currMaxSpeed;
		
		ClampedToMaxSizePrecise(ref currVelocity, currMaxSpeed);
		return currVelocity;
	}

  protected virtual Vector3 doComputeMoveDelta(Vector3 inVel, float deltaTime) { 
		return (inVel * deltaTime); 
	}

  public virtual Vector3 CalculateForce( float deltaTime) {
		//kill acceleration
		if (!CurrAccel.IsZero () && 0.01f >= CurrAccel.SizeSquared2D ()) {
			// Acceleration whose SizeSquared2D is at most 0.01, about length 0.1, is zeroed, so
			// leftover input stops producing motion.
			CurrAccel = Vector3.zero;
		}
		return CurrAccel; 
	}
}
