/*
 * Shows a coloured, scaled overlay sprite while the buff is attached to a soldier, and hides it on
 * detach or when the body is hidden. IsCompleted never returns true, so the tick loop never
 * removes this buff; it lasts until DeattachFrom is called directly or all buffs are destroyed.
 */
using UnityEngine;

public class BuffComp_AntiDamage : BuffComponent
{
    [SerializeField]
    protected SpriteRenderer overBuff = null;
    protected Color backOverColor = Color.white;
    [SerializeField]
    protected Color overColor = Color.white;
    [SerializeField]
    protected int overSorder = 500;

    private TweenScale overTS = null;

    public override void AttachTo(BuffsComponent bsParent)
    {
        base.AttachTo(bsParent);

        // The overlay is set up only when the instigator is an ASoldier; otherwise overTS stays
        // null, and DeattachFrom checks for that.
        ASoldier aSoldier = Instigator as ASoldier;
        overTS = null;
        if (null != aSoldier)
        {
            overBuff.transform.localScale = Vector3.one;
            overTS = overBuff.GetComponent<TweenScale>();
            overTS.enabled = true;
            overTS.ResetToBeginning();
            overBuff.gameObject.SetActive(true);
            overBuff.sortingOrder = overSorder;
            overBuff.color = overColor;
        }

        backOverColor = overColor;
    }

    public override void DeattachFrom()
    {
        // This check must come before base.DeattachFrom, which clears IsAttached and Instigator.
        if (IsAttached && null != Instigator)
        {
            if (null != overTS)
            {
                overTS.enabled = false;
                overTS = null;
            }
            if (null != overBuff) { overBuff.gameObject.SetActive(false); }
        }
        base.DeattachFrom();
    }

    public override void ShowBody(bool bShow)
    {
        if (!IsAttached) { return; }
        base.ShowBody(bShow);
        if (null != overBuff) { overBuff.gameObject.SetActive(bShow); }
    }

    public override bool IsCompleted()
    {
        return false;
    }
}
