using System;

public static class TimeUtility
{
    //! "mm:ss" (minutes may pass 59).
    public static string FormatTime(float seconds)
    {
        // Rounds up: 59.2 gives "01:00"; negatives give "00:00".
        int total = Math.Max(0, (int)Math.Ceiling(seconds));
        return string.Format("{0:00}:{1:00}", total / 60, total % 60);
    }

    public static string FormatTime(TimeSpan time)
    {
        // Truncates instead: 59.9 seconds gives "00:59".
        int total = Math.Max(0, (int)time.TotalSeconds);
        return string.Format("{0:00}:{1:00}", total / 60, total % 60);
    }
}
