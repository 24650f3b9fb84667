/*
 * Converts server time strings to UTC+9 DateTimes, reading strings without an offset as UTC and
 * returning DateTime.MinValue when parsing fails.
 */
using System;
using System.Globalization;

public static class TimeConterter
{
    public static readonly TimeSpan JstOffset = TimeSpan.FromHours(9);

    public static DateTime ToLocalizedDateTime(string time)
    {
        return DateTimeOffset.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var value)
            ? value.ToOffset(JstOffset).DateTime
            : DateTime.MinValue;
    }

    /// <summary>
    /// Formats the time one minute earlier, using the invariant culture.
    /// </summary>
    public static string ToFormatOneMinAgo(this DateTime time, string format) => time.AddMinutes(-1).ToString(format, CultureInfo.InvariantCulture);
}
