/*
 * Spawns a bomb projectile when this projectile hits something or reaches the end of its range.
 * The bomb gets the same data object and the same owner, team and colour.
 */
using UnityEngine;
using PathologicalGames;

public class PC_ImpactDropout : PC_Impact
{
    public GameObject DropoutClass;

    public override void ProcessHit(AActor HitTarget, Vector3 HitLocation, Vector3 HitNormal, Vector3 HitDir)
    {
        base.ProcessHit(HitTarget, HitLocation, HitNormal, HitDir);

        if(null != DropoutClass){
            doSpawnDropOut(HitLocation, HitDir);
        }
    }

    public override void ProcessOutOfRange(Vector3 HitLocation, Vector3 HitDir)
    {
        // Unlike ProcessHit, this path does not call the base method, so no hit sound plays out of
        // range.
        if(null != DropoutClass){
            doSpawnDropOut(HitLocation, HitDir);
        }
    }

    protected void doSpawnDropOut(Vector3 HitLocation, Vector3 HitDir)
    {
        Quaternion FinalRot = Quaternion.identity;
        // The bomb appears at the owner projectile's current location, not at HitLocation. If the
        // spawned object is not an ABomb, the cast returns null and nothing more happens.
        ABomb SpawnResult = ProjectileManager.Instance.Spawn(DropoutClass, Owner.Location, FinalRot) as ABomb;
        if(null != SpawnResult){
            SpawnResult.InitializeComponent(BaseData);
            SpawnResult.OwnerID = Owner.OwnerID;
            SpawnResult.TeamID = Owner.TeamID;
            SpawnResult.TeamColor = Owner.TeamColor;
            SpawnResult.ProcessRun(Vector3.zero);
        }
    }
}
