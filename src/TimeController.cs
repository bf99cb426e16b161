/*
 * Converts between Unix seconds and DateTime or TimeSpan values and formats spans as clock text.
 * Timestamp reads UTC now, while TimestampDT and CurDayLeftTime work in local time.
 */
using System;
using UnityEngine;

/// <summary>
/// Unix time helpers; timestamps are whole seconds.
/// </summary>
public static class TimeController
{
    public enum TimeFormat
    {
        HOURS
    }

    public static readonly TimeSpan OneSecond = TimeSpan.FromSeconds(1);
    public static readonly WaitForSeconds WaitOneSecond = new WaitForSeconds(1);

    public static int Timestamp { get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

    public static DateTime TimestampDT(int ts) { return DateTimeOffset.FromUnixTimeSeconds(ts).LocalDateTime; }

    public static TimeSpan GetTimeSpan(int seconds) { return TimeSpan.FromSeconds(seconds); }

    /// <summary>
    /// The span is positive for a past timestamp, e.g. a timestamp 100 seconds ago gives 00:01:40.
    /// </summary>
    public static TimeSpan SubstacFromCurrent(int ts) { return GetTimeSpan(Timestamp - ts); }

    public static TimeSpan CurDayLeftTime() { return DateTime.Today.AddDays(1) - DateTime.Now; }

    /// <summary>
    /// HOURS gives total hours, minutes and seconds, e.g. "26:05:09".
    /// </summary>
    public static string TSToString(TimeSpan ts, TimeFormat format)
    {
        // Hours are TotalHours cut to a whole number, so they do not wrap at 24 as ts.Hours would.
        return string.Format("{0:00}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
    }
}
