/*
 * Weapon components that react to the weapon's owner moving. WeaponMA_Tremble subscribes to the
 * Instigator's MovementComponent when the weapon is activated and unsubscribes when it is put
 * down. While the owner moves, it loops a Y-scale pulse on the movement root transform, and when
 * movement ends or the weapon is put down, it eases the scale back to 1.
 */
using UnityEngine;
using DG.Tweening;

public class WeaponMA_LeftRight : WeaponComponent
{
}

public class WeaponMA_Tremble : WeaponComponent
{
    protected WeaponFireComponent FireComp = null;
    protected MovementComponent MoveComp = null;
    protected RotationComponent RotationComp = null;
    protected bool isMotion = false;
    
    public override void InitializeComponent()
    {
        base.InitializeComponent();
        FireComp = this.gameObject.GetComponent<WeaponFireComponent>();
        isMotion = false;
    }
    public override void NotifyActivate()
    {
        base.NotifyActivate();

        isMotion = false;
        // The components are looked up again on each activation, so the subscriptions follow
        // whichever Instigator holds the weapon at that moment.
        MoveComp = OwnerWeapon.Instigator.GetComponent<MovementComponent>();
        RotationComp = OwnerWeapon.Instigator.GetComponentInChildren<RotationComponent>();
        if (null != MoveComp)
        {
            MoveComp.OnNotify_MoveStart += OnNotify_MoveStart;
            MoveComp.OnNotify_MoveEnd += OnNotify_MoveEnd;
        }
    }
    public override void NotifyPutdown()
    {
        isMotion = false;
        if (null != MoveComp)
        {
            MoveComp.OnNotify_MoveStart -= OnNotify_MoveStart;
            MoveComp.OnNotify_MoveEnd -= OnNotify_MoveEnd;
            // Runs the move-end handler directly, so the root transform returns to scale 1 even if
            // the owner was moving when the weapon was put down.
            OnNotify_MoveEnd(MoveComp);
        }
        base.NotifyPutdown();
    }
    protected void OnNotify_MoveStart(MovementComponent aMoveComp)
    {
        Transform t = MoveComp.RootComp;
        // Kills any running tween on the root without completing it, so the new scale tween does
        // not fight a leftover one.
        DOTween.Kill(t, false);
        // Scales Y to 1.2 over 0.3 s and back, looping forever (−1) in yoyo mode until a kill
        // stops it.
        t.DOScaleY(1.2f, 0.3f).SetEase(Ease.InOutExpo).SetLoops(-1, LoopType.Yoyo);
    }
    protected void OnNotify_MoveEnd(MovementComponent aMoveComp)
    {
        Transform t = MoveComp.RootComp;
        DOTween.Kill(t, false);
        t.DOScaleY(1f, 0.1f);
    }
}
