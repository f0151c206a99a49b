/*
 * Makes the Targeted transform follow an anchor derived from the Connected transform, for position
 * and rotation separately, either snapping to it or trailing it through a damped spring.
 * Connect2Target must run first: it fills whichever of the pair is null with this transform and
 * freezes the initial offsets and last-seen states that the spring math reads. Each FixedUpdate
 * then steps the position spring axis by axis and the rotation spring on a quaternion
 * displacement, using the fixed timestep. Reset defers a re-seat of the position state to the next
 * FixedUpdate.
 */
using UnityEngine;
using System;



//-----------------------------------------------
//! Similar to IK, but different in the behavior
public class SpringComponent : MonoBehaviour {

  //! Position relation to the connect's frame
  public enum E_FREEZE
  {
    /// <summary>
    /// Chooses how Connect2Target freezes Targeted's starting offset; the anchor is
    /// frozenWorldlOffset plus Connected.TransformPoint(frozenLocalOffset).
    /// </summary>
    DONT_FIX_INITIAL_RELATIVE_POSITION	= 0,
    IN_WORLD_FRAME			= 1,
    IN_SOURCE_LOCAL_FRAME	= 2,
  }
  
  //! Motion Types - how does Target moves
  public enum E_MOTION
  {
    /// <summary>
    /// NONE leaves Targeted untouched, INSTANT snaps it to the anchor, and SPRING eases it there.
    /// </summary>
    NONE			= 0,
    SPRING			= 1,
    INSTANT		= 2,
  }
  
  //! Varible related to Target's Position Tweaks
  [Serializable]
  public class TweakPosition {
    
    public E_MOTION eMotion			= E_MOTION.SPRING;
    
    /// <summary>
    /// Both values go straight to MathUtility.DampedSpringGeneralSolution, with Frequency giving a
    /// separate value for each axis.
    /// </summary>
    public float dampingCriticality	= 1.0f;
    public Vector3 Frequency			= new Vector3 (4.0f, 4.0f, 4.0f);
    
    public bool applySpringInMovingReferenceFrame = true;
    public E_FREEZE fixRelativePositionAtStart 	= E_FREEZE.IN_WORLD_FRAME;
    
    /// <summary>
    /// The NonSerialized fields are runtime spring state rebuilt by Connect2Target or Reset, not
    /// inspector settings.
    /// </summary>
    [NonSerialized]
    public Vector3 frozenLocalOffset 		= Vector3.zero;
    [NonSerialized]
    public Vector3 frozenWorldlOffset		= Vector3.zero;
    [NonSerialized]
    public Vector3 springVelocity			= Vector3.zero; // spring velocity
    
    [NonSerialized]
    public Vector3 lastSourcePosition;	// the last one we saw.
    [NonSerialized]
    public Vector3 lastPosition;	// the last one we saw.
    
  }

  //! Varible related to target's Rotation Tweaks
  [Serializable]
  public class TweakRotation {
    
    public E_MOTION eMotion			= E_MOTION.SPRING;
    
    public float dampingCriticality	= 1.0f;
    public float Frequency			= 4.0f;
    
    public bool applySpringInMovingReferenceFrame = true;
    public bool fixRelativeOrientationAtStart 	  = true;
    
    //! inner variable
    [NonSerialized]
    public Quaternion frozenLocalOffset;		// rotational offset in source unit
    [NonSerialized]
    public Vector3 springVelocity			= Vector3.zero;	// spring velocity
    
    
    [NonSerialized]
    public Quaternion lastSourceRotation;		// last unspringed target unit -- camera rotation?
    [NonSerialized]
    public Quaternion lastRotation;			// last springed target unit (body)
  }

  /// <summary>
  /// Set by Reset and consumed by the next FixedUpdate.
  /// </summary>
  private bool resetOnNextUpdate;
  
  [SerializeField]
  protected TweakPosition tweakPoint = new TweakPosition();
  [SerializeField]
  protected TweakRotation tweakRot = new TweakRotation();
  
  public Transform Connected;
  public Transform Targeted;
  
