/*
 * Prepares and launches projectiles for its weapon. Every accessor and fire method reads ProjData,
 * so it has to be set before they are used, as WeaponPC_Bullet does in InitializeComponent.
 * SpawnProjectile takes a projectile from ProjectileManager. ProcessProjectileFire then refreshes
 * ProjData's hit values from the weapon's fire component and instigator, copies them into fireData
 * with this shot's muzzle, range and scale, and hands the copy to the projectile before starting
 * it.
 */
using UnityEngine;

/// <summary>
/// 武器的投射物组件：准备子弹数据，生成并发射投射物
/// </summary>
public abstract class WeaponProjectileComponent : WeaponComponent
{
	/// <summary>
	/// A single buffer that each shot overwrites. The projectile's InitializeComponent copies it
	/// into its own BaseData, so shots don't share data.
	/// </summary>
	protected TProjectileData			fireData		= new TProjectileData();

	public TProjectileData				ProjData		{ get; protected set; }
	public bool							HasMomentum		{ get; set; }

	public EWEAPON_BULLET				PrefabBullet		{ get { return ProjData.PrefabBullet; } }
	public bool							IsUse_LaserBeam		{ get { return EWEAPON_BULLET.LASERBEAM == ProjData.PrefabBullet; } }
	public bool							IsUse_Dynamite		{ get { return EWEAPON_BULLET.DYNAMITE == ProjData.PrefabBullet; } }
	public bool							IsUse_SuperBomb		{ get { return ProjectileHelper.IsSuperBomb((int)ProjData.PrefabBullet); } }
	public bool							IsUse_TraceMissile	{ get { return ProjectileHelper.IsTraceMissile((int)ProjData.PrefabBullet); } }

	public override void InitializeComponent()
	{
		base.InitializeComponent();
		HasMomentum = true;
	}

	// flying distance of a projectile fired at offset from the instigator
	public float CalcTraceDist(float offset, float realFactor)
	{
		// Example: MaxLimitDistance 10, offset 2 and realFactor 0.5 give (10 - 2) * 0.5 = 4. The
		// 0.5 floor keeps the range positive when the offset reaches past MaxLimitDistance.
		return Mathf.Max(0.5f, (ProjData.MaxLimitDistance - offset) * realFactor);
	}

	public float GetRealScale(float realFactor)
	{
		// Example: ZoomScale 0.2 and realFactor 1.5 give (1 + 0.2) * 1.5 = 1.8.
		return (1.0f + ProjData.ZoomScale) * realFactor;
	}

	// fill the hit values of ProjData from the fire component and the instigator; the fire factor (the bow's charge)
	// scales the push and the damage
	public void ProcessFireData(float realFireFactor, float realDmgFactor)
	{
		WeaponFireComponent FireComp = OwnerWeapon.FireComp;
		AActor Instigator = OwnerWeapon.Instigator;

		ProjData.TRACE_BULLET = OwnerWeapon.TRACE_BULLET;
		ProjData.HitType = WeaponHelper.CombDamageType(FireComp);
		ProjData.HitRadius = FireComp.HitRadius;
		// With HasMomentum off, the projectile carries no push at all.
		ProjData.HitMomentum = HasMomentum ? FireComp.HitMomentum * realFireFactor : 0.0f;

		bool hasCrit = false;
		float damage = FireComp.HitDamage * realFireFactor * realDmgFactor;
		if (null != Instigator) {
			// CalcAdditionalDamage gets the already scaled damage and returns an amount added on
			// top. It may set hasCrit through the ref.
			damage += Instigator.CalcAdditionalDamage(damage, ProjData.HitType, ref hasCrit);
		}
		ProjData.HitDamage = damage;
		ProjData.HasCrit = hasCrit;
	}

	public AProjectile SpawnProjectile(Vector3 vPos, Quaternion vRot)
	{
		if (null == ProjData.PrefabClass) {
			return null;
		}
		return Singleton<ProjectileManager>.Instance.Spawn(ProjData.PrefabClass, vPos, vRot);
	}

	// give the projectile its own copy of the data, its owner, then launch it along aimDir
	public void ProcessProjectileFire(int muzzleID, AProjectile aProj, Vector3 aimDir, float traceDist,
		float realFireFactor, float realDmgFactor, float scaleFactor)
	{
		ProcessFireData(realFireFactor, realDmgFactor);

		fireData.CopyFrom(ProjData);
		fireData.MuzzleID = muzzleID;
		fireData.MaxLimitDistance = traceDist;
		// scaleFactor is added to the copied ZoomScale, not put in its place.
		fireData.ZoomScale += scaleFactor;
		aProj.InitializeComponent(fireData);

		// The projectile's InitializeComponent resets owner, team, colour and local flag, so they
		// are set only after it. With no instigator they keep -1, white and false.
		AActor Instigator = OwnerWeapon.Instigator;
		if (null != Instigator) {
			aProj.OwnerID = Instigator.ActorID;
			aProj.TeamID = Instigator.TeamID;
			aProj.TeamColor = Instigator.PlayerColor;
			aProj.IsLocalPlayer = Instigator.IsLocalPlayer;
		}
		aProj.ProcessRun(aimDir);
	}
}
