/*
 * Creates GameObjects by plain instantiation from an inspector table that maps IDs to prefabs.
 * CreateObjectByID resolves an ID, or picks a random table entry for -1, then instantiates the
 * prefab, activates it and resets its scale. An unknown ID returns null. DestroyObject deactivates
 * an object before destroying it.
 */
using System;
using UnityEngine;
using PathologicalGames;

public class FactoryObjects : MonoSingleton<FactoryObjects> {
	//variables
	[System.Serializable]
	public class TObjectElem
	{
		public int ObjectID;
		public GameObject ObjectClass;
	};

  // We Support random object generated as well...
	[SerializeField]
	protected TObjectElem[] AllObjectClass = null;
	
	//---------------------------------------------
	public GameObject GetObjectPrefab(int ObjectID) {
		GameObject newClass = null;
		// Linear scan; the first entry with a matching ID is used, and a missing ID returns null.
		for(int i=0, j=AllObjectClass.Length; i<j; ++i) {
			TObjectElem currElem = AllObjectClass[i];
			if (currElem.ObjectID == ObjectID) {
				newClass = currElem.ObjectClass;
				break;
			}
		}
		return newClass;
	}
	
	//---------------------------------------------
	public GameObject CreateObjectByID(int ObjectID, Vector3 newPos, Quaternion newRot) {		
    if(ObjectID == -1) {
      //Generate RandomObject
      int RandID = UnityEngine.Random.Range(0, AllObjectClass.Length);
      // The integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can be
      // chosen.
      ObjectID = AllObjectClass[RandID].ObjectID;
    }
    
		GameObject newClass = GetObjectPrefab(ObjectID);
		if(null != newClass) {
			GameObject newObject = Instantiate (newClass, newPos, newRot);
			if (null != newObject) {
				newObject.SetActive(true);
        newObject.transform.localScale = Vector3.one;
				return newObject;
			}
		}
		return null;
	}

	//---------------------------------------------
	public GameObject CreateObjectByPrefab(GameObject GO, Vector3 newPos, Quaternion newRot) {		
    GameObject newObject = Instantiate (GO, newPos, newRot);
    if (null != newObject) {
      newObject.SetActive(true);
      return newObject;
    }
		return null;
	}
	//---------------------------------------------
	public void DestroyObject(GameObject GO) {
		if(null != GO) {
			// Deactivating first hides the object at once, because Destroy takes effect only at
			// the end of the frame.
			GO.SetActive (false);
			Destroy (GO);
		}
	}
	
}
