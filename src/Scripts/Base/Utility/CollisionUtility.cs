using UnityEngine;

public static class CollisionUtility
{
    //! Casts a ray from a to b; true when something on the layers lies in between (hit tells what).
    public static bool CheckLineOfSight(out RaycastHit hit, Vector3 a, Vector3 b, int layerMask)
    {
        Vector3 dir = b - a;
        float dist = dir.magnitude;
        // A zero-length ray has no direction to normalize; a and b then count as seeing each
        // other.
        if (dist < 0.0001f)
        {
            hit = new RaycastHit();
            return false;
        }
        // The length limit dist keeps hits beyond b from counting.
        return Physics.Raycast(a, dir / dist, out hit, dist, layerMask);
    }

    //! The first thing on the layers between a and b, or null.
    public static Transform CheckLineOfSight(Vector3 a, Vector3 b, LayerMask layerMask)
    {
        RaycastHit hit;
        return CheckLineOfSight(out hit, a, b, layerMask) ? hit.transform : null;
    }

    //! The point below p (ray cast down over `range`) on the first surface of the layers; p itself when none.
    public static bool PointOnFloor_Pos(Vector3 p, float range, LayerMask layerMask, out Vector3 result)
    {
        RaycastHit hit;
        if (Physics.Raycast(p, Vector3.down, out hit, range, layerMask))
        {
            result = hit.point;
            return true;
        }
        result = p;
        return false;
    }

    //! Keeps a sphere of `probeRadius` at p out of obstacles: when it overlaps one, it is lifted onto the top of
    //! what lies below it (a sphere cast down from `rayRange` above). Otherwise p is left as it is.
    public static bool PointOnFloor_Pos(Vector3 p, float probeRadius, float rayRange, LayerMask layerMask, ref Vector3 result)
    {
        // No overlap: result is left as it was.
        if (!Physics.CheckSphere(p, probeRadius, layerMask))
            return false;

        Vector3 top = p + Vector3.up * rayRange;
        // The sweep runs from rayRange above p down to p.
        RaycastHit[] hits = Physics.SphereCastAll(top, probeRadius, Vector3.down, rayRange, layerMask);
        float nearest = float.MaxValue;
        for (int i = 0; i < hits.Length; ++i)
        {
            if (hits[i].distance < nearest)
                nearest = hits[i].distance;
        }
        // Nothing below: result is left as it was.
        if (float.MaxValue == nearest)
            return false;
        // Where the sphere's centre stops at first contact, e.g. p.y 0, rayRange 2, nearest 1.5
        // gives y 0.5.
        result = top + Vector3.down * nearest;
        return true;
    }

    //! Squared distance from p to the segment a-b.
    public static float PointToSegmentDist(Vector3 p, Vector3 a, Vector3 b)
    {
        Vector3 ab = b - a;
        float len2 = ab.sqrMagnitude;
        // Clamping t to [0,1] keeps the closest point on the segment; a zero-length one uses a.
        // E.g. p (1,1,0), a at the origin, b (2,0,0): t 0.5, result 1.
        float t = (0f < len2) ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2) : 0f;
        return (a + ab * t - p).sqrMagnitude;
    }
}
