/*
 * Parses a date string that must match the given format exactly, under invariant culture.
 */
using System;
using System.Globalization;

public partial class MonoCrashLogger
{
    private static bool TryParseDateTime(string s, out DateTime dt, string format)
    {
        return DateTime.TryParseExact(s, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
    }
}
