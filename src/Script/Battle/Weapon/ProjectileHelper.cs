/*
 * Shared helpers for projectiles and explosions. They test bullet ids against EWEAPON_BULLET, play
 * hit sounds, spawn or queue effects through ExplosionManager, and apply damage. DOHurtDamage
 * hurts one target. DOHurtExplode and AExplosion_Blast both end in DOHurtArea, which hurts each
 * valid actor in a sphere at most once. Damage is cut to an int before TakeDamage, for example
 * 12.9 becomes 12.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ProjectileHelper
{
    // life time of the hit / explode effects spawned here
    public const float FX_LIFETIME = 2.0f;

    /// <summary>
    /// Ids are compared as ints, so callers pass (int)PrefabBullet.
    /// </summary>
    public static bool IsFist(int bulletID) { return (int)EWEAPON_BULLET.FIST == bulletID; }
    public static bool IsKnife(int bulletID) { return (int)EWEAPON_BULLET.KNIFE == bulletID; }
    public static bool IsRubber(int bulletID) { return (int)EWEAPON_BULLET.RUBBER == bulletID; }
    public static bool IsGlodens(int bulletID) { return (int)EWEAPON_BULLET.GLODENS == bulletID; }
    public static bool IsLightSaber(int bulletID) { return (int)EWEAPON_BULLET.LIGHTSABER == bulletID; }
    public static bool IsSuperBomb(int bulletID) { return (int)EWEAPON_BULLET.SUPERSBOMB == bulletID; }
    public static bool IsTraceMissile(int bulletID) { return (int)EWEAPON_BULLET.TRACEMISSILE == bulletID; }

    // melee that keeps hitting what it touches (the extending staff)
    public static bool IsMelee_Ranged(int bulletID) { return IsGlodens(bulletID); }

    // hitType is the bullet id (HIT_TYPE attribute)
    public static bool IsBomb(int hitType)
    {
        // Trace missiles count as bombs, alongside the bomb, gas bomb, dynamite and super bomb
        // ids.
        switch ((EWEAPON_BULLET)hitType)
        {
            case EWEAPON_BULLET.BOMB:
            case EWEAPON_BULLET.GASBOMB:
            case EWEAPON_BULLET.DYNAMITE:
            case EWEAPON_BULLET.SUPERSBOMB:
            case EWEAPON_BULLET.TRACEMISSILE:
                return true;
        }
        return false;
    }

    public static void DOSFX_ImpactHited(AudioClip clip, Vector3 HitLocation)
    {
        if (null != clip)
        {
            AudioSource.PlayClipAtPoint(clip, HitLocation);
        }
    }

    // spawns the hit (or crit) effect now; the caller applies its AExplosion if any
    public static GameObject DOFX_ImpactHited(bool hasCrit, GameObject FX_Crit, GameObject FX_Hited, AActor HitTarget, Vector3 HitLocation, Vector3 HitDir)
    {
        // The crit effect is used only when there was a crit and the effect is set. Otherwise the
        // normal effect is used, and null is returned when that is missing too.
        GameObject SelectFX = (hasCrit && null != FX_Crit) ? FX_Crit : FX_Hited;
        if (null == SelectFX)
        {
            return null;
        }
        return MonoSingleton<ExplosionManager>.Instance.ApplyExplode(SelectFX, HitLocation, null, FX_LIFETIME);
    }

    // applyExplode: spawn now and return it (the caller applies it); otherwise queue it (merged, no Apply)
    public static GameObject DOFX_ImpactExplode(TProjectileData BaseData, GameObject FX_Explode, Vector3 HitLocation, Vector3 HitDir, bool isLocalPlayer, bool applyExplode)
    {
        if (null == FX_Explode)
        {
            return null;
        }
        if (applyExplode)
        {
            return MonoSingleton<ExplosionManager>.Instance.ApplyExplode(FX_Explode, HitLocation, null, FX_LIFETIME);
        }
        // A queued explosion returns null, so the caller has nothing to Apply.
        MonoSingleton<ExplosionManager>.Instance.AddExplode(FX_Explode, HitLocation);
        return null;
    }

    public static void DOHurtDamage(TProjectileData BaseData, AActor DmgCauser, AActor HitTarget, Vector3 HitLocation, Vector3 HitDir)
    {
        // A direct hit never damages its own causer.
        if (null == HitTarget || HitTarget == DmgCauser)
        {
            return;
        }
        Vector3 Momentum = HitDir.SafeNormal2D() * BaseData.HitMomentum;
        HitTarget.TakeDamage((int)BaseData.HitDamage, DmgCauser, HitLocation, Momentum, BaseData.HitType);
    }

    public static void DOHurtExplode(TProjectileData BaseData, AActor DmgCauser, Vector3 HitLocation, Vector3 HitDir)
    {
        // With no causer both ids are -1, so DOHurtArea skips its NotSelf test.
        int OwnerID = (null != DmgCauser) ? DmgCauser.ActorID : -1;
        int TeamID = (null != DmgCauser) ? DmgCauser.TeamID : -1;
        DOHurtArea(BaseData, DmgCauser, OwnerID, TeamID, HitLocation, BaseData.ExplodeRadius);
    }

    // damages every actor within fRadius once: HitDamage * ExplodeFactor + ExplodeAddDamage, pushed outwards;
    // NotSelf spares the owner, NotTeamed the owner's mates (a plain bomb hurts its thrower, not the team)
    public static void DOHurtArea(TProjectileData BaseData, AActor DmgCauser, int OwnerID, int TeamID, Vector3 HitLocation, float fRadius)
    {
        // A zero or negative radius hurts no one.
        if (0.0f >= fRadius)
        {
            return;
        }

        // Example: HitDamage 40, ExplodeFactor 0.5 and ExplodeAddDamage 3 give (int)23 = 23 for
        // every actor hit.
        int Damage = (int)(BaseData.HitDamage * BaseData.ExplodeFactor + BaseData.ExplodeAddDamage);
        List<AActor> Hurted = new List<AActor>();
        // Only colliders on the TRACE_BULLET layers are found.
        Collider[] results = Physics.OverlapSphere(HitLocation, fRadius, BaseData.TRACE_BULLET);
        for (int i = 0; i < results.Length; ++i)
        {
            AActor hit = results[i].GetComponentInParent<AActor>();
            // The Hurted list keeps an actor with several colliders from being damaged once per
            // collider.
            if (null == hit || Hurted.Contains(hit) || !hit.IsValidTarget())
                continue;
            if (BaseData.bShouldExplode_NotSelf && -1 != OwnerID && hit.ActorID == OwnerID)
                continue;
            // The owner is never skipped by the team rule, only by NotSelf.
            if (BaseData.bShouldExplode_NotTeamed && hit.ActorID != OwnerID && hit.IsSameTeam(TeamID))
                continue;

            Hurted.Add(hit);
            Vector3 Momentum = (hit.Location - HitLocation).SafeNormal2D() * BaseData.HitMomentum;
            // Damage is applied at each actor's own location, not at the blast centre.
            hit.TakeDamage(Damage, DmgCauser, hit.Location, Momentum, BaseData.HitType);
        }
    }
}
