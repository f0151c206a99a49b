/*
 * Turns upgrade picks into changes on the fire, ammunition and projectile components of the same
 * weapon object. InitializeComponent fetches those components and saves their starting values in
 * allBackValue, along with the muzzle transforms. Modify_Weapons then rebuilds stats from that
 * baseline plus running totals in allCachedValue, or adds straight onto live fields for attributes
 * without a cache slot. Modify_Bullet swaps the projectile prefab, Modify_Barrage opens muzzles
 * and re-weights damage, and ResetComponent restores the saved values and clears the totals. The
 * subclasses shown override these hooks and mostly call the base first.
 */
using System;
using UnityEngine;


public class WeaponModifierComponent : WeaponComponent
{
	/// <summary>
	/// Holds one muzzle's local position and scale, saved by allValueBackup and written back by
	/// allValueReset.
	/// </summary>
	protected class TMuzzleBack {
		public Vector3 localPos;
		public Vector3 localScale;
	}

	[SerializeField]
	protected int								MuzzleOff = 0;

	protected WeaponFireComponent				FireComp;
	protected WeaponAmmunitionComponent			AmmoComp;
	protected WeaponProjectileComponent			ProjectileComp;
	protected TMuzzleBack[]						allLocalInfo;
	protected GameObject						bulletClass;
	protected EWEAPON_BULLET					bulletVal;

	/// <summary>
	/// Baseline per attribute, indexed by the integer value of EWEAPON_ATTRIB, so every index used
	/// must stay below 62. allValueBackup fills it, and the Modify_ methods and allValueReset read
	/// it.
	/// </summary>
	protected float[]							allBackValue = new float[62];
	/// <summary>
	/// Running modifier per attribute. Damage, radius and momentum sum into it, while the ammo
	/// attributes overwrite it.
	/// </summary>
	protected float[]							allCachedValue = new float[62];
	
	public		bool							HasSniper = false;
	public		bool							HasLongRange = false;
	[SerializeField]
	protected float		fDamageAtten = 1;

	/// <summary>
	/// FireComp and AmmoComp are used without null checks here and in every Modify_ method, so they
	/// must be on the same object. ProjectileComp may be missing, and each use of it is guarded.
	/// The backup runs last because it reads all three components.
	/// </summary>
	public override void InitializeComponent()
	{
		base.InitializeComponent();

		FireComp	= GetComponent<WeaponFireComponent>();
		AmmoComp	= GetComponent<WeaponAmmunitionComponent>();
		ProjectileComp	= GetComponent<WeaponProjectileComponent>();
		if( null != ProjectileComp ) {
			// the default bullet's PrefabColor is WHITE(1,1,1,1)
			ProjectileComp.ProjData.PrefabColor = Color.white;
		}

		HasSniper = false;
		HasLongRange = false;

		FireComp.NeedCheckLOS = true;
		allValueBackup();
	}
	/// <summary>
	/// Restores the saved values first, then clears the totals and the attenuation. Later Modify_
	/// calls therefore build from the baseline, as after a fresh initialization.
	/// </summary>
	public override void ResetComponent()
	{
		base.ResetComponent();
		allValueReset();
		allCachedValue = new float[62];
		fDamageAtten = 1;
	}

	/// <summary>
	/// Multiplies by 0.9 once for each forward muzzle beyond the first, then by additVal when it is
	/// positive. ForwardNums 3 gives 0.81, and additVal 2 raises that to 1.62. A zero or negative
	/// additVal is ignored.
	/// </summary>
	protected float		doGetDamageAtten(float additVal)
	{
		float		nResult = 1.0f;
		for( int nFore = 1; nFore < FireComp.ForwardNums; nFore++ ) {
			nResult *= 0.9f;	// multiplied by 0.9f, when double barrage weapons
		}
		if( 0 < additVal ) {
			nResult *= additVal;
		}
		return nResult;
	}
	protected void		doApplyDamageAtten()
	{
		fDamageAtten = doGetDamageAtten(0);
		// A zero factor leaves the cached damage bonus as it is but makes HIT_DAMAGE recompute
		// HitDamage with the new fDamageAtten.
		Modify_Weapons(EWEAPON_ATTRIB.HIT_DAMAGE, 0);
	}

