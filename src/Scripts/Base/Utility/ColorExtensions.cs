using UnityEngine;

public static class ColorExtensions
{
    //! "RRGGBB" (no '#'), for rich-text colour tags.
    public static string ToHex(this Color color)
    {
        return toByte(color.r).ToString("X2") + toByte(color.g).ToString("X2") + toByte(color.b).ToString("X2");
    }

    static int toByte(float c)
    {
        // Clamped since HDR colours can pass 1; e.g. (1, 0.2, 0) gives "FF3300".
        return Mathf.Clamp(Mathf.RoundToInt(c * 255f), 0, 255);
    }
}
