/*
 * Base for a projectile timer: InitializeComponent binds the owner and clears state, StartTimer
 * arms a countdown of TimeLife plus the extra time, and UpdateComponent passes each frame's delta
 * to the subclass's doProcessTimed only while armed and owned.
 */
using UnityEngine;

public abstract class PC_Timing : MonoBehaviour
{
    protected AProjectile Owner;
    protected TProjectileData BaseData;

    [SerializeField]
    protected float TimeLife = 0.0f;
    protected float TimeAddit = 0.0f;
    protected float TimeElapse = 0.0f;

    protected bool HasActivate = false;
    protected abstract void doProcessTimed(float deltaTime);

    public virtual void InitializeComponent(AProjectile aOwner)
    {
        Owner = aOwner;
        BaseData = aOwner.BaseData;
        TimeAddit = 0.0f;
        TimeElapse = 0.0f;
        HasActivate = false;
    }

    public void UpdateComponent(float deltaTime)
    {
        if (HasActivate && null != Owner)
        {
            doProcessTimed(deltaTime);
        }
    }

    /// <summary>
    /// The extra time only counts if it is set before StartTimer, which reads it once;
    /// InitializeComponent resets it to zero.
    /// </summary>
    public void ModifyTimeLife(float fTime)
    {
        TimeAddit = fTime;
    }

    public virtual void StartTimer()
    {
        HasActivate = true;
        TimeElapse = TimeLife + TimeAddit;
    }

    public virtual void StopTimer()
    {
        if (HasActivate)
        {
            HasActivate = false;
        }
    }

}
