/*
 * Base for a single buff: AttachTo records the owning BuffsComponent, copies its Instigator and
 * registers itself through the parent's AddBuff, while DeattachFrom unregisters through RemoveBuff
 * and clears those links. Subclasses decide when the buff ends in IsCompleted and advance it in
 * TickComponent, both of which the parent calls on each tick.
 */
using UnityEngine;

public abstract class BuffComponent : MonoEnhance
{
    [SerializeField]
    protected int buffID = 0;
    public int BID
    {
        get { return buffID; }
    }

    public float BFactor { get; protected set; }
    public bool IsAttached { get; private set; }
    public AAgent Instigator { get; private set; }
    public BuffsComponent Parent { get; private set; }

    protected bool hasShow = true;
    /// <summary>
    /// Instigator is copied from the parent, so it stays null when bsParent is null, although
    /// IsAttached is still set to true.
    /// </summary>
    public virtual void AttachTo(BuffsComponent bsParent)
    {
        hasShow = true;
        Parent = bsParent;
        IsAttached = true;
        if (null != Parent)
        {
            Instigator = Parent.Instigator;
            Parent.AddBuff(this);
        }
    }

    public virtual void DeattachFrom()
    {
        if (null != Parent)
        {
            Parent.RemoveBuff(this);
        }
        Parent = null;
        Instigator = null;
        IsAttached = false;
    }

    public virtual void ShowBody(bool bShow)
    {
        hasShow = bShow;
    }

    /// <summary>
    /// The clamp means a factor of 0.5 is stored as 1, while 1.5 is kept as given.
    /// </summary>
    public void SetFactor(float factor)
    {
        BFactor = factor;
        //当buff系数小于1时，不允许（无敌buff可能会出现此情况）
        BFactor = Mathf.Max(1.0f, BFactor);
    }

    public abstract bool IsCompleted();
    public virtual void TickComponent(float deltaTime) { }
}
