/*
 * Handles bomb impacts. A bouncing bomb that still has bounces left deals direct damage with a hit
 * effect. Otherwise, if the bomb can explode, it spawns an explosion effect, deals area damage
 * and, for dynamite only, scatters smaller bomb projectiles. The pieces use a copy of the bomb's
 * data that is weaker, slower and short-ranged, and they start at the FissionOffset transforms.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

public class PC_ImpactBomb : PC_Impact
{
    [SerializeField]
    protected List<Transform> FissionOffset = null;

    [SerializeField]
    protected GameObject FX_ImpactExplode;

    public override void ProcessHit(AActor HitTarget, Vector3 HitLocation, Vector3 HitNormal, Vector3 HitDir)
    {
        base.ProcessHit(HitTarget, HitLocation, HitNormal, HitDir);

        // Bouncing takes priority over exploding, so a bomb with both flags only explodes once
        // MaxBounceCount is zero or less.
        if(BaseData.bShouldBounce && 0 < BaseData.MaxBounceCount){
            doImpactHited(HitTarget, HitLocation, HitDir);
            doHurtDamage(HitLocation, HitDir);
        }else if(BaseData.bShouldExplode){
            // An ExplodeClass in the projectile data overrides the serialized explosion effect.
            GameObject SelectFX = (null == BaseData.ExplodeClass) ? FX_ImpactExplode : BaseData.ExplodeClass;
            doImpactExplode(SelectFX, HitLocation, HitDir);
            doHurtExplode(HitLocation, HitDir);
            doTakeFissions(HitLocation, HitDir);
        }

        // Clears the target so a later out-of-range explosion does not keep a stale actor.
        impactedActor = null;
    }

    public override void ProcessOutOfRange(Vector3 HitLocation, Vector3 HitDir)
    {
        impactedActor = null;

        if(BaseData.bShouldExplode){
            GameObject SelectFX = (null == BaseData.ExplodeClass) ? FX_ImpactExplode : BaseData.ExplodeClass;
            doImpactExplode(SelectFX, HitLocation, HitDir);
            doHurtExplode(HitLocation, HitDir);
            doTakeFissions(HitLocation, HitDir);
        }
    }

    protected void doTakeFissions(Vector3 HitLocation, Vector3 HitDir)
    {
        if(EWEAPON_BULLET.DYNAMITE != BaseData.PrefabBullet){
            return;
        }

        if(0 == FissionOffset.Count){
            return;
        }

        TProjectileData SubData = null;
        GameObject SubPrefabClass = getSubPrefabClass(out SubData);

        if(null == SubPrefabClass){
            return;
        }

        // The list is read at indices 0, 1 and 3, so it needs at least four entries; index 2 is
        // never used.
        doSpawnSubProjectile(SubPrefabClass, SubData, getFirePoint(0), getSpreadPoint(0));
        doSpawnSubProjectile(SubPrefabClass, SubData, getFirePoint(1), getSpreadPoint(1));
        
        // Random.Range with ints returns 0 to 9, so only 7, 8 and 9 pass and a third piece spawns
        // 3 times in 10.
        if(6 < Random.Range(0, 10)){
            doSpawnSubProjectile(SubPrefabClass, SubData, getFirePoint(3), getSpreadPoint(3));
        }
    }

    protected Vector3 getFirePoint(int idx)
    {
        Transform Found = FissionOffset[idx];
        return Found.position;
    }

    protected Vector3 getSpreadPoint(int idx)
    {
        Transform Found = FissionOffset[idx];
        // Takes the horizontal offset from the bomb to the fission point. For example, a point at
        // (2, 1, 0) relative to the bomb gives a SpreadDir of (2, 0, 0).
        Vector3 SpreadDir = Found.position - transform.position;
        SpreadDir.y = 0f;

        Vector3 SideDir = Vector3.Cross(SpreadDir.normalized, Vector3.up);
        // RndSide falls in [-0.5, 0.5), so SideScale is at most ±0.125. With SideDir being the
        // unit sideways vector, (2, 0, 0) becomes up to (2, 0, ±0.125).
        float RndSide = Random.Range(0f, 1f) - 0.5f;
        float SideScale = RndSide * 0.25f;

        // The result is not normalized here; doSpawnSubProjectile normalizes it before firing.
        return SpreadDir + SideDir * SideScale;
    }

    protected GameObject getSubPrefabClass(out TProjectileData rhs)
    {
        GameObject SubClassFound = FactoryProjectiles.Instance.Proj_SMALL_BOMB;

        // Works on a fresh copy so that scaling the values leaves the parent bomb's data
        // unchanged.
        rhs = new TProjectileData();

        rhs.CopyFrom(BaseData);
        rhs.HitDamage *= 0.5F;
        rhs.HasCrit = false;

        rhs.HitMomentum = 0.0f;
        rhs.bShouldApplyGravity = false;
        
        // Speeds drop to 70% with a floor of 5. For example, 20 becomes 14, while 6 would give 4.2
        // and is raised to 5.
        rhs.InitialMoveSpeed = Mathf.Max(5.0F, rhs.InitialMoveSpeed * 0.7f);
        rhs.MaxMoveSpeed = Mathf.Max(5.0F, rhs.MaxMoveSpeed * 0.7f);
        rhs.MaxLimitDistance = 2.0f;

        return SubClassFound;
    }

    protected void doSpawnSubProjectile(GameObject prefabClass, TProjectileData subData, Vector3 StartTrace, Vector3 FireDir)
    {
        Quaternion FinalRot = Quaternion.identity;

        // Spawns with identity rotation; the direction comes only from ProcessRun.
        AProjectile SpawnResult = ProjectileManager.Instance.Spawn(prefabClass, StartTrace, FinalRot);

        if(null != SpawnResult){
            SpawnResult.InitializeComponent(subData);
            SpawnResult.OwnerID = Owner.OwnerID;
            SpawnResult.TeamID = Owner.TeamID;
            SpawnResult.TeamColor = Owner.TeamColor;
            SpawnResult.ProcessRun(FireDir.normalized);

            // The same subData object is passed to every piece spawned in one doTakeFissions call.
            // Its MuzzleID goes up by one after each successful spawn.
            subData.MuzzleID++;
        }
    }
}
