/*
 * Splits a second count into days, hours, minutes and seconds, and builds text using the localized
 * unit labels.
 */
using UnityEngine;

public class BoxTimeManager
{
    public static int GetDay(int seconds)
    {
        return seconds / 24 / 3600;
    }

    public static int GetHour(int seconds)
    {
        return (seconds % (24 * 3600)) / 3600;
    }

    public static int GetMinute(int seconds)
    {
        return (seconds % 3600) / 60;
    }

    public static int GetSecond(int seconds)
    {
        return seconds % 60;
    }

    public static string GetFormatTime(int seconds)
    {
        string timeStr = string.Empty;
        // Negative input is clamped to 0, which then prints as 0 seconds.
        seconds = Mathf.Max(0, seconds);

        int day = GetDay(seconds);
        int hour = GetHour(seconds);
        int minute = GetMinute(seconds);
        int second = GetSecond(seconds);
        // Zero units are left out, and seconds appear only when there are no days or hours. For
        // example, 3725 gives 1 hour 2 minutes with no seconds, while 125 gives 2 minutes 5
        // seconds.
        if (day != 0)
        {
            timeStr = timeStr + day + Localization.Day;
        }
        if (hour != 0)
        {
            timeStr = timeStr + hour + Localization.Hour;
        }
        if (minute != 0)
        {
            timeStr = timeStr + minute + Localization.Minute;
        }

        if (day == 0 && hour == 0)
        {
            timeStr = timeStr + second + Localization.Second;
        }

        return timeStr;
    }
}
