/*
 * Adapts the modifier for a thrower that shows one of several bomber models. Initialization turns
 * off line-of-sight checks, shows the first model and sets the projectile's explode flags (NotSelf
 * off, NotTeamed on). Picking a bomb type then swaps the model, the explode flags and the magazine
 * size. HIT_TYPE changes are ignored, and a continuous barrage uses a 0.3 s gap instead of the
 * base 0.2 s.
 */
using UnityEngine;

public class WeaponMC_Thrower : WeaponModifierComponent
{
	[SerializeField]
	protected GameObject[]		BomberObjs;

	public override void InitializeComponent()
	{
		base.InitializeComponent();

		FireComp.NeedCheckLOS = false;
		SetBomber(0);
		ProjectileComp.ProjData.bShouldExplode_NotSelf = false;
		ProjectileComp.ProjData.bShouldExplode_NotTeamed = true;
	}

	public override void Modify_Weapons(EWEAPON_ATTRIB eID, float fFactor=1, int aOpp=1)
	{
		if( eID == EWEAPON_ATTRIB.HIT_TYPE )
			return;

		base.Modify_Weapons(eID, fFactor, aOpp);
	}
	protected int	getBaseMagSize() {
		int		nID = (int)EWEAPON_ATTRIB.AMMO_SIZE;
		return (int)allBackValue[nID];
	}
	public override void Modify_Barrage(int aID, int aLV)
	{
		base.Modify_Barrage(aID, aLV);
		EWEAPON_BARRAGE eID = (EWEAPON_BARRAGE)aID;
		switch( eID )
		{
		case EWEAPON_BARRAGE.CONTINUE:
			FireComp.FireMultipleCount = aLV;
			FireComp.FireMultipleTime = 0.3f;
			break;
		}
		doModifyAmmoSize();
	}
	
	protected void	doModifyAmmoSize()
	{
		int		nAmmo = FireComp.MuzzleActives.Count-1;
		if( ProjectileComp.IsUse_SuperBomb ) {
			nAmmo = 0;
		}
		else
		if( ProjectileComp.IsUse_TraceMissile ) {
			nAmmo = 0;
			nAmmo += 0 < FireComp.BackNums? 1 : 0;
			nAmmo += 0 < FireComp.LRNums? 2 : 0;
		}

		// The size is the base times (nAmmo+1). Base 5 with 3 muzzles gives 15, and the super bomb
		// stays at 5. The trace missile with back and side barrages gets nAmmo 3, so 20.
		int		nSize = getBaseMagSize() * (nAmmo+1);
		this.Modify_Weapons(EWEAPON_ATTRIB.AMMO_SIZE, nSize);
		AmmoComp.AmmoUpdated();
	}
	public override void Modify_Bullet(int aID)
	{
		base.Modify_Bullet(aID);

		EWEAPON_BULLET eID = (EWEAPON_BULLET)aID;
		int			nSetBomber = 0;
		if( eID == EWEAPON_BULLET.GASBOMB ) {
			nSetBomber = 1;
			OwnerWeapon.MovingFire = true;
			ProjectileComp.ProjData.bShouldExplode_NotSelf = true;
			ProjectileComp.ProjData.bShouldExplode_NotTeamed = true;
		}
		else
		if( eID == EWEAPON_BULLET.DYNAMITE ) {
			nSetBomber = 2;
			OwnerWeapon.MovingFire = true;
			ProjectileComp.ProjData.bShouldExplode_NotSelf = true;
			ProjectileComp.ProjData.bShouldExplode_NotTeamed = true;
		}
		else
		if( eID == EWEAPON_BULLET.SUPERSBOMB ) {
			nSetBomber = 3;
			OwnerWeapon.MovingFire = true;
			ProjectileComp.ProjData.bShouldExplode_NotSelf = true;
			ProjectileComp.ProjData.bShouldExplode_NotTeamed = false;
		}
		else
		if( eID == EWEAPON_BULLET.TRACEMISSILE ) {
			nSetBomber = 4;
			OwnerWeapon.MovingFire = true;
			ProjectileComp.ProjData.bShouldExplode_NotSelf = true;
			ProjectileComp.ProjData.bShouldExplode_NotTeamed = false;
		}

		SetBomber(nSetBomber);
		doModifyAmmoSize();
	}
	
	public void		SetBomber(int index)
	{
		int		nMax = BomberObjs.Length;
		// BomberObjs must not be empty, since the modulo divides by its length. An index equal to
		// the length wraps to 0. A negative index stays negative, matches no slot and hides every
		// model.
		index %= nMax;

		for( int nBomb = 0; nBomb < nMax; nBomb++ ) {
			BomberObjs[nBomb].SetActive(nBomb==index);
		}
	}
}