	/// <summary>
	/// aOpp acts as a sign or switch. Numeric cases use aOpp*fFactor, and flags turn on only when
	/// aOpp is positive.
	/// </summary>
	public virtual void Modify_Weapons(EWEAPON_ATTRIB eID, float fFactor=1, int aOpp=1)
	{
		switch( eID )
		{
		case EWEAPON_ATTRIB.HIT_TYPE:
			// A zero or negative aOpp sets the type to 0 instead of restoring the baseline.
			FireComp.HitType = 0<aOpp? (int)fFactor : 0;
			break;
		case EWEAPON_ATTRIB.HIT_ADDIT:
			FireComp.HitAddit = 0<aOpp? (int)fFactor : 0;
			break;
		case EWEAPON_ATTRIB.HIT_DAMAGE: {
			int		nID = (int)EWEAPON_ATTRIB.HIT_DAMAGE;
			float	nVal = allBackValue[nID];
			allCachedValue[nID] += aOpp*fFactor;
			// Bonuses add as fractions of the base. Base 10 with +0.2 and +0.3 cached and
			// attenuation 0.81 gives 10*1.5*0.81 = 12.15. The next line floors the result at half
			// the base, so a total of -0.8 gives 2, which is raised to 5.
			FireComp.HitDamage = nVal*(1+allCachedValue[nID]) * fDamageAtten;
			FireComp.HitDamage = Mathf.Max(nVal*0.5f, FireComp.HitDamage);
			} break;
		case EWEAPON_ATTRIB.HIT_RADIUS: {
			int		nID = (int)EWEAPON_ATTRIB.HIT_RADIUS;
			float	nVal = allBackValue[nID];
			allCachedValue[nID] += aOpp*fFactor;
			// Offsets sum, so +1 followed by a -1 (aOpp -1) brings the radius back to the
			// baseline.
			FireComp.HitRadius = nVal + allCachedValue[nID];
			} break;
		case EWEAPON_ATTRIB.HIT_MOMENTUM: {
			int		nID = (int)EWEAPON_ATTRIB.HIT_MOMENTUM;
			float	nVal = allBackValue[nID];
			allCachedValue[nID] += aOpp*fFactor;
			FireComp.HitMomentum = Mathf.Max(0, nVal + allCachedValue[nID]);
			} break;

		case EWEAPON_ATTRIB.AMMO_SIZE: {
			int		nID = (int)EWEAPON_ATTRIB.AMMO_SIZE;
			float	nVal = allBackValue[nID];
			// The ammo attributes keep only the latest value. The magazine takes it as the whole
			// size rather than an offset from the baseline, so callers pass the full size, as each
			// doModifyAmmoSize does.
			allCachedValue[nID] = aOpp*fFactor;
			AmmoComp.AmmoMagSize = (int)(aOpp*fFactor);
			} break;
		case EWEAPON_ATTRIB.AMMO_RELOAD: {
			int		nID = (int)EWEAPON_ATTRIB.AMMO_RELOAD;
			float	nVal = allBackValue[nID];
			allCachedValue[nID] = aOpp*fFactor;
			// Reload time is the baseline plus only the most recent offset; an earlier offset is
			// replaced, not summed.
			AmmoComp.AmmoReloadTime = (nVal+allCachedValue[nID]);
			} break;
		case EWEAPON_ATTRIB.AMMO_SPARE: {
			int		nID = (int)EWEAPON_ATTRIB.AMMO_SPARE;
			float	nVal = allBackValue[nID];
			allCachedValue[nID] = aOpp*fFactor;
			AmmoComp.AmmoSpareAmmo = (int)(nVal + allCachedValue[nID]);
			// Spare ammo calls AmmoUpdated itself; for AMMO_SIZE the callers make that call.
			AmmoComp.AmmoUpdated();
			} break;

		// These cases add straight onto live fields with no cache slot. Undoing one needs the same
		// factor with aOpp -1, or ResetComponent, which writes the saved values back.
		case EWEAPON_ATTRIB.FIRE_RANGE:
			FireComp.MaxFireRange += (aOpp*fFactor);
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.MaxLimitDistance += (aOpp*fFactor);
			}
			break;
		case EWEAPON_ATTRIB.FIRE_SPREED:
			FireComp.FireSpread += (aOpp*fFactor);
			break;
		case EWEAPON_ATTRIB.FIRE_INTERVAL:
			FireComp.MaxFireInterval += (aOpp*fFactor);
			break;

		case EWEAPON_ATTRIB.B_TRACK:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.bShouldHoming = 0 < aOpp;
				// for Fire_Staff
				FireComp.HitRadius = (1.5f*aOpp*fFactor);
			}
			break;
		case EWEAPON_ATTRIB.B_BOUNCE:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.bShouldBounce = 0 < aOpp;
				// The bounce count accumulates and is clamped at 0 after each change, while the
				// through count below is overwritten.
				ProjectileComp.ProjData.MaxBounceCount += (int)(aOpp*fFactor);
				ProjectileComp.ProjData.MaxBounceCount = Mathf.Max(0, ProjectileComp.ProjData.MaxBounceCount);
			}
			break;
		case EWEAPON_ATTRIB.B_THROUGH:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.bShouldThrough = 0 < aOpp;
				ProjectileComp.ProjData.MaxThroughCount = (int)(aOpp*fFactor) ;
				ProjectileComp.ProjData.MaxThroughCount = Mathf.Max( 0, ProjectileComp.ProjData.MaxThroughCount );
			}
			break;
		case EWEAPON_ATTRIB.B_EXPLOSIVE:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.bShouldExplode = 0 < aOpp;
				// fFactor 1 gives radius 3. A negative aOpp gives -3, which is clamped to 0, and
				// it also clears the flag. EXPLODE_RADIUS later adds onto this value.
				ProjectileComp.ProjData.ExplodeRadius = (3*aOpp*fFactor);
				ProjectileComp.ProjData.ExplodeRadius = Mathf.Max( 0, ProjectileComp.ProjData.ExplodeRadius );
			}
			break;
		case EWEAPON_ATTRIB.B_PIERCEDWALL:
			// Line-of-sight checks stay on only for a negative aOpp, so aOpp 0 turns off both the
			// check and wall piercing.
			FireComp.NeedCheckLOS = 0 > aOpp;
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.bShouldPiercedWall = 0 < aOpp;
			}
			break;

		case EWEAPON_ATTRIB.ZOOM_SCALE:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.ZoomScale += (aOpp*fFactor);
			}
			break;
		case EWEAPON_ATTRIB.ZOOM_TOSCALE:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.ZoomTOScale += (aOpp*fFactor);
			}
			break;

		case EWEAPON_ATTRIB.PROJECTILE_SPEED:
			if( null != ProjectileComp ) {
				float	fVelInit = ProjectileComp.ProjData.InitialMoveSpeed;
				float	fVelMax = ProjectileComp.ProjData.MaxMoveSpeed;
				float	fFacVel = (aOpp*fFactor);
				// Both speeds shift by the same amount and neither goes below 5; initial speed 8
				// with -10 becomes 5.
				ProjectileComp.ProjData.InitialMoveSpeed = Mathf.Max( 5, fVelInit+fFacVel );
				ProjectileComp.ProjData.MaxMoveSpeed = Mathf.Max( 5, fVelMax+fFacVel );
			}
			break;
		case EWEAPON_ATTRIB.SHOULD_APPLY_GRAVITY:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.bShouldApplyGravity = (0f < (aOpp*fFactor));
			}
			break;
		case EWEAPON_ATTRIB.PROJECTILE_GRAVITY_SCALE:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.ProjectileGravityScale = (aOpp*fFactor);
			}
			break;
		case EWEAPON_ATTRIB.TRAJECTORY_METHOD:
			if( null != ProjectileComp ) {
				if( 0 < aOpp ) {
					// fFactor carries the EWEAPON_TRAJECTORY value. A zero or negative aOpp falls
					// back to LINEAR.
					ProjectileComp.ProjData.Trajectory = (EWEAPON_TRAJECTORY)(int)fFactor;
				}
				else {
					ProjectileComp.ProjData.Trajectory = (EWEAPON_TRAJECTORY.LINEAR);
				}
			}
			break;
		case EWEAPON_ATTRIB.TRAJECTORY_ANTIGRAVITY:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.bAntiGravity = 0 < aOpp? true : false;
			}
			break;

		case EWEAPON_ATTRIB.EXPLODE_FACTOR:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.ExplodeFactor += (aOpp*fFactor);
			}
			break;
		case EWEAPON_ATTRIB.EXPLODE_RADIUS:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.ExplodeRadius += (aOpp*fFactor);
			}
			break;
		}
	}
	/// <summary>
	/// Records the bullet type and sets HasMomentum to true, then takes the prefab from the
	/// FactoryProjectiles singleton. Laser beam and lightsaber turn momentum off again. An id
	/// without a case keeps the previous PrefabClass.
	/// </summary>
	public virtual void Modify_Bullet(int aID)
	{
		EWEAPON_BULLET	eID = (EWEAPON_BULLET)aID;

		if( null != ProjectileComp ) {
			ProjectileComp.ProjData.PrefabBullet = eID;
			ProjectileComp.HasMomentum = true;
		}

		switch( eID )
		{
		// regular shot bullet
		case EWEAPON_BULLET.BOMB:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.PrefabClass = MonoSingleton<FactoryProjectiles>.Instance.Proj_BOMB;
			}
			break;
		case EWEAPON_BULLET.ARROW:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.PrefabClass = MonoSingleton<FactoryProjectiles>.Instance.Proj_ARROW;
			}
			break;
		case EWEAPON_BULLET.BULLET:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.PrefabClass = MonoSingleton<FactoryProjectiles>.Instance.Proj_BULLET;
			}
			break;
		case EWEAPON_BULLET.KNIFE:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.PrefabClass = MonoSingleton<FactoryProjectiles>.Instance.Proj_KNIFE;
			}
			break;
		case EWEAPON_BULLET.RUBBER:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.PrefabClass = MonoSingleton<FactoryProjectiles>.Instance.Proj_RUBBER;
			}
			break;
		case EWEAPON_BULLET.GLODENS:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.PrefabClass = MonoSingleton<FactoryProjectiles>.Instance.Proj_GLODENS;
			}
			break;
		case EWEAPON_BULLET.FIREBALL:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.PrefabClass = MonoSingleton<FactoryProjectiles>.Instance.Proj_FIREBALL;
			}
			break;
		case EWEAPON_BULLET.LASERBEAM:
			if( null != ProjectileComp ) {
				ProjectileComp.HasMomentum = false;
				ProjectileComp.ProjData.PrefabClass = MonoSingleton<FactoryProjectiles>.Instance.Proj_LASERBEAM;
			}
			break;
		case EWEAPON_BULLET.LIGHTSABER:
			if( null != ProjectileComp ) {
				ProjectileComp.HasMomentum = false;
				ProjectileComp.ProjData.PrefabClass = MonoSingleton<FactoryProjectiles>.Instance.Proj_LIGHTSWORD;
			}
			break;
		// thrower bomb
		case EWEAPON_BULLET.GASBOMB:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.PrefabClass = MonoSingleton<FactoryProjectiles>.Instance.Proj_GASBOMB;
			}
			break;
		case EWEAPON_BULLET.DYNAMITE:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.PrefabClass = MonoSingleton<FactoryProjectiles>.Instance.Proj_DYNAMITE;
			}
			break;
		case EWEAPON_BULLET.SUPERSBOMB:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.PrefabClass = MonoSingleton<FactoryProjectiles>.Instance.Proj_SUPERSBOMB;
			}
			break;
		case EWEAPON_BULLET.TRACEMISSILE:
			if( null != ProjectileComp ) {
				ProjectileComp.ProjData.PrefabClass = MonoSingleton<FactoryProjectiles>.Instance.Proj_TRACEMISSILE;
			}
			break;
		}
	}
	/// <summary>
	/// Each case passes needSort false, and the active list is sorted once at the end. Attenuation
	/// is then derived again, since the forward count may have changed.
	/// </summary>
	public virtual void Modify_Barrage(int aID, int aLV)
	{
		EWEAPON_BARRAGE	eID = (EWEAPON_BARRAGE)aID;
		switch( eID )
		{
		case EWEAPON_BARRAGE.FORWARD:
			modifyBarrageForward(aLV);
			break;
		case EWEAPON_BARRAGE.CONTINUE:
			FireComp.FireMultipleCount = aLV;
			FireComp.FireMultipleTime = 0.2f;
			break;
		case EWEAPON_BARRAGE.LEFT_RIGHT:
			// Level 1 opens slots 3 and 4, and level 2 opens 6 and 7. Any other level only sets
			// LRNums.
			FireComp.LRNums = aLV;
			if( aLV == 1 ) {
				doActiveMuzzle( 3, false );
				doActiveMuzzle( 4, false );
			}
			else
			if( aLV == 2 ) {
				doActiveMuzzle( 6, false );
				doActiveMuzzle( 7, false );
			}
			break;
		case EWEAPON_BARRAGE.SCATTERING:
			FireComp.LRNums = aLV;
			// Level 1 closes slots 5 and 6 and opens 3 and 4, while level 2 opens 5 and 6.
			// BACKWARD also uses slot 5.
			if( aLV == 1 ) {
				doDeactiveMuzzle( 5, false );
				doDeactiveMuzzle( 6, false );
				doActiveMuzzle( 3, false );
				doActiveMuzzle( 4, false );
			}
			else
			if( aLV == 2 ) {
				doActiveMuzzle( 5, false );
				doActiveMuzzle( 6, false );
			}
			break;
		case EWEAPON_BARRAGE.BACKWARD:
			// BackNums is set to 1 whatever aLV is.
			FireComp.BackNums = 1;
			doActiveMuzzle( 5, false );
			break;
		case EWEAPON_BARRAGE.FORWARD_3:
			modifyBarrageForward(3);
			break;
		case EWEAPON_BARRAGE.SIDE_4:
			// Each inner call also sorts and re-applies attenuation, and this outer call then does
			// both once more.
			Modify_Barrage((int)EWEAPON_BARRAGE.BACKWARD, 1);
			Modify_Barrage((int)EWEAPON_BARRAGE.LEFT_RIGHT, 1);
			break;
		}
		FireComp.MuzzleActives.Sort();
		doApplyDamageAtten();
	}

	public virtual void Modify_Specify(int aID) {
	}

	public virtual void Modify_Genius(int aID) {
	}
	
	protected void doActiveMuzzle(int index, bool needSort=false)
	{
		// The slot is shifted by MuzzleOff before FireComp sees it.
		FireComp.ActiveMuzzle(MuzzleOff+index, needSort);
	}
	protected void doDeactiveMuzzle(int index, bool needSort=false)
	{
		FireComp.DeactiveMuzzle(MuzzleOff+index, needSort);
	}
	protected void	modifyMuzzleBody(Sprite SP)
	{
		// Null entries in MuzzleInfos are skipped, here and in modifyMuzzleColor.
		for( int nInf = 0; nInf < FireComp.MuzzleInfos.Length; nInf++ ) {
			Muzzle_Component mzlComp = FireComp.MuzzleInfos[nInf];
			if( null != mzlComp ) {
				mzlComp.SetBody( SP );
			}
		}
	}
	protected void modifyMuzzleColor(Color cr)
	{
		for( int nInf = 0; nInf < FireComp.MuzzleInfos.Length; nInf++ ) {
			Muzzle_Component mzlComp = FireComp.MuzzleInfos[nInf];
			if( null != mzlComp ) {
				mzlComp.SetColor( cr );
			}
		}
	}

	/// <summary>
	/// Level 3 opens slots 0 to 2, and level 2 closes 0 and opens 1 and 2. Any other level,
	/// including 1, opens slot 0 only.
	/// </summary>
	protected virtual void modifyBarrageForward(int aLV)
	{
		FireComp.ForwardNums = aLV;
		if( aLV == 3 ) {
			doActiveMuzzle( 0, false );
			doActiveMuzzle( 1, false );
			doActiveMuzzle( 2, false );
		}
		else
		if( aLV == 2 ) {
			doDeactiveMuzzle( 0, false );
			doActiveMuzzle( 1, false );
			doActiveMuzzle( 2, false );
		}
		else {
			doActiveMuzzle( 0, false );
		}
	}
	// --- backup & reset the weapon component attributies
	protected void	doInitCachedVal()
	{
		for( int ni = 0; ni < 62; ni++ )
		{
			allCachedValue[ni] = 0;
			allBackValue[ni] = 0;
		}
	}

	/// <summary>
	/// Allocates fresh arrays and records the current values. Flags are stored as 1 or 0 so that
	/// allValueReset can compare them with 1.
	/// </summary>
	protected virtual void	allValueBackup()
	{
		allCachedValue = new float[62];
		allBackValue = new float[62];
		doInitCachedVal();

		allBackValue[(int)EWEAPON_ATTRIB.HIT_TYPE] = FireComp.HitType;
		allBackValue[(int)EWEAPON_ATTRIB.HIT_ADDIT] = FireComp.HitAddit;
		allBackValue[(int)EWEAPON_ATTRIB.HIT_DAMAGE] = FireComp.HitDamage;
		allBackValue[(int)EWEAPON_ATTRIB.HIT_RADIUS] = FireComp.HitRadius;
		allBackValue[(int)EWEAPON_ATTRIB.HIT_MOMENTUM] = FireComp.HitMomentum;

		allBackValue[(int)EWEAPON_ATTRIB.AMMO_SIZE] = AmmoComp.AmmoMagSize;
		allBackValue[(int)EWEAPON_ATTRIB.AMMO_SPARE] = AmmoComp.AmmoSpareAmmo;
		allBackValue[(int)EWEAPON_ATTRIB.AMMO_RELOAD] = AmmoComp.AmmoReloadTime;

		allBackValue[(int)EWEAPON_ATTRIB.FIRE_RANGE] = FireComp.MaxFireRange;
		allBackValue[(int)EWEAPON_ATTRIB.FIRE_SPREED] = FireComp.FireSpread;
		allBackValue[(int)EWEAPON_ATTRIB.FIRE_INTERVAL] = FireComp.MaxFireInterval;
		allBackValue[(int)EWEAPON_ATTRIB.FIRE_MULTIPLE] = FireComp.FireMultipleCount;

		if( null != ProjectileComp ) {
			allBackValue[(int)EWEAPON_ATTRIB.B_TRACK] = ProjectileComp.ProjData.bShouldHoming ? 1 : 0;
			allBackValue[(int)EWEAPON_ATTRIB.B_BOUNCE] = ProjectileComp.ProjData.bShouldBounce ? 1 : 0;
			allBackValue[(int)EWEAPON_ATTRIB.B_THROUGH] = ProjectileComp.ProjData.bShouldThrough ? 1 : 0;
			allBackValue[(int)EWEAPON_ATTRIB.B_EXPLOSIVE] = ProjectileComp.ProjData.bShouldExplode ? 1 : 0;
			allBackValue[(int)EWEAPON_ATTRIB.B_PIERCEDWALL] = ProjectileComp.ProjData.bShouldPiercedWall ? 1 : 0;

			allBackValue[(int)EWEAPON_ATTRIB.ZOOM_SCALE] = ProjectileComp.ProjData.ZoomScale;
			allBackValue[(int)EWEAPON_ATTRIB.ZOOM_TOSCALE] = ProjectileComp.ProjData.ZoomTOScale;

			allBackValue[(int)EWEAPON_ATTRIB.PROJECTILE_SPEED] = ProjectileComp.ProjData.InitialMoveSpeed;
			// Max move speed and limit distance go in the two slots right after PROJECTILE_SPEED,
			// and allValueReset reads them back from the same offsets.
			allBackValue[(int)EWEAPON_ATTRIB.PROJECTILE_SPEED+1] = ProjectileComp.ProjData.MaxMoveSpeed;
			allBackValue[(int)EWEAPON_ATTRIB.PROJECTILE_SPEED+2] = ProjectileComp.ProjData.MaxLimitDistance;

			allBackValue[(int)EWEAPON_ATTRIB.SHOULD_APPLY_GRAVITY] = ProjectileComp.ProjData.bShouldApplyGravity ? 1 : 0;
			allBackValue[(int)EWEAPON_ATTRIB.PROJECTILE_GRAVITY_SCALE] = ProjectileComp.ProjData.ProjectileGravityScale;

			allBackValue[(int)EWEAPON_ATTRIB.TRAJECTORY_METHOD] = (int)ProjectileComp.ProjData.Trajectory;
			allBackValue[(int)EWEAPON_ATTRIB.TRAJECTORY_ANTIGRAVITY] = ProjectileComp.ProjData.bAntiGravity ? 1 : 0;

			allBackValue[(int)EWEAPON_ATTRIB.EXPLODE_FACTOR] = ProjectileComp.ProjData.ExplodeFactor;
			allBackValue[(int)EWEAPON_ATTRIB.EXPLODE_RADIUS] = ProjectileComp.ProjData.ExplodeRadius;

			bulletVal = ProjectileComp.ProjData.PrefabBullet;
			bulletClass = ProjectileComp.ProjData.PrefabClass;
		}

		// Barrage counters start at one forward muzzle and no side or back muzzles, which gives an
		// attenuation of 1.0.
		FireComp.ForwardNums = 1;
		FireComp.BackNums = 0;
		FireComp.LRNums = 0;
		// Saves the transforms of the first MuzzleCount entries of MuzzleInfos. Each entry's
		// transform is read directly, so none may be null here.
		allLocalInfo = new TMuzzleBack[FireComp.MuzzleCount];
		for( int ni = 0; ni < FireComp.MuzzleCount; ni++ )
		{
			allLocalInfo[ni] = new TMuzzleBack();

			allLocalInfo[ni].localPos = FireComp.MuzzleInfos[ni].transform.localPosition;
			allLocalInfo[ni].localScale = FireComp.MuzzleInfos[ni].transform.localScale;
		}
	}

	/// <summary>
	/// Needs allValueBackup to have run first, since it iterates allLocalInfo and reads the saved
	/// bullet prefab.
	/// </summary>
	protected virtual void allValueReset()
	{
		FireComp.HitType = (int)allBackValue[(int)EWEAPON_ATTRIB.HIT_TYPE];
		FireComp.HitAddit = (int)allBackValue[(int)EWEAPON_ATTRIB.HIT_ADDIT];
		FireComp.HitDamage = allBackValue[(int)EWEAPON_ATTRIB.HIT_DAMAGE];
		FireComp.HitRadius = allBackValue[(int)EWEAPON_ATTRIB.HIT_RADIUS];
		FireComp.HitMomentum = allBackValue[(int)EWEAPON_ATTRIB.HIT_MOMENTUM];

		AmmoComp.AmmoMagSize = (int)allBackValue[(int)EWEAPON_ATTRIB.AMMO_SIZE];
		AmmoComp.AmmoSpareAmmo = (int)allBackValue[(int)EWEAPON_ATTRIB.AMMO_SPARE];
		AmmoComp.AmmoReloadTime = allBackValue[(int)EWEAPON_ATTRIB.AMMO_RELOAD];

		FireComp.FireSpread = allBackValue[(int)EWEAPON_ATTRIB.FIRE_SPREED];
		FireComp.MaxFireRange = allBackValue[(int)EWEAPON_ATTRIB.FIRE_RANGE];
		FireComp.MaxFireInterval = allBackValue[(int)EWEAPON_ATTRIB.FIRE_INTERVAL];
		FireComp.FireMultipleCount = (int) allBackValue[(int)EWEAPON_ATTRIB.FIRE_MULTIPLE];

		if( null != ProjectileComp ) {
			ProjectileComp.ProjData.PrefabBullet = bulletVal;
			ProjectileComp.ProjData.PrefabClass = bulletClass;

			ProjectileComp.ProjData.bShouldHoming = 1.0f == allBackValue[(int)EWEAPON_ATTRIB.B_TRACK];
			ProjectileComp.ProjData.bShouldBounce = 1.0f == allBackValue[(int)EWEAPON_ATTRIB.B_BOUNCE];
			ProjectileComp.ProjData.bShouldThrough = 1.0f == allBackValue[(int)EWEAPON_ATTRIB.B_THROUGH];
			ProjectileComp.ProjData.bShouldExplode = 1.0f == allBackValue[(int)EWEAPON_ATTRIB.B_EXPLOSIVE];
			ProjectileComp.ProjData.bShouldPiercedWall = 1.0f == allBackValue[(int)EWEAPON_ATTRIB.B_PIERCEDWALL];
			// Bounce and through counts have no saved value, so they go back to 0.
			ProjectileComp.ProjData.MaxBounceCount = 0;
			ProjectileComp.ProjData.MaxThroughCount = 0;

			ProjectileComp.ProjData.ZoomScale = allBackValue[(int)EWEAPON_ATTRIB.ZOOM_SCALE];
			ProjectileComp.ProjData.ZoomTOScale = allBackValue[(int)EWEAPON_ATTRIB.ZOOM_TOSCALE];

			ProjectileComp.ProjData.InitialMoveSpeed = allBackValue[(int)EWEAPON_ATTRIB.PROJECTILE_SPEED];
			ProjectileComp.ProjData.MaxMoveSpeed = allBackValue[(int)EWEAPON_ATTRIB.PROJECTILE_SPEED+1];
			ProjectileComp.ProjData.MaxLimitDistance = allBackValue[(int)EWEAPON_ATTRIB.PROJECTILE_SPEED+2];

			ProjectileComp.ProjData.bShouldApplyGravity = 1.0f == allBackValue[(int)EWEAPON_ATTRIB.SHOULD_APPLY_GRAVITY];
			ProjectileComp.ProjData.ProjectileGravityScale = allBackValue[(int)EWEAPON_ATTRIB.PROJECTILE_GRAVITY_SCALE];

			ProjectileComp.ProjData.Trajectory = (EWEAPON_TRAJECTORY)(int)allBackValue[(int)EWEAPON_ATTRIB.TRAJECTORY_METHOD];
			ProjectileComp.ProjData.bAntiGravity = 1 == allBackValue[(int)EWEAPON_ATTRIB.TRAJECTORY_ANTIGRAVITY];

			ProjectileComp.ProjData.ExplodeFactor  = allBackValue[(int)EWEAPON_ATTRIB.EXPLODE_FACTOR];
			ProjectileComp.ProjData.ExplodeRadius = allBackValue[(int)EWEAPON_ATTRIB.EXPLODE_RADIUS];
		}

		FireComp.ForwardNums = 1;
		FireComp.BackNums = 0;
		FireComp.LRNums = 0;
		// Moves each muzzle back to the position and scale saved at backup.
		for( int ni = 0; ni < allLocalInfo.Length; ni++ )
		{
			FireComp.MuzzleInfos[ni].transform.localPosition = allLocalInfo[ni].localPos;
			FireComp.MuzzleInfos[ni].transform.localScale = allLocalInfo[ni].localScale;
		}
	}
}
