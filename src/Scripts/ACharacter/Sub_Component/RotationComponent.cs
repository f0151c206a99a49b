/*
 * Turns RootComp toward a desired rotation over successive frames. Either RotateLocalTo overload
 * records the target in desiredRotation and sets IsRotate when it differs from the current
 * rotation. While IsRotate is set, UpdateComponent slerps toward the target each frame and clears
 * IsRotate once the two rotations compare equal. StopRotate adopts the current rotation as the
 * target.
 */
using UnityEngine;

public class RotationComponent : MonoBehaviour {

	public	Transform RootComp;

	[SerializeField]
	protected float MaxRotationSpeed = 5.0f;

	public bool  IsRotate { get; protected  set; }
	public float RotatorModifier { get; set; }
	
	public float ModifiedMaxRotation	{ get {return MaxRotationSpeed * RotatorModifier;}}
	//----------------------------------
	public Vector3 SideForward { get { return RootComp.forward; } }
	public Vector3 SideRight { get { return RootComp.right; } }

	//-------------------------------------------	
	public void Awake()
	{
		if(null == RootComp) { RootComp = GetComponent<Transform>();}

		RotatorModifier = 1.0f;
		IsRotate = false;
	}

	public void UpdateComponent(float deltaTime) { 
		if(IsRotate) {
			UpdateRotate (deltaTime);
		}
	}

	protected Quaternion desiredRotation = Quaternion.identity;

	//----------------------------------------------------
	// This checks the current DesiredDir; if it is different from the current Dir, then rotation is needed
	public void   RotateLocalTo (Vector3 inDir, bool isForce = false) {
		
		// Only vectors longer than 1 are normalized; shorter ones are passed on as they are.
		if (inDir.sqrMagnitude > 1.0f) { inDir = inDir.normalized;} 
		Quaternion newRotQuat = Quaternion.LookRotation (inDir);
	
		//rebuild the DesiredRotation
		if (newRotQuat != desiredRotation) {
			desiredRotation = newRotQuat;
			IsRotate = (RootComp.rotation != desiredRotation);
		}

		// isForce snaps straight to the target and ends the rotation.
		if (isForce) { RootComp.rotation = desiredRotation;IsRotate = false;}
	}

	public void   RotateLocalTo (Quaternion inQuat) {
		// The local rotation is applied only to read back the matching world rotation, and the
		// previous world rotation is then restored, so inQuat is taken relative to the parent.
		Quaternion savePrevRot = RootComp.rotation;
		RootComp.localRotation = inQuat;
		desiredRotation = RootComp.rotation;
		RootComp.rotation = savePrevRot;
		IsRotate = (RootComp.rotation != desiredRotation);
	}

	public void StopRotate() {IsRotate = false; desiredRotation = RootComp.rotation;}

	public void   UpdateRotate (float deltaTime) {

		IsRotate = (RootComp.rotation != desiredRotation);
		if(IsRotate) {			
			
			// At speed 5, modifier 1 and deltaTime 0.02, each frame covers 10% of the remaining
			// angle, so the turn slows as it nears the target.
			float newRotT = deltaTime * ModifiedMaxRotation;
			Quaternion updatedRot = Quaternion.Slerp(RootComp.rotation, desiredRotation, newRotT );
			RootComp.rotation = updatedRot;	
		}
	}
}
