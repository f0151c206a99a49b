using UnityEngine;
using System.Collections.Generic;

//! Character Movement Implement the Behavior Strategy (Steering Behavior)
public class SteeringMovementComponent : CharacterMovementComponent {

	//! Steering Behavior method of Summing
	public enum EMETHOD
	{
		WEIGHTED_AVERAGE = 0,
		PRIORITIZED,
	}
	/// <summary>
	/// Filled in Awake in GetComponentsInChildren order. Under PRIORITIZED, earlier entries take
	/// the force budget first.
	/// </summary>
	protected List<Steering_Behaviour> allBehaviours = new List<Steering_Behaviour>();

	[SerializeField]
	protected EMETHOD SummingMethod = EMETHOD.PRIORITIZED;

	//Current Movement's Steering is the target position; this is for easy of coding
	public Vector3 TargetPos { get; set;}
	
	//-------------------------------------------	
	public override void Awake()
	{
		base.Awake ();

		//Note: Steering behaviour must be a children of Steering Movement
		Steering_Behaviour[] allSteeringBehaviours = GetComponentsInChildren<Steering_Behaviour> ();
		foreach( Steering_Behaviour each in allSteeringBehaviours)
		{
			each.MovementComp = this;
			allBehaviours.Add(each);
		}		
	}

	protected override Vector3 doCalcVelocity( Vector3 inAccel, float deltaTime)
	{
		float currMaxSpeed = ModifiedMaxSpeed;

		// This is to break the Circular route pattern
		// only activate this when there is no desire to move
		if (inAccel.IsNearlyZero ()) {
			float alpha = 0.8f;
			currVelocity *= alpha;
		}

		//Accumutate all forces!
		currVelocity += inAccel / MaxMass;
		ClampedToMaxSizePrecise(ref currVelocity, currMaxSpeed);

		return currVelocity;
	}


  //----------------------------------------------------
	public override Vector3 CalculateForce( float deltaTime) {

		Vector3 finFrc = Vector3.zero;

		switch( SummingMethod)
		{
		case EMETHOD.WEIGHTED_AVERAGE:
			finFrc = CalculateWeightedSum();
			break;
		case EMETHOD.PRIORITIZED:
			finFrc = CalculatePrioritized();
			break;
		default:
			finFrc = Vector3.zero;
			break;
		}
    return finFrc;

	}

  /// <summary>
  /// Adds every enabled behaviour's output without weights or a cap. Clamping happens later in
  /// doCalcVelocity.
  /// </summary>
  public Vector3 CalculateWeightedSum()
	{
		Vector3 finSteeringFrc = Vector3.zero;
		foreach ( Steering_Behaviour each in allBehaviours ) {
			if(each.HasOn) {
				finSteeringFrc += each.CalcVelocity(TargetPos);
			}
		}

		return finSteeringFrc;
	}

  /// <summary>
  /// Stops at the first behaviour that finds the magnitude budget of 1 used up. Later behaviours
  /// are skipped.
  /// </summary>
  public Vector3 CalculatePrioritized()
	{
		Vector3 currSteeringForce = Vector3.zero;
		Vector3 finSteeringForce = Vector3.zero;
		foreach( Steering_Behaviour each in allBehaviours )
		{
			if (each.HasOn) {
				currSteeringForce = each.CalcVelocity(TargetPos);
				
				if(!AccumulateForce(ref finSteeringForce, currSteeringForce)){ return finSteeringForce; }
			}
		}
		
		return finSteeringForce;
	}
	
	
	public bool AccumulateForce(ref Vector3 RunningTot, Vector3 ForceToAdd)
	{
    // the total force can only go as high as the original value of MaxSteeringForce
    float MaximumMagnitude 	= 1.0f - RunningTot.magnitude;

    // If will exceeded, we're done and the caller should return the current value of RunningTot
    if (MaximumMagnitude <= 0.0f) {
      return false; //has to Trim
    }
    
    //the force should not exceed its maximum allowed magnitude
    float ForceMagnitude = ForceToAdd.magnitude;

    if( ForceMagnitude < MaximumMagnitude )
    {
      RunningTot = RunningTot + ForceToAdd;
    }
    else
    {
      ForceMagnitude = MaximumMagnitude;
      RunningTot = RunningTot + ForceToAdd.normalized * ForceMagnitude;
    }
    return true;
	}
}
