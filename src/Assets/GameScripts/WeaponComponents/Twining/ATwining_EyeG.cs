/*
 * Twining that intercepts projectiles. On each timer tick it looks for the nearest bullet within
 * TRACE_RADIUS on the TRACE_BULLET layers, passing the owner's team, and flies to it. When no
 * bullet is found after it had a target, it returns to its orbit path.
 */
using UnityEngine;
using DG.Tweening;

public class ATwining_EyeG : ATwining
{
    [SerializeField]
    protected LayerMask TRACE_BULLET;
    [SerializeField]
    protected int Time_Twining = 5;
    [SerializeField]
    protected float TRACE_RADIUS = 2;
    [SerializeField]
    protected float Time_Move2Target = 0.5f;

    protected TimerElapsed rtTwining;
    protected AProjectile affectTarget;

    public override void PossessedBy(Vector3 initPos, AAgent aOwner)
    {
        base.PossessedBy(initPos, aOwner);

        rtTwining = new TimerElapsed(1.0f / Time_Twining);
        affectTarget = null;
        TeamID = Owner.TeamID; PlayerID = Owner.PlayerID;
    }

    public override void UnPossessed()
    {
        affectTarget = null;
        base.UnPossessed();
    }

    protected override void doUpdateComponent(float deltaTime)
    {
        if (!rtTwining.IsReady(true)) { return; }

        AProjectile findTarget = null;
        findTarget = WeaponHelper.FindNearestBullet(Owner.TeamID, Owner.Location, TRACE_RADIUS, TRACE_BULLET);
        if (null != findTarget)
        {
            affectTarget = findTarget;
            doSetMove_ActorPath();
        }
        else if(affectTarget != findTarget)
        {
            // The path is only reset when a target existed, so the orbit tween is not restarted on
            // every tick.
            affectTarget = null;
            doSetMove_CenterPath();
        }
    }

    protected void doSetMove_ActorPath()
    {
        DOTween.Kill(RootComp);
        // Moves to where the target is at call time, over Time_Move2Target seconds, without
        // following it afterwards.
        RootComp.DOMove(affectTarget.Location, Time_Move2Target);
    }
}
