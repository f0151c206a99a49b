/*
 * Collects the WeaponComponents on its GameObject and drives them. InitializeComponent must run
 * first, because AllComps is null until then. Each frame, UpdateComponent finishes any timed
 * reload before updating each component. Fire calls go to the fire component and ammo calls to the
 * ammunition component. The owner set by PossessedBy adjusts the fire interval.
 */
using UnityEngine;

/// <summary>
/// 武器：管理同物体上的各个 WeaponComponent
/// </summary>
public class Weapon : MonoBehaviour
{
    /// <summary>
    /// Of these delegates, this class invokes only OnNotify_AmmoReload, passing the reload time in
    /// seconds.
    /// </summary>
    public delegate void ENotify_FireStart(Weapon aWeapon, float fireDelay);
    public delegate void ENotify_FireOnce(Weapon aWeapon, int muzzleID);
    public delegate void ENotify_FireFinished(Weapon aWeapon);
    public delegate void ENotify_AmmoEvent(WeaponAmmunitionComponent AmmoComp, float amount);
    public ENotify_FireStart OnNotify_FireStart;
    public ENotify_FireOnce OnNotify_FireOnce;
    public ENotify_FireFinished OnNotify_FireFinished;
    public ENotify_AmmoEvent OnNotify_AmmoReload;
    public ENotify_AmmoEvent OnNotify_AmmoUpdated;

    public string WeaponClass;                                  // guns, bows, throw, staffs, gloves
    public LayerMask TRACE_BULLET;
    public bool AutoAim = true;
    [SerializeField]
    protected bool CanMovingFire = false;

    protected WeaponComponent[] AllComps;
    protected float reloadEndTime = 0.0f;

    public int WeaponID { get; set; }
    public bool MovingFire { get; set; }
    public bool IsReloading { get; protected set; }
    public AActor Instigator { get; protected set; }

    public WeaponFireComponent FireComp { get; protected set; }
    public WeaponAmmunitionComponent AmmosComp { get; protected set; }
    public WeaponProjectileComponent ProjectileComp { get; protected set; }
    public WeaponModifierComponent ModifierComp { get; protected set; }

    public bool IsMeleeWepaon { get { return FireComp is WeaponFire_Melee; } }
    public bool IsFiring { get { return null != FireComp && FireComp.IsFiring(); } }
    /// <summary>
    /// FireRange, MinFireRange and FireInterval require a fire component; only IsFiring checks for
    /// one.
    /// </summary>
    public float FireRange { get { return FireComp.MaxFireRange; } }
    public float MinFireRange { get { return FireComp.MinFireRange; } }
    public float FireInterval
    {
        get {
            float baseInterval = FireComp.MaxFireInterval;
            // With no owner, the base interval is used unchanged.
            return (null != Instigator) ? Instigator.CalcFireInterval(baseInterval) : baseInterval;
        }
    }

    /// <summary>
    /// Attaches every component first, then initialises the projectile component, then the others,
    /// and the modifier last.
    /// </summary>
    public void InitializeComponent()
    {
        FireComp = GetComponent<WeaponFireComponent>();
        AmmosComp = GetComponent<WeaponAmmunitionComponent>();
        ProjectileComp = GetComponent<WeaponProjectileComponent>();
        ModifierComp = GetComponent<WeaponModifierComponent>();
        AllComps = GetComponents<WeaponComponent>();

        MovingFire = CanMovingFire;
        IsReloading = false;

        for (int i = 0; i < AllComps.Length; i++)
        {
            AllComps[i].AttachTo(this);
        }

        // the modifier backups the values of the others, so it goes last
        if (null != ProjectileComp) { ProjectileComp.InitializeComponent(); }
        for (int i = 0; i < AllComps.Length; i++)
        {
            if (AllComps[i] != ProjectileComp && AllComps[i] != ModifierComp)
            {
                AllComps[i].InitializeComponent();
            }
        }
        if (null != ModifierComp) { ModifierComp.InitializeComponent(); }
    }

    public void ResetComponent()
    {
        // Before InitializeComponent there is nothing to reset.
        if (null == AllComps) { return; }

        for (int i = 0; i < AllComps.Length; i++)
        {
            AllComps[i].ResetComponent();
        }
        MovingFire = CanMovingFire;
        IsReloading = false;
    }

    public void UpdateComponent(float deltaTime)
    {
        // The reload finishes before the components update, so they see the refilled ammo in the
        // same frame.
        WaitReloading();
        for (int i = 0; i < AllComps.Length; i++)
        {
            AllComps[i].UpdateComponent(deltaTime);
        }
    }

    public void PossessedBy(AActor aOwner, Transform socket = null)
    {
        Instigator = aOwner;
        if (null != socket)
        {
            // Zeroing the local pose after parenting puts the weapon exactly on the socket.
            transform.SetParent(socket, false);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }
    }

    public void UnPossessed()
    {
        Instigator = null;
    }

    public void Activate()
    {
        gameObject.SetActive(true);
        for (int i = 0; i < AllComps.Length; i++)
        {
            AllComps[i].NotifyActivate();
        }
    }

    public void Putdown()
    {
        // A shot in progress is cancelled before the components are told and the object is hidden.
        if (IsFiring) { StopFire(true); }
        for (int i = 0; i < AllComps.Length; i++)
        {
            AllComps[i].NotifyPutdown();
        }
        gameObject.SetActive(false);
    }

    public void StartFire()
    {
        FireComp.StartFire();
    }

    public void StopFire(bool isCancel = false)
    {
        FireComp.StopFire(isCancel);
    }

    public void PendingFire()
    {
        FireComp.PendingFire();
    }

    public Vector3 GetAimStartTrace(int idx)
    {
        return FireComp.GetAimStartTrace(idx);
    }

    public bool HasEnoughAmmo(int Amount)
    {
        // A weapon with no ammunition component always has enough ammo.
        return (null == AmmosComp) || AmmosComp.HasEnoughAmmo(Amount);
    }

    public void ConsumeAmmo(int Amount)
    {
        if (null != AmmosComp) { AmmosComp.ConsumeAmmo(Amount); }
    }

    // start a magazine reload: the ammo comes back after AmmoReloadTime
    public void ReloadAmmo()
    {
        // A running reload, a missing ammo component or CanReload false ignores the call, so
        // repeated calls don't push back reloadEndTime.
        if (IsReloading || null == AmmosComp || !AmmosComp.CanReload) { return; }

        IsReloading = true;
        reloadEndTime = Time.time + AmmosComp.AmmoReloadTime;
        if (null != OnNotify_AmmoReload)
        {
            OnNotify_AmmoReload(AmmosComp, AmmosComp.AmmoReloadTime);
        }
    }

    public void WaitReloading()
    {
        // For example, ReloadAmmo at Time.time 10 with AmmoReloadTime 1.5 sets the end to 11.5.
        // The first update at or after 11.5 clears the flag and calls ForceReload.
        if (IsReloading && Time.time >= reloadEndTime)
        {
            IsReloading = false;
            AmmosComp.ForceReload();
        }
    }
}
