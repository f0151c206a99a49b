/*
 * Freezes the instigator for a set time. Attaching sets ElapseTime to Duration times BFactor and
 * calls SetFrozen(true), TickComponent counts the time down, and detaching unfreezes. The buff
 * completes once ElapseTime reaches zero.
 */
using UnityEngine;

public class BuffComp_Shock : BuffComponent
{
    [SerializeField]
    protected GameObject psShock = null;
    [SerializeField]
    protected float Duration = 1.0f;
    public float ElapseTime = 0;

    public override void AttachTo(BuffsComponent bsParent)
    {
        if (!IsAttached)
        {
            base.AttachTo(bsParent);
            if (null != psShock)
            {
                psShock.SetActive(true);
            }
            // BFactor has to be set before attaching. For example, Duration 1 with a factor of 2
            // gives 2 seconds.
            ElapseTime = Duration * BFactor;

            if (null != Instigator)
            {
                Instigator.SetFrozen(true);
            }
        }
    }

    public override void DeattachFrom()
    {
        // Unfreezing has to happen here, before base.DeattachFrom clears Instigator.
        if (IsAttached && null != Instigator)
        {
            if (null != Instigator)
            {
                Instigator.SetFrozen(false);
            }
            ElapseTime = 0;
            if (null != psShock)
            {
                psShock.SetActive(false);
            }
        }
        base.DeattachFrom();
    }

    /// <summary>
    /// Adds half a second per unit of factor, capped at 5. For example, 4.8 plus 0.5 at factor 1
    /// gives 5, not 5.3.
    /// </summary>
    public void AccumulateDuration()
    {
        ElapseTime += 0.5f * BFactor;
        ElapseTime = Mathf.Min(ElapseTime, 5.0f);
    }

    public override void ShowBody(bool bShow)
    {
        if (!IsAttached) { return; }

        base.ShowBody(bShow);
        if (null != psShock)
        {
            psShock.SetActive(bShow);
        }
    }

    public override bool IsCompleted()
    {
        if (!IsAttached) { return true; }
        if (0 >= ElapseTime) { return true; }

        return false;
    }

    public override void TickComponent(float deltaTime)
    {
        base.TickComponent(deltaTime);

        if (IsAttached && 0 < ElapseTime)
        {
            ElapseTime -= deltaTime;
        }
    }
}
