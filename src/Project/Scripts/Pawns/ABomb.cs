/*
 * Launching only starts the timer. The aim direction is ignored and nothing moves.
 */
using UnityEngine;

/// <summary>
/// 落地炸弹：不飞行，计时到后引爆（PC_TimingHit + PC_ImpactBomb）
/// </summary>
public class ABomb : AProjectile
{
    public override void ProcessRun(Vector3 aimDir)
    {
        if (null != TimingComp) { TimingComp.StartTimer(); }
    }
}
