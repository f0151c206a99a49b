/*
 * Makes the serialized BulletData the ProjData before base initialization runs.
 */
using UnityEngine;

public class WeaponPC_Bullet : WeaponProjectileComponent
{
	public TProjectileData			BulletData		= new TProjectileData();

	public override void InitializeComponent()
	{
		ProjData = BulletData;
		base.InitializeComponent();
	}
}
