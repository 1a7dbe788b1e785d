/*
 * Keeps a Unix-seconds clock that can be aligned to another source by storing an offset, and turns
 * timestamps into DateTime values shifted by a time zone.
 */
using System;

public static class UtcTimeStamp
{
	private static DateTime utcStart = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
	private static int offset = 0;

	public static int Now 
	{ 
		get
		{
			return LocalNow() + offset;
		}
		set
		{
			// Setting stores the gap to the local clock: local 1000 set to 1030 gives offset 30,
			// so local 1100 later reads 1130.
			offset = value - LocalNow();
		}
	}

    public static DateTime NowDateTime
    {
        get
        {
            const int BEIJING_TIME_OFFSET = 8 * 3600; // BEIJING TO UTC.
            // The DateTime's fields show the UTC+8 wall clock even though its Kind is Utc.
            return GetDate(Now, BEIJING_TIME_OFFSET);
        }
    }

	public static int LocalNow() 
	{
		return (int)(DateTime.UtcNow - utcStart).TotalSeconds;
	}

    public static DateTime GetDate(int unixTimeStamp, int timeZoneOffset = 8 * 3600)
	{
		DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        DateTime ret = start.AddSeconds((long)unixTimeStamp + timeZoneOffset);
		return ret;
	}
}
