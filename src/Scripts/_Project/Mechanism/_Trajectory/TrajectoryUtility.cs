using UnityEngine;

//! Paths of projectiles and melee punches; t runs from 0 to 1 along the path.
public static class TrajectoryUtility
{
    //! Quadratic Bezier of numbers (throw height: start, peak control, end).
    public static float BezierCurve(float t, float p0, float p1, float p2)
    {
        float u = 1f - t;
        return u * u * p0 + 2f * u * t * p1 + t * t * p2;
    }

    //! Cubic Bezier of points.
    public static void BezierCurve(float t, out Vector3 result, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        float u = 1f - t;
        result = p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
    }

    //! Straight line from a to b; t is clamped.
    public static Vector3 Linear(float t, Vector3 a, Vector3 b)
    {
        return Vector3.Lerp(a, b, t);
    }

    //! pos turned about the Y axis through center by t full turns, clockwise seen from above for dir > 0 and
    //! the other way for dir < 0. t is clamped to [0, 1] (callers test it for the end afterwards).
    public static Vector3 Around(ref float t, Vector3 pos, Vector3 center, float dir)
    {
        t = Mathf.Clamp01(t);
        float angle = t * 360f * (0f > dir ? -1f : 1f);
        return Quaternion.AngleAxis(angle, Vector3.up) * (pos - center) + center;
    }
}
