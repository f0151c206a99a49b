/*
 * Fires bullets on an interval while the trigger is held, with bursts, ammo handling and muzzle
 * selection. PendingFire runs doPendingFire while firing. That method alternates between a main
 * shot gated by nextFireTime and follow-up burst shots gated by nextMultiFireTime, with
 * currFireCount counting down the burst. Each shot goes to every muzzle or to the next muzzle in
 * turn. Each muzzle rolls its own ammo cost and fires either one bullet or a fan of shotgun
 * pellets. UpdateComponent also adds one ammo every timer tick while idle and not reloading.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class WeaponFire_Firearms : WeaponFireComponent
{
    /// <summary>
    /// Position in MuzzleActives used by the previous single-muzzle shot; -1 makes the next shot
    /// use position 0.
    /// </summary>
    public int CurrMuzzle = -1;
    protected WeaponProjectileComponent ProjectileComp = null;
    protected TimerElapsed autoAddAmmo = null;
    public bool FirstBulletDelay = false;
    public bool HasGenius_Affluent = false;
    public bool HasGatlin = false;
    public bool HasShotgun = false;
    public bool HasSameTime = false;
    public List<Vector3> PelletOffset = null;

    /// <summary>
    /// Burst shots still to fire after the current main shot.
    /// </summary>
    protected int currFireCount = 0;
    protected float nextFireTime = 0f;
    protected float nextMultiFireTime = 0f;

    public override void InitializeComponent()
    {
        base.InitializeComponent();
        ProjectileComp = gameObject.GetComponent<WeaponProjectileComponent>();
        autoAddAmmo = new TimerElapsed(0.5f);
        nextMultiFireTime = 0f;
        currFireCount = 0;
        nextFireTime = 0f;
        CurrMuzzle = -1;

        HasGenius_Affluent = false;
        HasGatlin = false;
        HasShotgun = false;
        HasSameTime = false;
        PelletOffset.Clear();
    }

    public override void UpdateComponent(float deltaTime)
    {
        base.UpdateComponent(deltaTime);

        for (int i = 0; i < MuzzleActives.Count; ++i)
        {
            int muzzleID = MuzzleActives[i];
            // Only muzzles of type Muzzle_Firearms get updated here.
            Muzzle_Firearms muzzle = MuzzleInfos[muzzleID] as Muzzle_Firearms;
            if (null != muzzle)
            {
                muzzle.UpdateMuzzle(deltaTime);
            }
        }
        // The timer was built with 0.5, so idle weapons regain one ammo per tick when not firing
        // and not reloading.
        if(autoAddAmmo.IsReady(true))
        {
            if(!IsFiring() && !OwnerWeapon.IsReloading)
            {
                int AddCount = 1;
                OwnerWeapon.AmmosComp.AddAmmo(AddCount);
            }
        }
    }

    public override void NotifyActivate()
    {
        base.NotifyActivate();
        CurrMuzzle = -1;
        nextFireTime = 0f;
        currFireCount = 0;
        nextMultiFireTime = 0f;
        autoAddAmmo.Reset(0);
    }

    public override void StartFire()
    {
        base.StartFire();
        currFireCount = 0;
        nextMultiFireTime = 0f;
        // With FirstBulletDelay the first shot waits a full interval; otherwise nextFireTime keeps
        // its last value, so pressing again soon still waits out the previous interval.
        if (FirstBulletDelay)
        {
            float maxFireInterval = getCurrFireInterval();
            nextFireTime = Time.time + maxFireInterval;
        }
    }

    public override void StopFire(bool isCancel)
    {
        currFireCount = 0;
        nextMultiFireTime = 0f;
        base.StopFire(isCancel);
    }

    public override void PendingFire()
    {
        if (isPendingFire)
        {
            doPendingFire();
        }
    }

    /// <summary>
    /// Returns the ammo cost of one shot, 1 or 0. With HasGenius_Affluent there is a 1 in
    /// floor(HealthRate * 5) chance, at least 1, of a free shot: HealthRate 1 gives 1 in 5, 0.5
    /// gives 1 in 2, and below 0.4 every shot is free.
    /// </summary>
    protected int getConsumeAmmo()
    {
        int ConsumeAmmo = 1;


        if (HasGenius_Affluent)
        {
            int randPoint = Mathf.FloorToInt(OwnerWeapon.Instigator.HealthRate * 5f);
            randPoint = Mathf.Max(randPoint, 1);
            int randValue = UnityEngine.Random.Range(0, randPoint);
            if (0 == randValue)
            {
                ConsumeAmmo = 0;
            }
        }
        return ConsumeAmmo;
    }

    protected void doPendingFire()
    {
        // Laser beams take no follow-up shots; their burst count feeds damage instead.
        int multipleCount = ProjectileComp.IsUse_LaserBeam ? 0 : FireMultipleCount;
        float currTime = Time.time;
        if (OwnerWeapon.IsReloading)
        {
            OwnerWeapon.WaitReloading();
            return;
        }

        // This roll only decides whether the shot may go; each muzzle rolls its own cost again
        // when it fires.
        int ConsumeAmmo = getConsumeAmmo();

        if (!OwnerWeapon.HasEnoughAmmo(ConsumeAmmo))
        {
            OwnerWeapon.ReloadAmmo();
            return;
        }
        if (0 < currFireCount)
        {
            if (nextMultiFireTime > currTime)
            {
                return;
            }
            float PrevFireSpread = FireSpread;
            // Burst spread widens as the burst runs down: with multipleCount 3, extra spread is
            // 0.2, 0.4, 0.6 for currFireCount 3, 2, 1.
            FireSpread = FireSpread + (multipleCount - currFireCount + 1) * 0.2f;
            FireAmmunition();
            FireSpread = PrevFireSpread;
            --currFireCount;
        }
        else
        {
            if (nextFireTime > currTime)
            {
                return;
            }
            FireAmmunition();
            // A main shot arms the burst countdown.
            currFireCount = Mathf.Max(0, multipleCount);
        }
        float fireInterval = getCurrFireInterval();
        float offsetTime = 0f;
        // This is reset after burst shots too, so the next main shot waits a full interval after
        // the last burst shot.
        nextFireTime = currTime + fireInterval;
        if (0 < currFireCount)
        {
            // Sums 0.05 * (i - currFireCount) for i from currFireCount to multipleCount, e.g. 0,
            // 0.05 and 0.15 when 3, 2 and 1 shots remain out of 3, so gaps shorten as the burst
            // runs down.
            for (int i = currFireCount; i <= multipleCount; ++i)
            {
                offsetTime += (i - currFireCount) * 0.05f;
            }
        }
        nextMultiFireTime = currTime + (FireMultipleTime - offsetTime);
    }

    public override void doFireAmmunition()
    {
        doFire_Normal();
    }

    protected void doFire_Normal()
    {
        if (HasSameTime)
        {
            int MuzzleCount = MuzzleActives.Count;
            for (int i = 0; i < MuzzleCount; ++i)
            {
                doFire_OnceMuzzle(i);
            }
        }
        else
        {
            // Round robin over active muzzles: with 3 muzzles positions go 0, 1, 2, 0, ...
            doFire_OnceMuzzle(++CurrMuzzle);
            CurrMuzzle %= MuzzleActives.Count;
        }
    }

    /// <summary>
    /// muzzleID arrives as a position in MuzzleActives and is mapped to the real muzzle ID. Ammo is
    /// spent after spawning, by the amount rolled here.
    /// </summary>
    protected void doFire_OnceMuzzle(int muzzleID)
    {
        int ConsumeAmmo = getConsumeAmmo();
        if (!OwnerWeapon.HasEnoughAmmo(ConsumeAmmo))
        {
            OwnerWeapon.ReloadAmmo();
            return;
        }
        muzzleID %= MuzzleActives.Count;
        muzzleID = MuzzleActives[muzzleID];
        Vector3 StartTrace = GetAimStartTrace(muzzleID);
        float AimOffset = GetAimOffset(StartTrace);

        if (HasShotgun)
        {
            doFire_OnceShotgun(muzzleID, StartTrace, AimOffset);
        }
        else
        {
            doFire_OnceNormal(muzzleID, StartTrace, AimOffset);
        }
        OwnerWeapon.ConsumeAmmo(ConsumeAmmo);
        doPlayMuzzleEffect(muzzleID);
    }

    /// <summary>
    /// For laser beams, the burst count becomes damage and scale instead: FireMultipleCount 2 gives
    /// damage factor 2.4 and scale 1. Otherwise it returns 1 with scale 0.
    /// </summary>
    protected float doGetFireMultipleCountDamageFactor(ref float scaleFactor)
    {
        float fire_count_extra_damage_factor = 1f;
        scaleFactor = 0f;
        if (ProjectileComp.IsUse_LaserBeam && 0 < FireMultipleCount)
        {
            fire_count_extra_damage_factor = 1f + FireMultipleCount * 0.7f;
            scaleFactor = FireMultipleCount * 0.5f;
        }
        return fire_count_extra_damage_factor;
    }

    protected void doFire_OnceNormal(int muzzleID, Vector3 StartTrace, float AimOffset)
    {
        Vector3 Aim = GetAimRotate(muzzleID, true);
        Quaternion newRot = Quaternion.FromToRotation(Vector3.forward, Aim.normalized);
        AProjectile bullet = ProjectileComp.SpawnProjectile(StartTrace, newRot);
        if (null != bullet)
        {
            float realFactor = 1f;
            float scaleFactor = 1f;
            float fire_count_extra_damage_factor = 1f;
            float orgDist = ProjectileComp.CalcTraceDist(AimOffset, realFactor);
            fire_count_extra_damage_factor = doGetFireMultipleCountDamageFactor(ref scaleFactor);
            ProjectileComp.ProcessProjectileFire(muzzleID, bullet, Aim, orgDist, realFactor, fire_count_extra_damage_factor, scaleFactor);

            // Parented bullets follow the muzzle transform, unless they are anti-gravity.
            if (NeedParent && !bullet.BaseData.bAntiGravity)
            {
                Transform muzzleTransform = GetMuzzleTransform(muzzleID);
                bullet.transform.SetParent(muzzleTransform);
            }
        }
    }

    /// <summary>
    /// Spawns one pellet per PelletOffset entry, each aimed from the same muzzle; with no entries
    /// nothing spawns, but the caller still spends ammo.
    /// </summary>
    protected void doFire_OnceShotgun(int muzzleID, Vector3 StartTrace, float AimOffset)
    {
        int pelletMuzzleID = muzzleID;
        for (int i = 0, max = PelletOffset.Count; i < max; ++i)
        {
            Vector3 pelletDir = PelletOffset[i];
            Vector3 Aim = GetAdjustedAim(muzzleID, pelletDir, true);
            Quaternion newRot = Quaternion.FromToRotation(Vector3.forward, Aim.normalized);
            AProjectile bullet = ProjectileComp.SpawnProjectile(StartTrace, newRot);
            if (null != bullet)
            {
                float realFactor = 1f;
                float scaleFactor = 1f;
                float fire_count_extra_damage_factor = 1f;
                float orgDist = ProjectileComp.CalcTraceDist(AimOffset, realFactor);
                fire_count_extra_damage_factor = doGetFireMultipleCountDamageFactor(ref scaleFactor);
                // The ID passed on goes up by one per spawned pellet, while aim and parenting keep
                // using the real muzzle.
                ProjectileComp.ProcessProjectileFire(pelletMuzzleID++, bullet, Aim, orgDist, realFactor, fire_count_extra_damage_factor, scaleFactor);
            }
            if (null != bullet && NeedParent && !bullet.BaseData.bAntiGravity)
            {
                Transform muzzleTransform = GetMuzzleTransform(muzzleID);
                bullet.transform.SetParent(muzzleTransform);
            }
        }
    }
}
