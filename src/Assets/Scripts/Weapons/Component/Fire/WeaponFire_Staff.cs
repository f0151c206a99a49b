/*
 * Runs a staff that either throws shots or, when the projectile data has bAntiGravity set, keeps
 * firing flame bursts. For thrown shots the staff swings on release, unless the press was
 * cancelled; the anti-gravity mode fires from PendingFire, at most once per fire interval while
 * ammo lasts. When firing stops the reload timer starts. Update then returns one ammo each reload
 * period while the weapon is idle and any ammo is used. realFireFactor and realDmgFactor scale the
 * trace distance and damage passed to each projectile, and are reset to 1 before each shot.
 */
using DG.Tweening;
using UnityEngine;

public class WeaponFire_Staff : WeaponFireComponent {
    [SerializeField] protected Transform StaffBody;

    protected WeaponProjectileComponent ProjectileComp;
    protected WeaponMC_Staff ModifierComp;

    // 对应的参数：MuzzleTime, ReloadTime
    protected float nextFireTime = 0f;
    /// <summary>
    /// Seconds left until the next ammo is returned; zero means no refill is pending.
    /// </summary>
    protected float ReloadElapsedTime = 0f;

    protected float realFireFactor = 1f;
    protected float realDmgFactor = 1f;

    public override void InitializeComponent() {
        base.InitializeComponent();

        ProjectileComp = gameObject.GetComponent<WeaponProjectileComponent>();
        ModifierComp = gameObject.GetComponent<WeaponMC_Staff>();
        realFireFactor = 1f;
        realDmgFactor = 1f;

        nextFireTime = 0f;
        ReloadElapsedTime = 0f;
    }
    public override void UpdateComponent(float deltaTime) {
        base.UpdateComponent( deltaTime );

        // Reloading
        if ( 0 < ReloadElapsedTime && !IsFiring() && !OwnerWeapon.IsReloading ) {
            ReloadElapsedTime -= deltaTime;
            if ( 0 >= ReloadElapsedTime ) {
                int addNum = 1;
                OwnerWeapon.AmmosComp.AddAmmo(addNum);
                ReloadElapsedTime = 0;
                if ( 0 < OwnerWeapon.AmmosComp.AmmoUsedCount ) {
                    ReloadElapsedTime = OwnerWeapon.AmmosComp.AmmoReloadTime;
                }
            }
        }
    }

    public override void NotifyActivate() {
        base.NotifyActivate();

        nextFireTime = 0f;
        ReloadElapsedTime = 0f;
    }

    protected int getConsumeAmmo() {
        int consumeAmmo = 1;
        return consumeAmmo;
    }
    
    /// <summary>
    /// A press without enough ammo does nothing. Otherwise the first anti-gravity burst waits one
    /// fire interval.
    /// </summary>
    public override void StartFire() {
        int consumeAmmo = getConsumeAmmo();
        if ( OwnerWeapon.HasEnoughAmmo( consumeAmmo ) ) {
            base.StartFire();
            realFireFactor = 1f;
            realDmgFactor = 1f;
            
            float fireInterval = getCurrFireInterval();
            nextFireTime = Time.time + fireInterval;
        }
    }
    
    /// <summary>
    /// A release that isn't a cancel throws one shot, unless the data has bAntiGravity set. The
    /// reload timer starts here unless it is already counting.
    /// </summary>
    public override void StopFire(bool isCancel) {
        if ( isPendingFire && !isCancel ) {
            if ( !ProjectileComp.ProjData.bAntiGravity ) {
                doThrowFire();
            }

            realFireFactor = 1;
            realDmgFactor = 1;
        }

        base.StopFire(isCancel);
        
        if ( 0f >= ReloadElapsedTime ) {
            ReloadElapsedTime = OwnerWeapon.AmmosComp.AmmoReloadTime;
        }
    }

    /// <summary>
    /// Only anti-gravity staffs fire while the button is held; thrown staffs fire in StopFire.
    /// </summary>
    public override void PendingFire() {
        if ( isPendingFire && ProjectileComp.ProjData.bAntiGravity ) {
            doPendingFire();
        }
    }

    protected void doPendingFire() {
        float currTime = Time.time;
        int consumeAmmo = getConsumeAmmo();
        if (!OwnerWeapon.HasEnoughAmmo(consumeAmmo)) {
            return;
	    }

        if (nextFireTime > currTime) {
            return;
        }
        doThrowFire();
        float fireInterval = getCurrFireInterval();
        nextFireTime = currTime + fireInterval;
    }

    protected void doThrowFire() {
        realDmgFactor = 1f;
        realFireFactor = 1f;
        FireAmmunition();
    }

    protected void doStaff_Swing() {
        if ( null != StaffBody ) {
            StaffBody.DOKill(false);
            Sequence swingSequence = DOTween.Sequence();
            Vector3 backRotate = new Vector3(-128, -35, -140);
            swingSequence.Append( StaffBody.DOLocalRotate(backRotate + Vector3.up * -20, 0.05f) );
            swingSequence.Append( StaffBody.DOLocalRotate(backRotate, 0.05f) );
        }
    }

