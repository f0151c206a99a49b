/*
 * Static weapon helpers for battle code. They pack and unpack a damage-type integer, classify a
 * Weapon by its WeaponClass string or its flags, and test ranges and aim against the weapon's
 * MinFireRange and FireRange. They also run physics sweeps that fill a caller-owned impact list
 * and search for the nearest enemy actor or projectile. The sweep methods append to the list
 * passed by ref and skip actors already in it, so one list can gather hits from several sweeps in
 * a row. The two actor searches share one filter (alive, not invincible, not invisible, projectile
 * target, not world geometry, other team) and keep the first candidate found at the smallest
 * distance.
 */
using System.Collections.Generic;
using UnityEngine;

public static class WeaponHelper
{
    /// <summary>
    /// One entry per damaged actor from a sweep. It records where the trace started, which collider
    /// was struck, the contact point and normal, and the normalized sweep direction.
    /// </summary>
    public class TImpactInfo
    {
        public Vector3 StartTrace;
        public Collider HitComponent;
        public AActor HitTarget;
        public Vector3 HitNormal;
        public Vector3 HitRayDir;
        public Vector3 HitLocation;
        /// <summary>
        /// New entries from CalcWeaponFire and CalcWeaponFire_UseBox start at 1, and those methods
        /// never raise it for an actor already in the list.
        /// </summary>
        public int HitCount;
        public TImpactInfo()
        {
            StartTrace = Vector3.zero;
            HitComponent = null;
            HitTarget = null;
            HitRayDir = Vector3.zero;
            HitNormal = Vector3.zero;
            HitLocation = Vector3.zero;
            HitCount = 0;
        }
    }

    public static int CombDamageType(WeaponFireComponent FireComp)
    {
        return CombDamageType(FireComp.OwnerWeapon.WeaponID, FireComp.HitType, FireComp.HitAddit);
    }
    /// <summary>
    /// Packs the three parts as decimal fields: weapType × 10000 + hitType × 100 + additType. For
    /// example, 3, 12 and 5 give 31205. hitType and additType must stay within 0–99, or they spill
    /// into the next field and cannot be split back out.
    /// </summary>
    public static int CombDamageType(int weapType, int hitType, int additType)
    {
        return (weapType * 10000) + (hitType * 100) + additType;
    }
    public static int SplitAdditType(int dmgType)
    {
        return (dmgType % 100);
    }
    /// <summary>
    /// Inverse of CombDamageType, and it expects the same 0–99 ranges for hit and addit types. For
    /// 31205 it sets weapType to 31205 / 10000 = 3 and additType to 31205 % 100 = 5, and returns
    /// (31205 % 10000) / 100 = 1205 / 100 = 12 as the hit type.
    /// </summary>
    public static int SplitDamageType(int dmgType, ref int weapType, ref int additType)
    {
        weapType = dmgType / 10000;
        additType = dmgType % 100;
        return (dmgType % 10000) / 100;
    }

    public static bool IsWeaponStaff(Weapon CurrWeapon)
    {
        // The comparison ignores case, so "Staffs" and "STAFFS" also match. A null WeaponClass
        // compares as unequal and gives false.
        return 0 == string.Compare(CurrWeapon.WeaponClass, "staffs", true);
    }
    public static bool IsWeaponGuns(Weapon CurrWeapon)
    {
        return 0 == string.Compare(CurrWeapon.WeaponClass, "guns", true);
    }
    public static bool IsWeaponMelee(Weapon CurrWeapon)
    {
        return CurrWeapon.IsMeleeWepaon;
    }
    public static bool IsWeaponThrows(Weapon CurrWeapon)
    {
        return 0 == string.Compare(CurrWeapon.WeaponClass, "throw", true);
    }
    public static bool IsWeaponBow(Weapon CurrWeapon)
    {
        return 0 == string.Compare(CurrWeapon.WeaponClass, "bows", true);
    }
    /// <summary>
    /// Melee weapons always give false. Other weapons are true when firing needs a charge time,
    /// except when the bullet prefab is a super bomb. A staff that needs no charge time is also
    /// true. For example, a charged gun gives true, a charged super-bomb weapon gives false, and an
    /// uncharged staff gives true.
    /// </summary>
    public static bool IsJoystickWeapon(Weapon CurrWeapon)
    {
        bool bRet = !CurrWeapon.IsMeleeWepaon;
        if (bRet)
        {
            bRet = CurrWeapon.FireComp.NeedChargedTime;
            if (bRet && ProjectileHelper.IsSuperBomb((int)CurrWeapon.ProjectileComp.ProjData.PrefabBullet))
                bRet = false;
            else if (!bRet && IsWeaponStaff(CurrWeapon))
                bRet = true;
        }
        return bRet;
    }

