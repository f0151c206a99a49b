/*
 * Sweeps along the drawn laser instead of the owner's box. Each pair of neighbouring beam points,
 * taken from the beam's local space to world space, is swept with a cube as wide as the beam,
 * working back from the far end. Every impact collected is then hit.
 */
using UnityEngine;

public class PC_TimingLaserImpact : PC_TimingImpact
{
    protected LaserBeam laserBeam;

    public override void InitializeComponent(AProjectile aOwner)
    {
        base.InitializeComponent(aOwner);
        laserBeam = GetComponentInChildren<LaserBeam>();
    }

    protected override void doProcessSlice(float deltaTime)
    {
        Vector3 source;
        Vector3 target;

        Vector3 kExtents = Vector3.one * laserBeam.BeamWidth;

        Transform beamTransform = laserBeam.transform;
        var collPos = laserBeam.LaserPoints;
        int collPosCount = laserBeam.NumberOfPoints;

        collImpacts.Clear();
        for( int i = collPosCount - 1; 0 < i; i-- )
        {
            source = beamTransform.TransformPoint(collPos[i-1]);
            target = beamTransform.TransformPoint(collPos[i]);
            WeaponHelper.CalcWeaponFire(source, target, ref collImpacts, kExtents, BaseData.TRACE_BULLET);
        }
        var cntHit = collImpacts.Count;
        for (int i = 0; i < cntHit; i++)
        {
            var currImpact = collImpacts[i];
            doProcessInstantHit(currImpact);
        }
    }
}
