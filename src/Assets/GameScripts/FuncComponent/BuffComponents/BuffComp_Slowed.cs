/*
 * Lowers the instigator's speed modifier by DPS while attached and restores the same amount on
 * detach. A timer of Duration times BFactor is counted down in TickComponent, and once it reaches
 * zero the buff completes.
 */
using UnityEngine;

public class BuffComp_Slowed : BuffComponent
{
    [SerializeField]
    protected GameObject psBurn = null;
    [SerializeField]
    protected float Duration = 3.0f;
    public float ElapseTime = 0;
    [SerializeField]
    protected float DPS = 0.5f;

    public override void AttachTo(BuffsComponent bsParent)
    {
        if (!IsAttached)
        {
            base.AttachTo(bsParent);
            // This is paired with the +DPS in DeattachFrom; if the two get out of step, speed
            // drifts with each application.
            Instigator.ChangeSpeedModifier(-DPS);
            psBurn.SetActive(true);
            ElapseTime = Duration * BFactor;
        }

    }

    public override void DeattachFrom()
    {
        if (IsAttached && null != Instigator)
        {
            Instigator.ChangeSpeedModifier(DPS);
            psBurn.SetActive(false);
            ElapseTime = 0;
        }
        base.DeattachFrom();
    }

    /// <summary>
    /// Adds 0.5 times BFactor, capped at 5 seconds.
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
        if (null != psBurn)
        {
            psBurn.SetActive(bShow);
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
        if (IsAttached && 0 < ElapseTime) { ElapseTime -= deltaTime; }
    }
}
