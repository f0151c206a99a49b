/*
 * Handles what a projectile does when it hits something or runs out of range. It keeps the owning
 * projectile and its data, plays the hit sound, spawns impact or explosion effects and passes
 * damage to ProjectileHelper. Subclasses build ProcessHit and ProcessOutOfRange from the protected
 * helpers, so InitializeComponent must run first because every helper reads Owner and BaseData.
 * ProcessHit stores impactedActor and doHurtDamage reads it, so subclasses call the base
 * ProcessHit before dealing direct damage.
 */
using UnityEngine;
using PathologicalGames;

public abstract class PC_Impact : MonoBehaviour
{
    [SerializeField]
    protected AudioClip SFX_Hited;

    [SerializeField]
    protected GameObject FX_ImpactCrit;

    [SerializeField]
    protected GameObject FX_ImpactHited;

    [SerializeField]
    protected bool ApplyExplode;

    protected AProjectile Owner;
    protected TProjectileData BaseData;
    protected bool bCausedDamage;

    protected AActor impactedActor = null;

    /// <summary>
    /// Clears the damage guard and the stored target, so each initialization starts with no pending
    /// hit.
    /// </summary>
    public virtual void InitializeComponent(AProjectile aOwner)
    {
        Owner = aOwner;
        BaseData = Owner.BaseData;
        bCausedDamage = false;
        impactedActor = null;
    }

    public virtual void ProcessHit(AActor HitTarget, Vector3 HitLocation, Vector3 HitNormal, Vector3 HitDir)
    {
        impactedActor = HitTarget;
        ProjectileHelper.DOSFX_ImpactHited(SFX_Hited, HitLocation);
    }

    public abstract void ProcessOutOfRange(Vector3 HitLocation, Vector3 HitDir);

    protected void doImpactHited(AActor HitTarget, Vector3 HitLocation, Vector3 HitDir)
    {
        // The helper chooses the crit or normal effect from BaseData.HasCrit. If that effect
        // carries an AExplosion, it is tagged with the owner and team so its damage is credited to
        // the shooter.
        GameObject FX_Impact = ProjectileHelper.DOFX_ImpactHited(BaseData.HasCrit, FX_ImpactCrit, FX_ImpactHited, HitTarget, HitLocation, HitDir);
        if(null != FX_Impact){
            AExplosion ExplodeComp = FX_Impact.GetComponent<AExplosion>();
            if(null != ExplodeComp){
                ExplodeComp.SetOwner(Owner.OwnerID, Owner.TeamID);
                ExplodeComp.Apply(BaseData);
            }
        }
    }

    protected void doImpactExplode(GameObject HitFX, Vector3 HitLocation, Vector3 HitDir)
    {
        GameObject FX_Impact = ProjectileHelper.DOFX_ImpactExplode(BaseData, HitFX, HitLocation, HitDir, Owner.IsLocalPlayer, ApplyExplode);

        if(null != FX_Impact){
            AExplosion ExplodeComp = FX_Impact.GetComponent<AExplosion>();
            if(null != ExplodeComp){
                ExplodeComp.SetOwner(Owner.OwnerID, Owner.TeamID);
                ExplodeComp.Apply(BaseData);
            }
        }
    }

    protected AActor getDamageCauser()
    {
        AActor DmgActor = PawnManager.Instance.FindActor(Owner.OwnerID);

        // A missing or invalid owner actor gives a null causer, and the damage helpers are still
        // called with that null.
        if(null == DmgActor || !DmgActor.IsValidTarget()){
            DmgActor = null;
        }

        return DmgActor;
    }

    protected void doHurtDamage(Vector3 HitLocation, Vector3 HitDir)
    {
        AActor DmgActor = getDamageCauser();

        ProjectileHelper.DOHurtDamage(BaseData, DmgActor, impactedActor, HitLocation, HitDir);
    }

    protected void doHurtExplode(Vector3 HitLocation, Vector3 HitDir)
    {
        // The flag blocks a nested call while DOHurtExplode is running. It is cleared afterwards
        // so later explosions from this component still go through.
        if(bCausedDamage){
            return;
        }
        bCausedDamage = true;

        AActor DmgActor = getDamageCauser();

        ProjectileHelper.DOHurtExplode(BaseData, DmgActor, HitLocation, HitDir);

        bCausedDamage = false;
    }


}
