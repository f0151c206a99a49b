/*
 * Fires a straight shot from every active muzzle each time the fire interval elapses while firing.
 * The shot uses fixed factors: fire 1, damage 1, scale 0.
 */
using UnityEngine;

public class WeaponFire_Laser : WeaponFireComponent
{
    protected WeaponProjectileComponent ProjectileComp = null;
    protected float nextFireTime = 0f;

    public override void InitializeComponent()
    {
        base.InitializeComponent();
        ProjectileComp = gameObject.GetComponent<WeaponProjectileComponent>();
        nextFireTime = 0f;
    }

    public override void UpdateComponent(float deltaTime)
    {
        base.UpdateComponent(deltaTime);

        for (int i = 0; i < MuzzleActives.Count; ++i)
        {
            int muzzleID = MuzzleActives[i];
        }
    }

    public override void NotifyActivate()
    {
        base.NotifyActivate();
        nextFireTime = 0f;
    }

    public override void doFireAmmunition()
    {
        doFire_Normal();
    }

    /// <summary>
    /// nextFireTime is set after every volley and is cleared on activation, so the first volley
    /// after activation fires at once.
    /// </summary>
    public override void PendingFire()
    {
        if (isPendingFire)
        {
            if (nextFireTime > Time.time)
            {
                return;
            }
            FireAmmunition();
            float fireInterval = getCurrFireInterval();
            nextFireTime = Time.time + fireInterval;
        }
    }

    protected void doFire_Normal()
    {
        for (int i = 0; i < MuzzleActives.Count; ++i)
        {
            doFire_OnceMuzzle(i);
        }
    }

    /// <summary>
    /// muzzleID arrives as a position in MuzzleActives; the spawn rotation is identity and the
    /// direction comes only from the aim passed on.
    /// </summary>
    protected void doFire_OnceMuzzle(int muzzleID)
    {
        muzzleID %= MuzzleActives.Count;
        muzzleID = MuzzleActives[muzzleID];
        Vector3 StartTrace = GetAimStartTrace(muzzleID);
        float AimOffset = GetAimOffset(StartTrace);
        Quaternion newRot = Quaternion.identity;
        Vector3 Aim = GetAimRotate(muzzleID, true);
        AProjectile bullet = ProjectileComp.SpawnProjectile(StartTrace, newRot);
        if (null != bullet)
        {
            float orgDist = ProjectileComp.CalcTraceDist(AimOffset, 1f);
            ProjectileComp.ProcessProjectileFire(muzzleID, bullet, Aim, orgDist, 1f, 1f, 0f);
        }
        doPlayMuzzleEffect(muzzleID);
    }
}
