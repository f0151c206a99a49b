/*
 * Tracks every projectile created through FactoryProjectiles and updates each one per frame. After
 * the update it removes any that became null or inactive and returns them to the factory.
 * DestroyAll deactivates and returns all of them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 管理场上所有投射物：生成、逐帧更新、回收
/// </summary>
public class ProjectileManager : Singleton<ProjectileManager>
{
	public List<AProjectile> AllLists = new List<AProjectile>();

	public void Initialize()
	{
		AllLists.Clear();
	}

	public AProjectile Spawn(GameObject ProjectileClass, Vector3 vPos, Quaternion vRot)
	{
		if (null == ProjectileClass) {
			return null;
		}

		GameObject newObj = MonoSingleton<FactoryProjectiles>.Instance.CreateProjectile(ProjectileClass, vPos, vRot);
		// If the created object has no AProjectile, it is not tracked and null is returned.
		AProjectile newProj = (null != newObj) ? newObj.GetComponent<AProjectile>() : null;
		if (null != newProj) {
			AllLists.Add(newProj);
		}
		return newProj;
	}

	// nobody listens for a dangerous projectile yet
	public void PostNotifyAddTo(AProjectile aProj)
	{
	}

	public void UpdateAll(float deltaTime)
	{
		// projectiles spawned during the update (fissions) are updated too
		for (int i = 0; i < AllLists.Count; i++) {
			AProjectile aProj = AllLists[i];
			if (null != aProj) {
				aProj.UpdateComponent(deltaTime);
			}
		}

		// Walks backwards so that RemoveAt does not skip the next entry.
		for (int i = AllLists.Count - 1; 0 <= i; i--) {
			AProjectile aProj = AllLists[i];
			if (null == aProj || !aProj.IsActive) {
				AllLists.RemoveAt(i);
				if (null != aProj) {
					MonoSingleton<FactoryProjectiles>.Instance.DestroyProjectile(aProj.gameObject);
				}
			}
		}
	}

	public void DestroyAll()
	{
		for (int i = 0; i < AllLists.Count; i++) {
			AProjectile aProj = AllLists[i];
			if (null != aProj) {
				aProj.Deactivate();
				MonoSingleton<FactoryProjectiles>.Instance.DestroyProjectile(aProj.gameObject);
			}
		}
		AllLists.Clear();
	}
}
