/*
 * Makes the weapon's look, impact effect and fire sound follow its upgrades. InitializeComponent
 * gets the sibling WeaponFire_Staff, sets the fireball sound and the tiny flame effect, then tints
 * bullet and muzzles. Each override runs the base modifier before changing these. The impact
 * effect only moves up from tiny. The colour is worked out again after weapon and bullet changes,
 * so it matches the current bullet type and HitAddit.
 */
using UnityEngine;

public class WeaponMC_Staff : WeaponModifierComponent
{
	protected WeaponFire_Staff	FireStaffComp;

	[SerializeField]
	protected Color				BaseColor;
	[SerializeField]
	protected AudioClip			FireBallSound;
	[SerializeField]
	protected AudioClip			FireNovasSound;

	[SerializeField]
	public GameObject			FX_Flames;
	[SerializeField]
	protected GameObject		FX_FlameTiny;
	[SerializeField]
	protected GameObject		FX_FlameBuff;
	[SerializeField]
	protected GameObject		FX_FlameBurn4;


	public override void InitializeComponent()
	{
		base.InitializeComponent();

		FireStaffComp = GetComponent<WeaponFire_Staff>();
		FireStaffComp.FireSound = FireBallSound;

		FX_Flames = FX_FlameTiny;
		doModifyBulletColor();
	}

	public override void Modify_Weapons(EWEAPON_ATTRIB eID, float fFactor=1, int aOpp=1)
	{
		base.Modify_Weapons(eID, fFactor, aOpp);

		// TRAJECTORY_ANTIGRAVITY and HIT_ADDIT both upgrade the tiny flame to the buffed one. Any
		// other effect, such as the burn effect set by Modify_Specify, is left in place.
		if( eID == EWEAPON_ATTRIB.TRAJECTORY_ANTIGRAVITY )
		{
			if( FX_Flames == FX_FlameTiny )
				FX_Flames = FX_FlameBuff;
		}
		else
		if( eID == EWEAPON_ATTRIB.HIT_ADDIT )
		{
			if( FX_Flames == FX_FlameTiny )
				FX_Flames = FX_FlameBuff;
		}
		// This runs for every attribute, so the explosion prefab always matches FX_Flames.
		ProjectileComp.ProjData.ExplodeClass = FX_Flames;
		doModifyBulletColor();
	}
	public override void Modify_Bullet(int aID)
	{
		base.Modify_Bullet(aID);
		FireStaffComp.NeedParent = false;

		EWEAPON_BULLET	eID = (EWEAPON_BULLET)aID;
		switch( eID )
		{
		case EWEAPON_BULLET.ARCANENOVAS:
			FireStaffComp.FireSound = FireNovasSound;
			break;
		default:
			FireStaffComp.FireSound = FireBallSound;
			break;
		}
		doModifyBulletColor();
	}

	protected int	getBaseMagSize() {
		int		nID = (int)EWEAPON_ATTRIB.AMMO_SIZE;
		return (int)allBackValue[nID];
	}
	public override void Modify_Barrage(int aID, int aLV)
	{
		base.Modify_Barrage(aID, aLV);
		doModifyAmmoSize();
	}
	public override void Modify_Specify(int aID)
	{
		base.Modify_Specify(aID);

		if( aID == 1 ) {
			OwnerWeapon.MovingFire = false;
			HasSniper = true;
			HasLongRange = false;
		}
		else
		if( aID == 2 ) {
			OwnerWeapon.MovingFire = true;
			HasSniper = false;
			HasLongRange = true;
		}
		else
		{
			OwnerWeapon.MovingFire = true;
			HasSniper = false;
			HasLongRange = false;
			if( aID == 5 ) {
				FX_Flames = FX_FlameBurn4;
				ProjectileComp.ProjData.ExplodeClass = FX_Flames;
			}
		}
	}
	
	protected void doModifyAmmoSize()
	{
		// The magazine is the base size plus one per extra active muzzle. For example, base 10
		// with 3 muzzles gives 12.
		int		nSize = getBaseMagSize() + (FireComp.MuzzleActives.Count-1);
		this.Modify_Weapons(EWEAPON_ATTRIB.AMMO_SIZE, nSize);
		AmmoComp.AmmoUpdated();
	}
	protected void	doModifyBulletColor()
	{
		ProjectileComp.ProjData.PrefabColor = BaseColor;

		if( ProjectileComp.ProjData.PrefabBullet == EWEAPON_BULLET.FIREBALL ) {
			if( FireComp.HitAddit == 1 )
				ProjectileComp.ProjData.PrefabColor = Color.yellow;
			else
			if( FireComp.HitAddit == 2 )
				ProjectileComp.ProjData.PrefabColor = Color.cyan;
			else
			if( FireComp.HitAddit == 3 )
				ProjectileComp.ProjData.PrefabColor = new Color32(64, 64, 196, 255);
		}
		modifyMuzzleColor(ProjectileComp.ProjData.PrefabColor);
	}
}
