/*
 * Holds the settings for one shot: bullet kind, prefab and colour, path, speed and gravity, hit
 * values, homing, bounce and through rules, explosion, zoom and trail length. CopyFrom overwrites
 * every field from another instance.
 */
using UnityEngine;

/// <summary>
/// 投射物数据（武器配置，发射时复制给投射物）
/// </summary>
[System.Serializable]
public class TProjectileData
{
    public LayerMask TRACE_BULLET;

    public EWEAPON_BULLET PrefabBullet;
    public GameObject PrefabClass;
    public Color PrefabColor = Color.white;

    public EWEAPON_TRAJECTORY Trajectory;
    public bool bAntiGravity;
    public int MuzzleID;

    public float InitialMoveSpeed;
    public float MaxMoveSpeed;
    public float MaxLimitDistance;
    public float ThrowUpMax;
    public float ProjectileGravityScale;
    public bool bShouldApplyGravity;

    public int HitType;
    public float HitDamage;
    public float HitMomentum;
    public float HitRadius;
    public bool HasCrit;

    public bool bShouldHoming;
    public bool bShouldBounce;
    public bool bShouldThrough;
    public bool bShouldPiercedWall;
    public int MaxBounceCount;
    public int MaxThroughCount;

    public bool bShouldExplode;
    public bool bShouldExplode_NotSelf;
    public bool bShouldExplode_NotTeamed;
    public GameObject ExplodeClass;
    /// <summary>
    /// ExplodeFactor starts at 1 and PrefabColor at white. Every other field starts at zero, false
    /// or null.
    /// </summary>
    public float ExplodeFactor = 1.0f;
    public float ExplodeRadius;
    public float ExplodeAddDamage;

    public float ZoomScale;
    public float ZoomTOScale;
    public float TrailsLength;

    /// <summary>
    /// rhs must not be null. A field added to the class must also be added here, or the copy keeps
    /// its default.
    /// </summary>
    public void CopyFrom(TProjectileData rhs)
    {
        // LayerMask, Color and the enums copy by value. The two GameObject fields copy the
        // reference, so both instances point to the same prefab.
        TRACE_BULLET = rhs.TRACE_BULLET;
        PrefabBullet = rhs.PrefabBullet;
        PrefabClass = rhs.PrefabClass;
        PrefabColor = rhs.PrefabColor;
        Trajectory = rhs.Trajectory;
        bAntiGravity = rhs.bAntiGravity;
        MuzzleID = rhs.MuzzleID;
        InitialMoveSpeed = rhs.InitialMoveSpeed;
        MaxMoveSpeed = rhs.MaxMoveSpeed;
        MaxLimitDistance = rhs.MaxLimitDistance;
        ThrowUpMax = rhs.ThrowUpMax;
        ProjectileGravityScale = rhs.ProjectileGravityScale;
        bShouldApplyGravity = rhs.bShouldApplyGravity;
        HitType = rhs.HitType;
        HitDamage = rhs.HitDamage;
        HitMomentum = rhs.HitMomentum;
        HitRadius = rhs.HitRadius;
        HasCrit = rhs.HasCrit;
        bShouldHoming = rhs.bShouldHoming;
        bShouldBounce = rhs.bShouldBounce;
        bShouldThrough = rhs.bShouldThrough;
        bShouldPiercedWall = rhs.bShouldPiercedWall;
        MaxBounceCount = rhs.MaxBounceCount;
        MaxThroughCount = rhs.MaxThroughCount;
        bShouldExplode = rhs.bShouldExplode;
        bShouldExplode_NotSelf = rhs.bShouldExplode_NotSelf;
        bShouldExplode_NotTeamed = rhs.bShouldExplode_NotTeamed;
        ExplodeClass = rhs.ExplodeClass;
        ExplodeFactor = rhs.ExplodeFactor;
        ExplodeRadius = rhs.ExplodeRadius;
        ExplodeAddDamage = rhs.ExplodeAddDamage;
        ZoomScale = rhs.ZoomScale;
        ZoomTOScale = rhs.ZoomTOScale;
        TrailsLength = rhs.TrailsLength;
    }
}
