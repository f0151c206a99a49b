using UnityEngine;

//! UE4-style vector helpers; "2D" is the ground plane XZ (y is up).
public static class Vector3Extensions
{
    public static float Size2D(this Vector3 v)
    {
        return Mathf.Sqrt(v.x * v.x + v.z * v.z);
    }

    public static float SizeSquared2D(this Vector3 v)
    {
        return v.x * v.x + v.z * v.z;
    }

    //! Normalized XZ part (y = 0), or zero when it is shorter than the tolerance.
    public static Vector3 SafeNormal2D(this Vector3 v, float tolerance = 0.00000001f)
    {
        float squareSum = v.x * v.x + v.z * v.z;
        // tolerance is compared with the squared length. E.g. (3, 5, 4) gives (0.6, 0, 0.8).
        if (squareSum < tolerance)
            return Vector3.zero;
        float scale = 1f / Mathf.Sqrt(squareSum);
        return new Vector3(v.x * scale, 0f, v.z * scale);
    }

    public static bool IsNearlyZero(this Vector3 v, float tolerance = 0.0001f)
    {
        // Per axis, not by length.
        return Mathf.Abs(v.x) <= tolerance && Mathf.Abs(v.y) <= tolerance && Mathf.Abs(v.z) <= tolerance;
    }

    public static bool IsZero(this Vector3 v)
    {
        return 0f == v.x && 0f == v.y && 0f == v.z;
    }

    //! The XZ length clamped to maxSize; y is kept.
    public static Vector3 ClampMaxSize2D(this Vector3 v, float maxSize)
    {
        // Also catches a negative maxSize.
        if (maxSize < 0.0001f)
            return new Vector3(0f, v.y, 0f);
        float squareSum = v.x * v.x + v.z * v.z;
        if (squareSum <= maxSize * maxSize)
            return v;
        // E.g. (6, 1, 8) with maxSize 5 gives (3, 1, 4).
        float scale = maxSize / Mathf.Sqrt(squareSum);
        return new Vector3(v.x * scale, v.y, v.z * scale);
    }

    //! (x, z): the ground position as a 2D point.
    public static Vector2 ToVector2(this Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }
}