  public void Cleanup(){ Connected = null; Targeted = null; }
  public void Connect2Target( Transform connect, Transform target)
  {
    Connected = connect; Targeted = target;
    
    if (Connected == null && Targeted == null) {
      Debug.LogWarning("SpringComponent: you need to set Connected and/or Targeted for the component to have any affect.");
      return;
    }
    // When only one transform is supplied, this GameObject's transform takes the other role.
    if (Connected == null) { Connected = transform; } else if (Targeted == null) { Targeted = transform; }   // the other one is this
    
    if( tweakPoint.fixRelativePositionAtStart == E_FREEZE.IN_WORLD_FRAME) {
      // Example: Targeted at (0,2,0) and Connected at origin give an offset of (0,2,0), which is
      // added to Connected's position on every step.
      tweakPoint.frozenWorldlOffset = Targeted.position - Connected.position;
      tweakPoint.lastSourcePosition = Targeted.position;
    }
    else if (tweakPoint.fixRelativePositionAtStart == E_FREEZE.IN_SOURCE_LOCAL_FRAME) {
      // Stores Targeted's position in Connected's local space, so the anchor moves, rotates and
      // scales with Connected.
      tweakPoint.frozenLocalOffset = Connected.InverseTransformPoint(Targeted.position);
      tweakPoint.lastSourcePosition = Targeted.position;
    }
    else{
      tweakPoint.frozenLocalOffset = Vector3.zero;
      tweakPoint.lastSourcePosition = Connected.position;
    }
    
    if(tweakRot.fixRelativeOrientationAtStart) {
      // Offset relative to Connected, so that Connected.rotation times this offset reproduces
      // Targeted's starting rotation.
      tweakRot.frozenLocalOffset = Quaternion.Inverse(Connected.rotation) * Targeted.rotation;
      tweakRot.lastSourceRotation = Targeted.rotation;
    }
    else
    {
      tweakRot.frozenLocalOffset = Quaternion.identity;
      tweakRot.lastSourceRotation = Connected.rotation;
    }
    
    // Seeds the last springed pose with Targeted's current pose, so the first spring step starts
    // from where Targeted already is.
    tweakPoint.lastPosition = Targeted.position;  // used in bouncy rotation
    tweakRot.lastRotation = Targeted.rotation;	  // used in bouncy rotation
  }

  protected void applyPointSpring (float zDt)
  {
    if(null == Connected) {return;}
    if(tweakPoint.eMotion == E_MOTION.NONE) {return;}
    
    Vector3 nowFramePosition = tweakPoint.frozenWorldlOffset + Connected.TransformPoint(tweakPoint.frozenLocalOffset) ;
    
    if (tweakPoint.eMotion == E_MOTION.INSTANT) {
      Targeted.position =  nowFramePosition;
      return;
    }
    
    // linear velocity
    Vector3 sourceVelocity = (nowFramePosition - tweakPoint.lastSourcePosition) / zDt;
    
    Vector3 anchor = nowFramePosition;
    // Offset of last step's result from the new anchor; for example, last (0,1,0) and anchor at
    // origin give (0,1,0).
    Vector3 currentDisplacement = tweakPoint.lastPosition - anchor;
    if (tweakPoint.applySpringInMovingReferenceFrame) {
      // Adding the anchor's motion since the last step makes this lastPosition minus
      // lastSourcePosition, which measures from the previous anchor. The anchor velocity is
      // likewise taken off the spring velocity before solving and restored after.
      currentDisplacement += nowFramePosition - tweakPoint.lastSourcePosition;
    }

		Vector3 nowDisplacement = Vector3.zero;
    // Each axis is solved as an independent one-dimensional damped spring with its own frequency.
    for( int _i=0; _i<3; ++_i) {
      float newDisplacement;
      float newVelocity;
      
      MathUtility.DampedSpringGeneralSolution(out newDisplacement, out newVelocity, 
			                          currentDisplacement[_i], 
			                          tweakPoint.springVelocity[_i] - (tweakPoint.applySpringInMovingReferenceFrame ? sourceVelocity[_i] : 0), 
			                          zDt, tweakPoint.dampingCriticality, tweakPoint.Frequency[_i] );
      nowDisplacement[_i] = newDisplacement;
      // Re-adding the anchor velocity stores the spring velocity in world terms again.
      tweakPoint.springVelocity[_i] = newVelocity + (tweakPoint.applySpringInMovingReferenceFrame ? sourceVelocity[_i] : 0);
    }
    
    // WELL! Using relative / Local Offset to Parent's transform
    tweakPoint.lastPosition = anchor + nowDisplacement;
    
    // transform gradient from parent frame to world frame
    // weird hack! like a law of motion preservation 
    Vector3 localNowDisplacement = Connected.InverseTransformDirection(nowDisplacement);
    localNowDisplacement = Connected.TransformDirection( localNowDisplacement );
    Targeted.position = anchor + localNowDisplacement;
    
    // .. and other use -> IK
    tweakPoint.lastSourcePosition = nowFramePosition;
  }
  
