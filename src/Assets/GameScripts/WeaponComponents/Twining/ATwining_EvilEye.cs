/*
 * Twining that, on possession, creates a timer from Time_Twining and caches the projectile
 * component of the owner's current weapon; each update only polls that timer.
 */
using UnityEngine;
using DG.Tweening;

public class ATwining_EvilEye : ATwining
{
    [SerializeField]
    protected int Time_Twining = 1;

    protected TimerElapsed rtTwining;
    protected WeaponProjectileComponent ProjectileComp;

    public override void PossessedBy(Vector3 initPos, AAgent aOwner)
    {
        base.PossessedBy(initPos, aOwner);

        rtTwining = new TimerElapsed(1.0f / Time_Twining);
        ProjectileComp = Owner.CurrWeapon.ProjectileComp;
    }

    protected override void doUpdateComponent(float deltaTime)
    {
        if (!rtTwining.IsReady(true)) { return; }
    }

    protected void doSetMove_ActorPath()
    {

    }
}
