/*
 * Base for projectile movement. It reads the owner's data and sets speed and range limits for its
 * path shape. InitializeComponent must run before SetMaxRange, because the path-shape properties
 * read Owner.
 */
using UnityEngine;

public abstract class PC_Movement : MovementComponent {
    protected AProjectile Owner;
    protected TProjectileData BaseData;

    public AudioClip SFX_Moving;
    public TrailRenderer[] SFX_Trails;

    protected float BaseUpVal = 0.0f;
    protected float MaxDist = 0.0f;
    protected float LimitDist = 0.0f;
    protected float CurrentDist = 0.0f;
    
    protected Vector3 PrevTestPos = Vector3.zero;

    /// <summary>
    /// CurrentDist is set equal to MaxDist by SetMaxRange, so this ratio is 1 right after
    /// initialization.
    /// </summary>
    public float DistFactor
    {
        get {
            return (CurrentDist / MaxDist);
        }
    }

    public bool IsCurve
    {
        get {
            return Owner.IsCurve;
        }
    }

    public bool IsLinear
    {
        get {
            return Owner.IsLinear;
        }
    }

    public bool IsPolyLine
    {
        get {
            return Owner.IsPolyLine;
        }
    }

    public bool IsBoomerang
    {
        get {
            return Owner.IsBoomerang;
        }
    }

    public bool IsRotateARound
    {
        get {
            return Owner.IsRotateARound;
        }
    }

    public abstract void UpdateScale();

    public virtual void InitializeComponent(AProjectile aOwner)
    {
        Owner = aOwner;
        BaseData = aOwner.BaseData;

        MaxMoveSpeed = BaseData.MaxMoveSpeed;
        BaseUpVal = Location.y;

        SetMaxRange(BaseData.MaxLimitDistance);
        
        UpdateScale();
    }

    public void SetThrowUp(float upSpeed, float gv = -1f)
    {
        BaseData.ThrowUpMax = upSpeed;
        // The default of -1 means "keep the current gravity scale"; only positive values replace
        // it.
        if(0f < gv){
            BaseData.ProjectileGravityScale = gv;
        }
    }

    public void SetMoveSpeed(float initSpeed, float maxSpeed)
    {
        BaseData.InitialMoveSpeed = initSpeed;
        MaxMoveSpeed = maxSpeed;
    }

    public virtual void SetMaxRange(float maxDist)
    {
        MaxDist = maxDist;
        LimitDist = MaxDist;

        // The checks run in a fixed order, so RotateARound wins over the other shapes. For
        // example, with range 10, MaxDist becomes 5 + 2π·5 ≈ 36.4: half the range plus the
        // circumference of a circle of that radius. LimitDist becomes 5.
        if(IsRotateARound){
            MaxDist *= 0.5F;
            MaxDist += (Mathf.PI * 2f) * MaxDist;
            LimitDist *= 0.5F;
        }else if(IsBoomerang || IsCurve){
            MaxDist *= 2.0F;
        }else if(IsPolyLine){
            // The path is six segments, each the diagonal of an X-by-X square, so the total is √2
            // times the range. For example, 10 becomes about 14.14.
            float X = (MaxDist) / 6;
            MaxDist = 6 * Mathf.Sqrt((X*X) + (X*X));
        }

        CurrentDist = MaxDist;
    }
}
