/*
 * Handles bullet impacts. A bullet that hits an actor either explodes, with area damage, or shows
 * a hit effect and deals direct damage to that actor. At the end of its range it may explode, or
 * only show a hit effect.
 */
using UnityEngine;
using PathologicalGames;

public class PC_ImpactBullet : PC_Impact
{
    [SerializeField]
    protected GameObject FX_ImpactExplode;

    [SerializeField]
    protected bool bShouldOutOfRangeHit;

    public override void ProcessHit(AActor HitTarget, Vector3 HitLocation, Vector3 HitNormal, Vector3 HitDir)
    {
        base.ProcessHit(HitTarget, HitLocation, HitNormal, HitDir);

        // With no actor hit, only the hit sound from the base call plays: no effect and no damage.
        if(null == HitTarget){
            return;
        }

        if(BaseData.bShouldExplode){
            GameObject SelectFX = (null == BaseData.ExplodeClass) ? FX_ImpactExplode : BaseData.ExplodeClass;
            doImpactExplode(SelectFX, HitLocation, HitDir);
            doHurtExplode(HitLocation, HitDir);
        }else{
            doImpactHited(HitTarget, HitLocation, HitDir);
            doHurtDamage(HitLocation, HitDir);
        }

        impactedActor = null;
    }

    public override void ProcessOutOfRange(Vector3 HitLocation, Vector3 HitDir)
    {
        impactedActor = null;
        
        if(BaseData.bShouldExplode){
            GameObject SelectFX = (null == BaseData.ExplodeClass) ? FX_ImpactExplode : BaseData.ExplodeClass;
            doImpactExplode(SelectFX, HitLocation, HitDir);
            doHurtExplode(HitLocation, HitDir);
        }else if(bShouldOutOfRangeHit){
            doImpactHited(null, HitLocation, HitDir);
        }
    }
}
