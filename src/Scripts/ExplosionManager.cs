/*
 * Batches explosion requests by prefab and spawns them from a SpawnPool in periodic waves.
 * AddExplode finds or creates the TElems record for a prefab, increments the pending counter and
 * records the position. When merging is on, it drops a position that lies within
 * MaxConstraintRadius of one already pending. A coroutine started in Start waits until a request
 * is pending, spawns every recorded position through ApplyExplode, clears the lists and counter,
 * then sleeps CycleWaitTime. Each spawned instance is activated and plays its clip, then is
 * deactivated and despawned after its LifeTime.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using PathologicalGames;
using System.Collections;


public class ExplosionManager : MonoSingleton<ExplosionManager> {

	[System.Serializable]
	public class TElems
	{
		public AudioClip ExplodFX;
		public GameObject ExplodClass;
		public bool MergeIt;
		public int  MaxExplosions;
		public int MaxMergedExplosions;
		
		[HideInInspector]
		public List<Vector3> AllExplodePos = new List<Vector3>();
		
		public int MaxExplods = 15;
		public float MaxConstraintRadius = 1.0f;
		public float LifeTime = 5.0f;
	};
	

	//----------------------------------
	protected SpawnPool thisPool;
  /// <summary>
  /// Supplies new TElems records for prefabs not already listed in allExplodes.
  /// </summary>
  protected ObjectPool<TElems> cacheExplodes;

	/// <summary>
	/// Counts requests since the last wave; any nonzero value wakes the coroutine.
	/// </summary>
	protected int currExplodCount = 0;

	//----------------------------------
	[SerializeField]
	protected float CycleWaitTime = 0.15f;

	[SerializeField]
	protected List<TElems> allExplodes	= new List<TElems>();
	

	// Use this for initialization
	void Awake () {
		thisPool = GetComponent<SpawnPool>(); 
    cacheExplodes = new ObjectPool<TElems>(8);
	}

	public void Start()
	{
		StartCoroutine(doDelayExplode());
	}

	protected TElems findExplodeList(GameObject ExplodClass)
	{
		//initialize the list
		if ( null == allExplodes ) {
			allExplodes = new List<TElems>();			
		}
		//--------------------------------------
		
		//search then add
		TElems explodeList = null;
		// Linear search by prefab reference; the first matching record wins.
		for(int i=0; i<allExplodes.Count; ++i)
		{
			if(allExplodes[i].ExplodClass == ExplodClass)
			{
				explodeList = allExplodes[i];
				break;
			}
		}

		return explodeList;
	}

	//[REQUIRE] this method should always be called by the trigger duo--- 
	public void AddExplode( GameObject ExplodClass, Vector3 ExplodPos)
	{		
		TElems explodeList = findExplodeList(ExplodClass);
		if(null == explodeList)
		{
			//create a new list
      explodeList = cacheExplodes.New();
			explodeList.ExplodClass = ExplodClass;
      
			//Store now
			allExplodes.Add(explodeList);
		}

		// The counter rises even when the position is merged away below, so a wave still runs.
		currExplodCount++;
		explodeList.MaxExplosions++;

		//Check if any aavailable merge possible
		if(explodeList.MergeIt)
		{
			int mergeCount = explodeList.AllExplodePos.Count;
			for(int i=0; i<mergeCount; ++i)
			{
				Vector3 currPos = explodeList.AllExplodePos[i];
				// Compares squared planar distance with squared radius: at radius 1, a blast 0.8
				// units from a pending one is dropped and one 1.2 units away is kept.
				if( Vector3Extensions.SizeSquared2D(currPos - ExplodPos) <= explodeList.MaxConstraintRadius * explodeList.MaxConstraintRadius)
				{
					//too close do not store
					return;
				}
			}
		}
		
		//Store Explosions Position
		explodeList.AllExplodePos.Add(ExplodPos);
	}

	//!@note ExplodPos is position tall (yup position y is tall)
	public GameObject ApplyExplode( GameObject ExplodClass, Vector3 ExplodPos, AudioClip ExplodFX, float LifeTime) {
		GameObject newGO = thisPool.Spawn(ExplodClass, ExplodPos, Quaternion.identity)?.gameObject;
		if (null != newGO) {			
			//particle life time?
			AExplosion newExplode  = newGO.GetComponent<AExplosion> ();
			if (null != newExplode) { newExplode.Active (); }

			if(null != ExplodFX) { AudioSource.PlayClipAtPoint(ExplodFX, ExplodPos); }

			//Callback
			StartCoroutine (doDelayAction (LifeTime, () => {
				//particle death first!
				if(null != newExplode) { newExplode.Deactive(); }
				//then gameobject destroy
				thisPool.Despawn(newGO.transform);
			}));
		}

		return newGO;
	}

	protected void applyExplosion(TElems currElems)
	{
		int MaxSpawnExplodes = currElems.AllExplodePos.Count;
		
		for(int i=0; i < MaxSpawnExplodes; ++i) {
			Vector3 currPos = currElems.AllExplodePos[i];
			
			ApplyExplode(currElems.ExplodClass, currPos, currElems.ExplodFX, currElems.LifeTime);
		}
		
		// Keeps the largest wave size seen for this prefab before the list is cleared.
		currElems.MaxMergedExplosions = Mathf.Max(currElems.MaxMergedExplosions, currElems.AllExplodePos.Count );
		currElems.AllExplodePos.Clear ();
		// MaxExplosions counts the requests in one wave and is reset together with the positions.
		currElems.MaxExplosions = 0;		
	}
	
	//Called by DO
	protected void applyAllExplosion()
	{		
		for(int i=0; i<allExplodes.Count; ++i) {		

			TElems currElems = allExplodes[i];
			
			applyExplosion(currElems);			
		}

		//then reset
		currExplodCount = 0;
	}

	protected IEnumerator doDelayExplode()
	{
		while(true) {
			//do the probe explode
			yield return new WaitUntil(()=>{return currExplodCount > 0;});

			//activate once everytime
			applyAllExplosion ();
			// The pause after each wave lets requests gather, so blasts requested within
			// CycleWaitTime spawn together in the next wave.
			yield return new WaitForSeconds(CycleWaitTime);
		}
	}

	protected IEnumerator doDelayAction(float dTime, Action callback)
	{
		yield return new WaitForSeconds (dTime);
		callback ();
	}
}
