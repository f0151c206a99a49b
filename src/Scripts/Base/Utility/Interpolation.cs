using UnityEngine;

//! Easing from a to b by t in [0, 1].
public static class Interpolation
{
    /// <summary>
    /// t is not clamped; outside [0,1] it extrapolates.
    /// </summary>
    public static float Linear(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    public static float Cosine(float a, float b, float t)
    {
        // f runs 0 to 1 with zero slope at both ends; t 0.5 gives 0.5.
        float f = (1f - Mathf.Cos(t * Mathf.PI)) * 0.5f;
        return a + (b - a) * f;
    }

    //! Smooth step (3t^2 - 2t^3); t is clamped.
    public static Vector3 Hermite(Vector3 a, Vector3 b, float t)
    {
        t = Mathf.Clamp01(t);
        return a + (b - a) * (t * t * (3f - 2f * t));
    }

    public static Vector3 CubicOut(Vector3 a, Vector3 b, float t)
    {
        // Unclamped; fast start, zero slope at t 1 (t 0.5 gives 0.875).
        float u = t - 1f;
        return a + (b - a) * (u * u * u + 1f);
    }

    //! Pulls back a little before going to b.
    public static Vector3 BackIn(Vector3 a, Vector3 b, float t)
    {
        const float s = 1.70158f;
        // Dips to about -0.1 of (b - a) near t 0.42, then ends at b at t 1.
        return a + (b - a) * (t * t * ((s + 1f) * t - s));
    }
}
