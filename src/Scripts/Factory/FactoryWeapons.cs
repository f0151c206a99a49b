/*
 * Spawns weapon objects from a list of prefabs through the attached pool and returns them to it.
 * The index into AllWeaponClass serves as the weapon ID: GetWeaponID finds it by name, and
 * CreateWeaponByID writes it onto the spawned Weapon. Both create methods hand back the Weapon
 * inactive, and DestroyWeapon resets, despawns and reparents it under this object. Awake must run
 * before any call so that thisPool is set.
 */
using UnityEngine;
using PathologicalGames;
/// <summary>
/// @brief
/// 1. Factory to create,remove & manage all weapons in game
/// </summary>
public class FactoryWeapons : MonoSingleton<FactoryWeapons>
{

	protected SpawnPool thisPool;

	// All weapon classes as prefabs
	public GameObject[] AllWeaponClass;

	private void Awake()
	{
		thisPool = GetComponent<SpawnPool>();
	}

	// Get weapon class by id
	public Weapon GetWeaponClass(int WeapID)
	{
		// IDs past the end clamp to the last prefab, so 7 with five prefabs gives index 4.
		WeapID = Mathf.Min(WeapID, AllWeaponClass.Length - 1);
		return AllWeaponClass[WeapID].GetComponent<Weapon>();
	}

	// Get Weapon ID
	public int GetWeaponID(GameObject WeaponClass)
	{
		for (int i = 0; i < AllWeaponClass.Length; ++i)
		{
			// Names are compared ignoring case, and the first match wins.
			if (string.Compare(AllWeaponClass[i].name, WeaponClass.name, true) == 0)
			{
				return i;
			}
		}

		// A -1 result passed to CreateWeaponByID selects a random weapon.
		return -1;

	}

	// Create weapon by weapon id
	public Weapon CreateWeaponByID(int WeapID)
	{
		// Random weapon
		if (WeapID == -1)
		{
			// The integer overload excludes the upper bound, so the result is always a valid
			// index.
			WeapID = Random.Range(0, AllWeaponClass.Length);
		}

		// create new weapon
		WeapID = Mathf.Min(WeapID, AllWeaponClass.Length - 1);
        GameObject newWeaponObject = thisPool.Spawn(AllWeaponClass[WeapID], Vector3.zero, Quaternion.identity)?.gameObject;

		if (null != newWeaponObject)
		{
			newWeaponObject.SetActive(true);
			Weapon newWeapon = newWeaponObject.GetComponent<Weapon>();
			if (null != newWeapon)
			{
				newWeapon.WeaponID = WeapID;
				newWeaponObject.transform.localScale = Vector3.one;
                newWeaponObject.SetActive(false);
				return newWeapon;
			}
		}

		return null;
	}

	public Weapon CreateWeaponByPrefab(GameObject WeaponClass)
	{
        GameObject newWeaponObject =  thisPool.Spawn(WeaponClass, Vector3.zero, Quaternion.identity)?.gameObject;

        if (null != newWeaponObject)
        {
            newWeaponObject.SetActive(true);
			Weapon newWeapon = newWeaponObject.GetComponent<Weapon>();
			if (null != newWeapon)
			{
				// A prefab spawned directly has no list index, so its ID is left as -1.
				newWeapon.WeaponID = -1;
				newWeaponObject.transform.localScale = Vector3.one;
				newWeaponObject.SetActive(false);

				return newWeapon;
			}
		}

        return null;
	}



    public void DestroyWeapon(Weapon thisWeapon)
    {
        if (null != thisWeapon)
        {
            thisWeapon.ResetComponent();
            thisPool.Despawn(thisWeapon.transform);
            thisWeapon.transform.SetParent(transform);
        }
    }
}
