using UnityEngine;

public static class MathUtility
{
    //! Point number `index` of `total` spread evenly on circles in the XZ plane, at most `perCircle` points on a
    //! circle; each further circle is `radius` wider.
    public static Vector3 GetCircleSpreadPoint(int index, int total, int perCircle, float radius = 1f)
    {
        // At least 1, so the divisions below never divide by zero.
        perCircle = Mathf.Max(1, perCircle);
        int circle = index / perCircle;
        // Full circles hold perCircle points, the last only what remains, so it is spread evenly
        // too. E.g. total 10, perCircle 4, index 9: circle 2 holds 2 points, angle pi, radius 3,
        // giving (0, 0, -3).
        int onCircle = Mathf.Clamp(total - circle * perCircle, 1, perCircle);
        // Angle 0 points along +z.
        float rad = (index % perCircle) * (2f * Mathf.PI / onCircle);
        float r = radius * (circle + 1);
        return new Vector3(Mathf.Sin(rad) * r, 0f, Mathf.Cos(rad) * r);
    }

    //! True when pos2 lies within the field of view (full angle, radians) around facing1, in the XZ plane.
    public static bool IsSecondInFOVOfFirst(Vector3 pos1, Vector3 facing1, Vector3 pos2, float fov)
    {
        // At the same XZ spot toTarget is zero, so the test passes only for a fov of at least pi.
        Vector3 toTarget = (pos2 - pos1).SafeNormal2D();
        Vector3 facing = facing1.SafeNormal2D();
        // E.g. fov pi/2 accepts targets within 45 degrees either side.
        return Vector3.Dot(facing, toTarget) >= Mathf.Cos(fov * 0.5f);
    }

    //! p rotated by `angle` degrees about `axis` through `center`.
    public static Vector3 RotateRound(Vector3 p, Vector3 center, Vector3 axis, float angle)
    {
        return Quaternion.AngleAxis(angle, axis) * (p - center) + center;
    }

    //! A random point around p in the XZ plane, at most spread * scale / 2 away.
    public static Vector3 RandomSpreadPoint(Vector3 p, float spread, float scale)
    {
        float rad = Random.Range(0f, 2f * Mathf.PI);
        // Distance is uniform along the radius, so points gather toward p.
        float dist = Random.Range(0f, 0.5f * spread * scale);
        return p + new Vector3(Mathf.Sin(rad) * dist, 0f, Mathf.Cos(rad) * dist);
    }

    //! Number of decimal digits of n (the step growth of a count-up display).
    public static int CalcNumberCount(int n)
    {
        int count = 1;
        // The sign is not counted: -450 gives 3, 0 gives 1.
        n = Mathf.Abs(n);
        while (10 <= n)
        {
            n /= 10;
            count++;
        }
        return count;
    }

    //! Damped spring x'' = -w^2 x - 2 z w x' (w = 2 pi frequency, z = damping ratio) advanced by dt from (x0, v0).
    public static void DampedSpringGeneralSolution(out float x, out float v, float x0, float v0, float dt,
                                                   float damping, float frequency)
    {
        float w = 2f * Mathf.PI * frequency;
        // No spring: plain motion at v0.
        if (0f >= w)
        {
            x = x0 + v0 * dt;
            v = v0;
            return;
        }
        // Negative damping is treated as none.
        float z = Mathf.Max(0f, damping);
        // A band around 1 keeps the other two forms from dividing by a near-zero wd or (r2 - r1).
        if (Mathf.Abs(z - 1f) < 0.0001f)
        {   // critically damped
            float e = Mathf.Exp(-w * dt);
            float b = v0 + w * x0;
            x = (x0 + b * dt) * e;
            v = (v0 - w * dt * b) * e;
        }
        else if (z < 1f)
        {   // under-damped
            float a = z * w;
            float wd = w * Mathf.Sqrt(1f - z * z);
            float e = Mathf.Exp(-a * dt);
            float c = Mathf.Cos(wd * dt);
            float s = Mathf.Sin(wd * dt);
            // b makes x(0) = x0 and x'(0) = v0. E.g. damping 0, frequency 1, x0 1, v0 0, dt 0.25:
            // x 0, v -2 pi.
            float b = (v0 + a * x0) / wd;
            x = e * (x0 * c + b * s);
            v = e * ((b * wd - a * x0) * c - (x0 * wd + a * b) * s);
        }
        else
        {   // over-damped
            float sq = Mathf.Sqrt(z * z - 1f);
            float r1 = -w * (z - sq);
            float r2 = -w * (z + sq);
            // Solves c1 + c2 = x0 and c1 r1 + c2 r2 = v0.
            float c2 = (v0 - r1 * x0) / (r2 - r1);
            float c1 = x0 - c2;
            float e1 = Mathf.Exp(r1 * dt);
            float e2 = Mathf.Exp(r2 * dt);
            x = c1 * e1 + c2 * e2;
            v = c1 * r1 * e1 + c2 * r2 * e2;
        }
    }

    //! The same spring for a rotation: the displacement is a rotation away from identity, the velocity an
    //! angular velocity (radians per second about each axis).
    public static void DampedSpringGeneralSolution(out Quaternion q, out Vector3 v, Quaternion q0, Vector3 v0, float dt,
                                                   float damping, float frequency)
    {
        // Each axis of the rotation vector is sprung on its own toward identity.
        Vector3 r0 = toRotationVector(q0);
        Vector3 r = Vector3.zero;
        v = Vector3.zero;
        for (int i = 0; i < 3; ++i)
        {
            float x, vi;
            DampedSpringGeneralSolution(out x, out vi, r0[i], v0[i], dt, damping, frequency);
            r[i] = x;
            v[i] = vi;
        }
        q = fromRotationVector(r);
    }

    //! Angular velocity (radians per second) that turns `last` into `now` in dt.
    public static Vector3 ToAngularVelocity(Quaternion now, Quaternion last, float dt)
    {
        if (0f >= dt)
            return Vector3.zero;
        // now * Conjugate(last) is the turn from last to now; a dt of zero or less gives zero.
        return toRotationVector(now * Conjugate(last)) / dt;
    }

    /// <summary>
    /// The inverse for a unit quaternion.
    /// </summary>
    public static Quaternion Conjugate(Quaternion q)
    {
        return new Quaternion(-q.x, -q.y, -q.z, q.w);
    }

    //! axis * angle (radians), taking the shorter way round.
    static Vector3 toRotationVector(Quaternion q)
    {
        // q and -q are the same rotation; flipping to w >= 0 keeps the angle at pi or less.
        if (0f > q.w)
            q = new Quaternion(-q.x, -q.y, -q.z, -q.w);
        Vector3 im = new Vector3(q.x, q.y, q.z);
        float s = im.magnitude;
        // Near identity sin(angle/2) is about angle/2, so the rotation vector is about 2 * im.
        if (s < 0.000001f)
            return im * 2f;
        float angle = 2f * Mathf.Atan2(s, q.w);
        return im * (angle / s);
    }

    static Quaternion fromRotationVector(Vector3 r)
    {
        float angle = r.magnitude;
        if (angle < 0.000001f)
            return new Quaternion(r.x * 0.5f, r.y * 0.5f, r.z * 0.5f, 1f);
        float s = Mathf.Sin(angle * 0.5f) / angle;
        return new Quaternion(r.x * s, r.y * s, r.z * s, Mathf.Cos(angle * 0.5f));
    }
}
