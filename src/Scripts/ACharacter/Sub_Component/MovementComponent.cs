/*
 * Abstract base for moving a GameObject each frame through its RootComp transform. When they are
 * unassigned, Awake takes RootComp and the collider from the same object, and it copies a
 * Rigidbody's mass into MaxMass. UpdateComponent calls the subclass's UpdateMovement and then
 * UpdateTouch only while IsMoving is true. Subclasses set IsMoving and currVelocity. StopMove
 * resets both and fires OnNotify_MoveEnd once for each change from moving to stopped.
 */
using UnityEngine;


abstract public class MovementComponent : MonoBehaviour {

	public delegate void ENotify_MoveEvent(MovementComponent MoveComp);
	public ENotify_MoveEvent OnNotify_MoveStart;
	public ENotify_MoveEvent OnNotify_MoveEnd;

	//The lowest value at which an actor is considered to have reached their target destination
	[SerializeField]
	protected float StopDist = 0.01f;

	public Transform RootComp;
	protected Collider CollisionComp;

	public float  MaxMass = 10;
	public float  MaxMoveSpeed = 3;

	public float SpeedModifier;
	public Vector3 currVelocity = Vector3.zero;
	
	
	abstract public void MoveTowards( Vector3 inForce);
	abstract public void UpdateTouch(float deltaTime);
	abstract public void UpdateMovement(float deltaTime);

	//----------------------------------------------------
	public Vector3 Location		{  get { return RootComp.position; } }
	public float  MaxStopDist	
	{
		get { return StopDist; }
	}

	public Vector3 Velocity	{  get { return currVelocity; } }
	public bool   IsMoving		
	{  
		get; 
		protected set; 
	}
	/// <summary>
	/// With MaxMoveSpeed 3 and SpeedModifier 0.5 this gives 1.5; Awake sets the modifier back to 1.
	/// </summary>
	public float  ModifiedMaxSpeed		{ get { return (MaxMoveSpeed * SpeedModifier); } }

	//----------------------------------
	public Vector3 SideForward { get { return RootComp.forward; } }
	public Vector3 SideRight { get { return RootComp.right; } }

	//----------------------------------------------------
	public virtual void Awake () {SpeedModifier = 1;	IsMoving = false;

		if(null == RootComp) { RootComp = GetComponent<Transform>();}
		if(null == CollisionComp){ CollisionComp = GetComponent<Collider>(); }

		// if rigidbody, then we have mass and such
		Rigidbody GOrigid  = GetComponent<Rigidbody>();
		if (null != GOrigid)
		{	MaxMass = GOrigid.mass; }
	}

	//----------------------------------------------------
	//Called once per frame
	public void UpdateComponent(float deltaTime) { if(!IsMoving){return;}
		UpdateMovement (deltaTime);
		UpdateTouch (deltaTime);
	}
	
	//----------------------------------------------------
	//Movement Methods
	public void MoveToPosition( Vector3 inPos) { RootComp.position = inPos; }

	virtual public void StopMove() { bool wasMoving = IsMoving; IsMoving = false;  currVelocity = Vector3.zero;
		if (wasMoving != IsMoving && null != OnNotify_MoveEnd) { OnNotify_MoveEnd (this); }
	}

	protected virtual Vector3 doCalcVelocity(Vector3 inAccel, float deltaTime)
	{		
		float currMaxSpeed = ModifiedMaxSpeed;
		// Here the input is used directly as the velocity before capping, unlike the character
		// override, which scales it by speed.
		currVelocity = inAccel;
		
		ClampedToMaxSizePrecise(ref currVelocity, currMaxSpeed);
		return currVelocity;
	}
	
	public bool IsExceedingMaxSpeed(float MaxSpeed) {
		MaxSpeed = Mathf.Max(0.0f, MaxSpeed);
		float maxsize = MaxSpeed * MaxSpeed;
		
		// The 1% tolerance on the squared size, about 0.5% on speed, keeps a velocity sitting
		// right at the cap from counting as exceeding it.
		float tolerance = 1.01f;
		return (Vector3Extensions.SizeSquared2D(currVelocity) > maxsize * tolerance);
	}
	
	public void ClampedToMaxSizePrecise(ref Vector3 vel, float MaxSize)
	{
		vel = Vector3Extensions.ClampMaxSize2D(vel, MaxSize);
	}

	public float CalculateTimeToReachPosition(Vector3 destPos)
	{
		// Planar distance divided by speed: 6 units at speed 3 gives 2 seconds; a speed of zero
		// gives infinity, or NaN at zero distance, by float division.
		return Vector3Extensions.Size2D(destPos - Location) / ModifiedMaxSpeed;
	}
}