    /// <summary>
    /// In anti-gravity mode each active muzzle gets a flame burst while ammo suffices. Otherwise
    /// the staff swings and fires projectiles.
    /// </summary>
    public override void doFireAmmunition() {
        if ( ProjectileComp.ProjData.bAntiGravity ) {
            for (int i = 0; i < MuzzleActives.Count; ++i) {
	        	int consumeAmmo = getConsumeAmmo();
	            if (!OwnerWeapon.HasEnoughAmmo(consumeAmmo)) {
	                return;
	            }
	            
                int actMuzzle = MuzzleActives[i];
                doFire_FlameBurn(actMuzzle);
                doPlayMuzzleEffect(actMuzzle);
            }

        } else {
            doStaff_Swing();

            float lastDmgFactor = realDmgFactor;
            int activeCount = MuzzleActives.Count;
            // Sniper mode fires one projectile from the first muzzle, with damage times the active
            // count and a scale of 0.2 per muzzle: 3 muzzles give ×3 damage and 0.6 scale. Muzzle
            // effects still play on all muzzles.
            if ( ModifierComp.HasSniper ) {
                float dmgFactor = activeCount;
                float offFactor = activeCount * 0.2f;

                int actMuzzle = MuzzleActives[0];
                realDmgFactor *= dmgFactor;
                doFire_Normal( actMuzzle, offFactor );
                for (int i = 0; i < activeCount; ++i) {
                    actMuzzle = MuzzleActives[i];
                    doPlayMuzzleEffect(actMuzzle);
                }

            } else {
                // Damage grows by 0.7 for each extra fire count: a FireMultipleCount of 2 gives
                // ×2.4. Each muzzle then costs one ammo, and firing stops at the first muzzle that
                // can't be paid for.
                float dmgFactor = 1f + FireMultipleCount * 0.7f;

                realDmgFactor *= dmgFactor;
                for (int i = 0; i < activeCount; ++i) {
                	int consumeAmmo = getConsumeAmmo();
		            if (!OwnerWeapon.HasEnoughAmmo(consumeAmmo)) {
		                return;
		            }

                    int actMuzzle = MuzzleActives[i];
                    doFire_Normal(actMuzzle, 0);
                    doPlayMuzzleEffect(actMuzzle);
                    
		            OwnerWeapon.ConsumeAmmo(consumeAmmo);
                }
                realDmgFactor = lastDmgFactor;
            }
        }
    }

    /// <summary>
    /// The projectile spawns with identity rotation; aim direction, trace distance and both factors
    /// are passed in afterwards through ProcessProjectileFire.
    /// </summary>
    protected void doFire_Normal(int muzzleID, float scaleFactor = 0f) {
        Vector3 startTrace = GetAimStartTrace(muzzleID);
        Quaternion startRotate = Quaternion.identity;

        AProjectile spawnProjectile = ProjectileComp.SpawnProjectile(
            startTrace,
            startRotate
        );

        if (null != spawnProjectile)
        {
            Vector3 aimDir = GetAimRotate(muzzleID, true);
            float breakOffset = GetAimOffset(startTrace);
            float aimTraceDist = ProjectileComp.CalcTraceDist(breakOffset, realFireFactor);
            ProjectileComp.ProcessProjectileFire(
                muzzleID,
                spawnProjectile,
                aimDir,
                aimTraceDist,
                realFireFactor,
                realDmgFactor,
                scaleFactor
            );
        }
    }

    /// <summary>
    /// The burst is placed along the aim at half the trace distance. If the spawned object has an
    /// AExplosion, the instigator is made its owner and it is applied with data refreshed by
    /// ProcessFireData.
    /// </summary>
    protected void doFire_FlameBurn(int muzzleID) {
        Vector3 startTrace = GetAimStartTrace(muzzleID);
        Vector3 aimDir = GetAimRotate(muzzleID, true);
        float breakOffset = GetAimOffset(startTrace);
        float aimTraceDist = ProjectileComp.CalcTraceDist(breakOffset, realFireFactor);
        aimTraceDist *= 0.5f;

        ProjectileComp.ProcessFireData(1, 1);
        GameObject FlameExplode = ProjectileHelper.DOFX_ImpactExplode(ProjectileComp.ProjData,
            ModifierComp.FX_Flames, startTrace + aimDir.normalized * aimTraceDist,
            Vector3.zero, OwnerWeapon.Instigator.IsLocalPlayer, true);
        if (null != FlameExplode) {
            AExplosion Explode = FlameExplode.GetComponent<AExplosion>();
            if (null != Explode) {
                Explode.SetOwner( OwnerWeapon.Instigator );
                Explode.Apply( ProjectileComp.ProjData );
            }
        }
    }
}
