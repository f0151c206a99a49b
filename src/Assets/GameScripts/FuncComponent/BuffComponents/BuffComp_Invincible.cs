using UnityEngine;

public class BuffComp_Invincible : BuffComponent
{
    [SerializeField]
    protected GameObject psShield = null;

    [SerializeField]
    protected float Duration = 3.0f;
    public float ElapseTime = 0;

    // the flag is set on attach and cleared on detach only (the cheat toggles it meanwhile)
    public override void AttachTo(BuffsComponent bsParent)
    {
        if (!IsAttached)
        {
            base.AttachTo(bsParent);

            // A fresh attach restarts the countdown from Duration; attaching again while attached
            // changes nothing.
            ElapseTime = Duration;
            if (null != Instigator) { Instigator.IsInvincible = true; }
            if (null != psShield) { psShield.SetActive(true); }
        }
    }

    public override void DeattachFrom()
    {
        if (IsAttached && null != Instigator)
        {
            ElapseTime = 0;
            Instigator.IsInvincible = false;
            if (null != psShield) { psShield.SetActive(false); }
        }
        base.DeattachFrom();
    }

    public void ModifyDuration(float dura)
    {
        // Replaces the remaining time only; Duration, and so later attaches, are unaffected.
        ElapseTime = dura;
    }

    public override void ShowBody(bool bShow)
    {
        if (!IsAttached) { return; }

        base.ShowBody(bShow);
        if (null != psShield)
        {
            psShield.SetActive(bShow);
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
            // The last tick can take ElapseTime below zero; IsCompleted treats that as done.
            ElapseTime -= deltaTime;
        }
    }
}
