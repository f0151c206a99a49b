/*
 * Sets ProjData to its serialized BulletData before running base initialization.
 */
using UnityEngine;

public class WeaponPC_Bomb : WeaponProjectileComponent
{
	public TProjectileData			BulletData		= new TProjectileData();

	public override void InitializeComponent()
	{
		ProjData = BulletData;
		base.InitializeComponent();
	}
}
