/*
 * Damage-over-time buff. While attached, TickComponent counts ElapseTime down and, for each full
 * second collected in DeltaTime, deals DPS scaled by BFactor to the instigator, crediting the
 * actor that idKiller resolves to. The buff completes when ElapseTime reaches zero, and
 * AccumulateDuration extends it by one second, up to five.
 */
using UnityEngine;

public class BuffComp_BurnFire : BuffComponent
{
    [SerializeField]
    protected GameObject psBurn = null;

    [SerializeField]
    protected float Duration = 3.0f;
    [SerializeField]
    protected int DPS = 5;
    public float DeltaTime = 0;
    public float ElapseTime = 0;
    protected int idKiller = -1;

    public override void AttachTo(BuffsComponent bsParent)
    {
        // Attaching again while already attached is ignored, so the running timers are not reset.
        if (!IsAttached)
        {
            base.AttachTo(bsParent);

            idKiller = -1;

            psBurn.SetActive(true);
            DeltaTime = 0;
            // The countdown starts from Duration, so SetDuration only affects a burn when it is
            // called before attaching.
            ElapseTime = Duration;
        }
    }

    public override void DeattachFrom()
    {
        if (IsAttached && null != Instigator)
        {
            DeltaTime = 0;
            ElapseTime = 0;
            idKiller = -1;

            psBurn.SetActive(false);
        }
        base.DeattachFrom();
    }

    public void SetDuration(float dura)
    {
        Duration = dura;
    }

    public void SetKiller(int aKiller)
    {
        idKiller = aKiller;
    }

    public void AccumulateDuration()
    {
        ElapseTime++;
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

        if (IsAttached && 0 < ElapseTime) 
        {
            AActor instig = PawnManager.Instance.FindActor(idKiller);
            DeltaTime += deltaTime;
            ElapseTime -= deltaTime;

            // At most one second is consumed per tick. For example, DPS 5 with BFactor 1.5 deals
            // (int)7.5, which is 7 damage.
            if (1 <= DeltaTime)
            {
                DeltaTime -= 1;
                Instigator.TakeDamage((int)(DPS * BFactor), instig, Vector3.zero, Vector3.zero);
            }
        }
    }
}