  protected void applyRotationSpring(float zDt)
  {
    if(null == Connected) {return;}
    if(tweakRot.eMotion == E_MOTION.NONE) {return;}
    
    // Anchor rotation: Connected's rotation followed by the frozen offset.
    Quaternion nowFrameRotation	= Connected.rotation * tweakRot.frozenLocalOffset;

    if (tweakRot.eMotion == E_MOTION.INSTANT) {
      Targeted.rotation = nowFrameRotation;
      return;
    }
    
    //Note: orginally w/o any Damping
    //quaternion sure is get a wider spread...
    //BUT damping criticality still done a damn fine job!
    Vector3 sourceVelocity = MathUtility.ToAngularVelocity(nowFrameRotation, tweakRot.lastSourceRotation, zDt);
    
    // body quaternion (BQ) is wanted -> [ 1 0 0 0 ]
    Quaternion currentDisplacement	= tweakRot.lastRotation * MathUtility.Conjugate( nowFrameRotation);
    // When criticality is above 1, the spring runs without the moving-frame correction and with
    // zero anchor velocity.
    bool bUseMSR = tweakRot.applySpringInMovingReferenceFrame &&  tweakRot.dampingCriticality <= 1.0f/*because we don't have angular integration yet*/;
    if (bUseMSR) {
      // Pre-multiplying by the anchor's rotation change since the last step measures displacement
      // against the previous anchor, as the position spring does.
      currentDisplacement = nowFrameRotation * MathUtility.Conjugate(tweakRot.lastSourceRotation) * currentDisplacement;
    }
    
    Vector3 convertedVelocity = bUseMSR ? sourceVelocity : Vector3.zero;
    
		Quaternion nowDisplacement;
    Vector3 newVelocity;
    
    MathUtility.DampedSpringGeneralSolution(out nowDisplacement, out newVelocity,
			                      currentDisplacement,
			                      tweakRot.springVelocity - convertedVelocity,
			                      zDt,  tweakRot.dampingCriticality, tweakRot.Frequency );
    
    float angleVelInRadian = newVelocity.magnitude;
    // Avoiding denormalization
    const float PI = 3.1415926535897932384626433832795f;
    // Caps one step's turn at half a revolution: 200 rad/s at zDt 0.02 would turn 4 rad, so the
    // velocity is scaled by π/4 to turn exactly π.
    if (angleVelInRadian * zDt > PI) {
      newVelocity *= PI/(angleVelInRadian * zDt);
    }
    
    tweakRot.springVelocity = newVelocity + convertedVelocity;
    
	  //apply rotational Change
    Quaternion finBodyRot = nowDisplacement * nowFrameRotation;
    // The solved displacement sits left of the anchor rotation, matching how currentDisplacement
    // was formed from lastRotation times the anchor's conjugate.
    Targeted.rotation = finBodyRot;
    
    // manage previous state
    tweakRot.lastRotation = finBodyRot;
    tweakRot.lastSourceRotation = nowFrameRotation;
  }

  
  public void Reset()
  {
    // Only sets the flag; the state is rebuilt at the start of the next FixedUpdate in place of a
    // spring step.
    resetOnNextUpdate = true;
  }
  
  //-----------------------------------------------
  public void FixedUpdate() {
    if (resetOnNextUpdate) {
      // Snaps Targeted to the anchor and zeroes the position spring velocity; both springs skip
      // this step and the rotation state is left as it was.
      Targeted.position = tweakPoint.frozenWorldlOffset + Connected.TransformPoint(tweakPoint.frozenLocalOffset);
			if(E_FREEZE.DONT_FIX_INITIAL_RELATIVE_POSITION == tweakPoint.fixRelativePositionAtStart) {
				tweakPoint.lastSourcePosition = Connected.position;
      }else {
        tweakPoint.lastSourcePosition =  Targeted.position;
      }
      
      tweakPoint.lastPosition = Targeted.position;
      tweakPoint.springVelocity = Vector3.zero;
      resetOnNextUpdate = false;
    }
    else {
		  // Both springs use the fixed timestep, so they advance once per physics step whatever
		  // the frame rate.
		  applyPointSpring (Time.fixedDeltaTime);
		  applyRotationSpring (Time.fixedDeltaTime);
    }
  }
  
}
