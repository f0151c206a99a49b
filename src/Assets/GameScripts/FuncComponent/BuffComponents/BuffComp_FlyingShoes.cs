/*
 * Enables a trail object while attached, tints the trail's start colour with the instigator's
 * player colour, and hides the trail on detach or when the body is hidden.
 */
using UnityEngine;

public class BuffComp_FlyingShoes : BuffComponent
{
    [SerializeField]
    protected GameObject goTrail = null;

    [SerializeField]
    protected TrailRenderer rendererTrail = null;

    public override void AttachTo(BuffsComponent bsParent)
    {
        if (!IsAttached)
        {
            base.AttachTo(bsParent);

            if (null != goTrail)
            {
                goTrail.SetActive(true);
            }
            if (null != rendererTrail && null != Instigator)
            {
                rendererTrail.startColor = Instigator.PlayerColor;
            }
        }
    }

    public override void DeattachFrom()
    {
        // The trail is hidden before base.DeattachFrom clears IsAttached and Instigator.
        if (IsAttached && null != Instigator && null != goTrail)
        {
            goTrail.SetActive(false);
        }
        base.DeattachFrom();
    }

    public override void ShowBody(bool bShow)
    {
        if (!IsAttached) { return; }
        base.ShowBody(bShow);
        if (null != goTrail) { goTrail.SetActive(bShow); }
    }

    /// <summary>
    /// This buff has no timer; only detaching ends it.
    /// </summary>
    public override bool IsCompleted()
    {
        if (!IsAttached)  { return true; }
        return false;
    }
}
