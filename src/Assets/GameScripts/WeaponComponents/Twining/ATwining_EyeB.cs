/*
 * Twining that carries its own thrower weapon and fires it whenever the owner's weapon fires. Each
 * fire notification from the owner, unless it is already firing, aims the muzzle with the owner's
 * rotation and starts firing. doUpdateComponent then keeps pending fire until MaxFireInterval has
 * passed.
 */
using UnityEngine;

public class ATwining_EyeB : ATwining
{
    [SerializeField]
    protected Weapon CurrWeapon;

    protected WeaponFire_Thrower CurrFireComp;
    protected Muzzle_Bomber CurrMuzzle;
    protected TProjectileData CurrProjData;

    protected bool hasFiring;
    protected float fireEndTime;

    public override void PossessedBy(Vector3 initPos, AAgent aOwner)
    {
        base.PossessedBy(initPos, aOwner);

        CurrWeapon.InitializeComponent();
        CurrWeapon.PossessedBy(Owner);
        CurrWeapon.Activate();

        CurrProjData = new TProjectileData();
        CurrProjData.CopyFrom(CurrWeapon.ProjectileComp.ProjData);

        CurrFireComp = CurrWeapon.FireComp as WeaponFire_Thrower;
        // Expects FireComp to be a WeaponFire_Thrower whose first muzzle is a Muzzle_Bomber;
        // otherwise the as casts give null.
        CurrMuzzle = CurrFireComp.MuzzleInfos[0] as Muzzle_Bomber;
        // The handler is removed in UnPossessed from Owner.CurrWeapon, which must still be the
        // same weapon then, or the subscription remains.
        Owner.CurrWeapon.OnNotify_FireOnce += OnNotify_PlayOnce;

        hasFiring = false;
        fireEndTime = 0;
    }

    public override void UnPossessed()
    {
        CurrProjData = null;
        CurrMuzzle = null;

        CurrWeapon.Putdown();
        CurrWeapon.UnPossessed();
        CurrWeapon.ResetComponent();
        Owner.CurrWeapon.OnNotify_FireOnce -= OnNotify_PlayOnce;

        base.UnPossessed();
    }

    protected override void doUpdateComponent(float deltaTime)
    {
        if (hasFiring && CurrWeapon.IsFiring)
        {
            CurrWeapon.PendingFire();
            if (Time.time >= fireEndTime)
            {
                CurrWeapon.StopFire();
                hasFiring = false;
            }
        }
    }

    protected void doUpdateFireComp()
    {

    }

    protected void doUpdateFireRotation(Quaternion aRot)
    {
        CurrMuzzle.RootComp.rotation = aRot;
    }

    protected void OnNotify_PlayOnce(Weapon aWeapon, int muzzleID)
    {
        if (!hasFiring)
        {
            doUpdateFireComp();
            doUpdateFireRotation(Owner.RotationComp.RootComp.rotation);
            CurrWeapon.StartFire();
            hasFiring = true;
            // For example, firing at time 10 with MaxFireInterval 0.5 stops on the first update at
            // or after 10.5.
            fireEndTime = Time.time + CurrFireComp.MaxFireInterval;
        }
    }
}
