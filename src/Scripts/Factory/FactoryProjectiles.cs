using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// @brief
/// 1. Factory to create,remove & manage all projectile object in game
/// </summary>
using System.Collections;
using UnityEngine.SceneManagement;
using PathologicalGames;
using System;
public class FactoryProjectiles : MonoSingleton<FactoryProjectiles>
{

	public LayerMask TRACE_FLOOR;
	public LayerMask TRACE_BULLET;

	[HideInInspector]
	public SpawnPool thisPool;
	public GameObject Proj_BOMB;
	public GameObject Proj_ARROW;
	public GameObject Proj_BULLET;
	public GameObject Proj_KNIFE;
	public GameObject Proj_RUBBER;
	public GameObject Proj_GLODENS;
	public GameObject Proj_FIREBALL;
	public GameObject Proj_LASERBEAM;
    public GameObject Proj_LIGHTSWORD;
	public GameObject Proj_GASBOMB;
	public GameObject Proj_DYNAMITE;
	public GameObject Proj_SUPERSBOMB;
    public GameObject Proj_TRACEMISSILE;
    public GameObject Proj_DROP_BOMB;
    public GameObject Proj_SMALL_BOMB;
	[SerializeField]
	protected float DelayLifeTime = 5.0f;

	// Use this for initialization
	void Awake()
	{
		

		// All spawning and despawning goes through the SpawnPool on this same object.
		thisPool = GetComponent<SpawnPool>();
	}

	/// <summary>
	/// Creates the projectile.
	/// </summary>
	/// <returns>The projectile.</returns>
	/// <param name="ProjectileClass">Projectile prefab.</param>
	/// <param name="vPos">V position.</param>
	/// <param name="vRot">V rot.</param>
	public GameObject CreateProjectile(GameObject ProjectileClass, Vector3 vPos, Quaternion vRot)
	{
        // The pool also hands back reused instances; scale is reset so each starts at unit size.
        GameObject newProj =	thisPool.Spawn(ProjectileClass , vPos , vRot)?.gameObject;

		if (null != newProj)
		{
			newProj.SetActive(true);
            newProj.transform.localScale = Vector3.one;
			return newProj.gameObject;
		}

        // Logs which prefab gave no instance.
        Debug.LogError(ProjectileClass.ToString());
		return null;
	}

	/// <summary>
	/// Creates an object from a prefab.
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="objectPrefab">Object prefab.</param>
	/// <param name="vPos">V position.</param>
	/// <param name="vRot">V rot.</param>
    public GameObject CreateByPrefab(GameObject objectPrefab, Vector3 vPos, Quaternion vRot)
	{
		var newObject = thisPool.Spawn(objectPrefab, vPos, vRot)?.gameObject;

		if (null != newObject)
		{
			newObject.SetActive(true);
			return newObject;
		}
        return null;
	}
    

    /// <summary>
    /// Destroies the projectile.
    /// </summary>
    /// <param name="aProj">A proj.</param>
    public void DestroyProjectile(GameObject aProj)
	{
		if (null != aProj)
		{
            aProj.SetActive(false);
            // Returns it to the pool, then keeps it under the pool's group.
            thisPool.Despawn(aProj.transform);
            aProj.transform.SetParent(thisPool.group);
		}
	}

	/// <summary>
	/// Delayed destroy.
	/// </summary>
	/// <param name="fDelayObject">F delay object.</param>
	/// <param name="fDelayTime">F delay time.</param>
	public void DelayDestroy(GameObject fDelayObject, float fDelayTime = -1)
	{
		// Only exactly -1 picks DelayLifeTime; other values are used as given.
		fDelayTime = (fDelayTime == -1) ? DelayLifeTime : fDelayTime;

		// The coroutine runs on this factory, so it stops if the factory's object is deactivated
		// or destroyed, not when the projectile is.
		StartCoroutine(doDelayAction(fDelayTime, () => { DestroyProjectile(fDelayObject); }));

	}

	/// <summary>
	/// Runs the callback after a delay.
	/// </summary>
	/// <param name="dTime">D time.</param>
	protected IEnumerator doDelayAction(float dTime, System.Action callback)
	{
		yield return new WaitForSeconds(dTime);
		// DelayDestroy always passes a non-null lambda.
		callback();
	}
}
