/*
 * Spawns dropped pickups from a SpawnPool, calls Respawn on each new instance's APickup, and
 * returns pickups to the pool through DropDestroy.
 */
using UnityEngine;
using PathologicalGames;

//!Drop Pickup
public class FactoryDroppedPickup : MonoSingleton<FactoryDroppedPickup> {

	[HideInInspector]
	public SpawnPool thisPool;

	//-----------------------------------
	void Awake() {
		thisPool = GetComponent<SpawnPool>();
	}

	//-----------------------------------
	public APickup DropByPrefab(GameObject DropGO, Vector3 newPos, Quaternion newRot) {
		GameObject spawnObj =  thisPool.Spawn (DropGO, newPos, newRot).gameObject;			
      
		if(null != spawnObj) {
			APickup spawnPickup = spawnObj.GetComponent<APickup>();
			if(null != spawnPickup) {					
				// Respawn runs on every spawn, since the pool can hand back a reused instance.
				spawnPickup.Respawn();
								
				return spawnPickup;
			}
		}
		return null;
	}

    //-----------------------------------
  public void DropDestroy(GameObject DropGO) {
		thisPool.Despawn(DropGO.transform);
	}
}