    /// <summary>
    /// Pulls a requested attack distance back inside the weapon's band. Below MinFireRange it
    /// becomes half of FireRange, and beyond FireRange it becomes 90% of FireRange. For example,
    /// with min 2 and fire 10, a distance of 1 becomes 5, 12 becomes 9, and 6 is kept. A null
    /// weapon returns the input unchanged.
    /// </summary>
    public static float CheckBestAttackRange(Weapon CurrWeapon, float atkDist)
    {
        if (null != CurrWeapon)
        {
            float minDist = CurrWeapon.MinFireRange;
            float fireDist = CurrWeapon.FireRange;
            if (atkDist < minDist)
                atkDist = fireDist * 0.50f;
            else if (atkDist > fireDist)
                atkDist = fireDist * 0.90f;
        }
        return atkDist;
    }

    /// <summary>
    /// Returns true only when the trace reports a transform whose parent AObject is both a
    /// projectile target and world geometry. No hit, or a hit on any other object, gives false.
    /// </summary>
    public static bool CheckLineOfSight(Vector3 AimStart, Vector3 AimEnd, LayerMask TRACE_BULLET)
    {
        Transform hitTrans = CollisionUtility.CheckLineOfSight(AimStart, AimEnd, TRACE_BULLET);
        if (null != hitTrans)
        {
            AObject hitObj = hitTrans.GetComponentInParent<AObject>();
            if (null != hitObj && hitObj.IsProjectileTarget && hitObj.IsWorldGeometry)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Distance is the Size2D length of the offset to Other and must be strictly below visionDist.
    /// A null weapon, a null Other or a dead Other gives false.
    /// </summary>
    public static bool CheckVisionAimTarget(Weapon CurrWeapon, Vector3 Location, AActor Other, float visionDist)
    {
        Vector3 vOther = (null != Other) ? (Other.Location - Location) : Vector3.zero;
        bool bRet = false;
        if (null != CurrWeapon)
        {
            float otherDist = vOther.Size2D();

            if ((otherDist < visionDist) && null != Other && Other.IsAlive)
            {
                bRet = true;
            }
        }
        return bRet;
    }
    /// <summary>
    /// The minimum range is widened by the target's collision extent on x, and both bounds are
    /// strict. For example, with min 1, extent.x 0.5 and fire 8, a target at 1.4 is too close, one
    /// at 2 is accepted, and one at exactly 8 is rejected.
    /// </summary>
    public static bool CheckWeaponAimTarget(Weapon CurrWeapon, Vector3 Location, AActor Other)
    {
        bool bRet = false;
        if (null != CurrWeapon && null != Other && Other.IsAlive)
        {
            Vector3 vOther = (Other.Location - Location);
            float otherDist = vOther.Size2D();
            float minDist = CurrWeapon.MinFireRange;
            float fireDist = CurrWeapon.FireRange;

            float minOther = minDist + Other.GetCollisionExtents().x;
            if (otherDist > minOther && otherDist < fireDist)
            {
                bRet = true;
            }
        }
        return bRet;
    }
    /// <summary>
    /// Point version of the aim check: no collision extent is added, and both ends are inclusive,
    /// so a point at exactly MinFireRange or FireRange passes.
    /// </summary>
    public static bool CheckWeaponAimTarget(Weapon CurrWeapon, Vector3 Location, Vector3 OtherPos)
    {
        Vector3 vOther = (OtherPos - Location);
        bool bRet = false;
        if (null != CurrWeapon)
        {
            float minDist = CurrWeapon.MinFireRange;
            float fireDist = CurrWeapon.FireRange;

            float otherDist = vOther.Size2D();
            if (otherDist >= minDist && otherDist <= fireDist)
            {
                bRet = true;
            }
        }
        return bRet;
    }

    /// <summary>
    /// Sweeps a sphere of radius Extent.x from StartTrace toward EndTrace. The cast length is the
    /// Size2D length of the span, and the direction is the normalized full 3D span. ImpactList must
    /// not be null. Returns true only if this call added at least one new entry.
    /// </summary>
    public static bool CalcWeaponFire(Vector3 StartTrace, Vector3 EndTrace, ref List<TImpactInfo> ImpactList, Vector3 Extent, LayerMask TRACE_BULLET)
    {
        Vector3 vRayDir = EndTrace - StartTrace;
        float fDist = vRayDir.Size2D();
        bool bRet = false;
        vRayDir = vRayDir.normalized;

        // SphereCastAll reports every collider along the path, not just the first, so one shot can
        // reach several actors.
        RaycastHit[] results = Physics.SphereCastAll(StartTrace, Extent.x, vRayDir, fDist, TRACE_BULLET);
        if (null != results && 0 < results.Length)
        {
            int iCount = results.Length;
            for (int i = 0; i < iCount; ++i)
            {
                RaycastHit hitInfo = results[i];
                Collider hitCollider = hitInfo.collider;
                if (null == hitCollider)
                    continue;

                AActor hit = hitCollider.GetComponentInParent<AActor>();
                // Colliders whose parent actor cannot be damaged or is not a projectile target are
                // dropped before the duplicate check.
                if (null == hit || !hit.bCanBeDamaged || !hit.IsProjectileTarget)
                    continue;

                // Linear search over the whole list, entries from earlier calls included. An actor
                // with several colliders in the sweep, or one already recorded, gets no second
                // entry.
                int iHit = -1;
                for (int ii = 0; ii < ImpactList.Count; ++ii)
                {
                    if (ImpactList[ii].HitTarget == hit)
                    {
                        iHit = ii;
                        break;
                    }
                }
                if (iHit == -1)
                {
                    TImpactInfo cImpact = new TImpactInfo()
                    {
                        StartTrace = StartTrace,
                        HitComponent = hitCollider,
                        HitLocation = hitInfo.point,
                        HitNormal = hitInfo.normal,
                        HitRayDir = vRayDir,
                        HitTarget = hit,
                        HitCount = 1,
                    };

                    bRet = true;
                    ImpactList.Add(cImpact);
                }
            }
        }
        return bRet;
    }

    /// <summary>
    /// Same flow as CalcWeaponFire, but the sweep is a box whose half-extents are Extent, turned by
    /// LookRotation so its forward axis runs along the fire direction.
    /// </summary>
    public static bool CalcWeaponFire_UseBox(Vector3 StartTrace, Vector3 EndTrace, ref List<TImpactInfo> ImpactList, Vector3 Extent, LayerMask TRACE_BULLET)
    {
        Vector3 vRayDir = EndTrace - StartTrace;
        float fDist = vRayDir.Size2D();
        bool bRet = false;
        vRayDir = vRayDir.normalized;
        Quaternion Orient = Quaternion.LookRotation(vRayDir);

        RaycastHit[] results = Physics.BoxCastAll(StartTrace, Extent, vRayDir, Orient, fDist, TRACE_BULLET);
        if (null != results && 0 < results.Length)
        {
            int iCount = results.Length;
            for (int i = 0; i < iCount; ++i)
            {
                RaycastHit hitInfo = results[i];
                Collider hitCollider = hitInfo.collider;
                if (null == hitCollider)
                    continue;

                AActor hit = hitCollider.GetComponentInParent<AActor>();
                if (null == hit || !hit.bCanBeDamaged || !hit.IsProjectileTarget)
                    continue;

                int iHit = -1;
                for (int ii = 0; ii < ImpactList.Count; ++ii)
                {
                    if (ImpactList[ii].HitTarget == hit)
                    {
                        iHit = ii;
                        break;
                    }
                }
                if (iHit == -1)
                {
                    TImpactInfo cImpact = new TImpactInfo()
                    {
                        StartTrace = StartTrace,
                        HitComponent = hitCollider,
                        HitLocation = hitInfo.point,
                        HitNormal = hitInfo.normal,
                        HitRayDir = vRayDir,
                        HitTarget = hit,
                        HitCount = 1,
                    };

                    bRet = true;
                    ImpactList.Add(cImpact);
                }
            }
        }
        return bRet;
    }

    /// <summary>
    /// Checks only colliders inside a physics sphere of HitRadius on the given layers. Among those
    /// that pass the filters, it returns the one with the smallest Size2D distance to CurrPos, or
    /// null when none qualify. Because the test is strict, the earlier result wins on a tie.
    /// </summary>
    public static AActor FindNearestTarget(int TeamID, Vector3 CurrPos, float HitRadius, LayerMask TRACE_BULLET)
    {
        float minDist = float.MaxValue;
        AActor minActor = null;
        Collider[] results = Physics.OverlapSphere(CurrPos, HitRadius, TRACE_BULLET);
        if (null != results && 0 < results.Length)
        {
            int iCount = results.Length;
            for (int i = 0; i < iCount; ++i)
            {
                Collider hitCollider = results[i];
                // One actor with several colliders may be visited more than once; the distance
                // test keeps the result the same.
                AActor hit = hitCollider.GetComponentInParent<AActor>();
                if (null == hit || !hit.IsAlive || hit.IsInvincible || hit.IsInvisible || !hit.IsProjectileTarget || hit.IsWorldGeometry)
                    continue;

                if (hit.IsSameTeam(TeamID))
                    continue;

                float fDist = (CurrPos - hit.Location).Size2D();
                if (fDist < minDist)
                {
                    minDist = fDist;
                    minActor = hit;
                }
            }
        }
        return minActor;
    }

    /// <summary>
    /// Finds the closest active projectile of another team inside the sphere. Projectiles whose
    /// TeamID equals the given team are skipped, and null is returned when none remain.
    /// </summary>
    public static AProjectile FindNearestBullet(int TeamID, Vector3 CurrPos, float HitRadius, LayerMask TRACE_BULLET)
    {
        float minDist = float.MaxValue;
        AProjectile minActor = null;
        Collider[] results = Physics.OverlapSphere(CurrPos, HitRadius, TRACE_BULLET);
        if (null != results && 0 < results.Length)
        {
            int iCount = results.Length;
            for (int i = 0; i < iCount; ++i)
            {
                Collider hitCollider = results[i];
                AProjectile hit = hitCollider.GetComponentInParent<AProjectile>();
                if (null == hit || !hit.IsActive || hit.TeamID == TeamID)
                    continue;

                float fDist = (CurrPos - hit.Location).Size2D();
                if (fDist < minDist)
                {
                    minDist = fDist;
                    minActor = hit;
                }
            }
        }
        return minActor;
    }

    /// <summary>
    /// Scans every pawn held by PawnManager rather than querying physics, using the same filters as
    /// FindNearestTarget. A pawn is kept when the value from PointToSegmentDist is no more than
    /// HitRadius squared and smaller than the best so far.
    /// </summary>
    public static AActor FindNearestSegmentTarget(int TeamID, Vector3 StartPos, Vector3 EndPos, float HitRadius, LayerMask TRACE_BULLET)
    {
        float minRadius = (HitRadius * HitRadius);
        float minDist = float.MaxValue;
        AActor minActor = null;
        int iCount = Singleton<PawnManager>.Instance.AllLists.Count;
        for (int i = 0; i < iCount; ++i)
        {
            AActor hit = Singleton<PawnManager>.Instance.AllLists[i];
            if (null == hit || !hit.IsAlive || hit.IsInvincible || hit.IsInvisible || !hit.IsProjectileTarget || hit.IsWorldGeometry)
                continue;

            if (hit.IsSameTeam(TeamID))
                continue;

            float fDist = CollisionUtility.PointToSegmentDist(hit.Location, StartPos, EndPos);
            if (fDist <= minRadius && fDist < minDist)
            {
                minDist = fDist;
                minActor = hit;
            }
        }
        return minActor;
    }

}
