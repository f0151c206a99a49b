/*
 * Spawns and despawns pawn GameObjects through a SpawnPool, choosing prefabs from an inspector
 * table keyed by BodyID. CreatePawnByID resolves an ID, or a random table entry for -1, and spawns
 * the prefab at the given pose. It then resets the scale, activates the instance and returns its
 * AActor. It returns null when the prefab, the instance or the component is missing. DestroyPawn
 * returns an instance to the pool, and DelayDestroy can postpone that through a coroutine.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using PathologicalGames;
using System.Collections;

public class FactoryPawns : MonoSingleton<FactoryPawns> {
	//variables
	[System.Serializable]
	public class TBodyElem
	{
		public int   BodyID;
		public GameObject BodyClass;
	};

	protected SpawnPool thisPool;
	
	//---------------------------------------------
	[SerializeField]
	protected TBodyElem[] AllBodyClass = null;
	
	//---------------------------------------------
	void Awake() {
		thisPool = GetComponent<SpawnPool>();
	}

	//--=============================================-----
	protected GameObject getPawnPrefab(int BodyID) {
		GameObject newClass = null;
		for(int i=0, j=AllBodyClass.Length; i<j; ++i) {
			TBodyElem currElem = AllBodyClass[i];
			if (currElem.BodyID == BodyID) {
				newClass = currElem.BodyClass;
				break;
			}
		}

		return newClass;
	}
	//---------------------------------------------
	public AActor GetPawnClass(int PawnID) {
		GameObject newClass = getPawnPrefab(PawnID);
    if(null != newClass) {
      // Returns the AActor component of the prefab asset itself, not of any spawned instance.
      return newClass.GetComponent<AActor>();
    }

    return null;
	}

  //---------------------------------------------
  //- BodyID   == 1 Prefab ID
	public AActor CreatePawnByID(int BodyID, Vector3 newPos, Quaternion newRot) { 
		if(BodyID == -1) {
			//Generate RandomObject
			int RandID = UnityEngine.Random.Range(0, AllBodyClass.Length);
			BodyID = AllBodyClass[RandID].BodyID;
		}

		GameObject newBody = getPawnPrefab (BodyID);
		if (null != newBody) {
			// Pooled spawn, so a pool instance can be handed out instead of a fresh copy.
			GameObject newObject = thisPool.Spawn(newBody, newPos, newRot)?.gameObject;
			if (null != newObject) {      
        newObject.transform.localScale = Vector3.one;
        
				newObject.SetActive(true);
				AActor newAI = newObject.GetComponent<AActor>();
        if(null != newAI) {return newAI;} 
			} 
		}

		return null;
	}	

  //----------------------------------------------
  public void DestroyPawn(AActor PawnPtr) {
		thisPool.Despawn( PawnPtr.transform);
	}

	public void DelayDestroy(AActor PawnPtr, float fDelayTime = 1.0f ) {
		// A delay of zero or less despawns at once; otherwise the pawn is despawned after
		// fDelayTime seconds of scaled time.
		if (0 < fDelayTime)	{ 
			StartCoroutine (doDelayAction (fDelayTime, () => {
				DestroyPawn(PawnPtr);
			})); 
		}
		else {
			DestroyPawn(PawnPtr);
		}
	}
  
  //-----------------------------------
	protected IEnumerator doDelayAction(float dTime, Action callback)
	{
		yield return new WaitForSeconds (dTime);
		callback ();
	}
}
