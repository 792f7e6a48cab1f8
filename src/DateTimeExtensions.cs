/*
 * Extension methods that turn a DateTime into whole days since a fixed reference midnight, either
 * local or UTC, or into seconds since the Unix epoch.
 */
using System;
using UnityEngine;

public static class DateTimeExtensions
{
    private static DateTime localReferenceTime = new DateTime(2014, 1, 1, 0, 0, 0, DateTimeKind.Local);

    private static DateTime utcReferenceTime = new DateTime(2014, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static int GetLocalDayId(this DateTime value)
    {
        // TimeSpan.Days truncates toward zero, so a time half a day before the reference still
        // gives 0.
        return (value - localReferenceTime).Days;
    }

    public static int GetUtcDayId(this DateTime value)
    {
        return (value - utcReferenceTime).Days;
    }

    public static double ToUtcEpoch(this DateTime value)
    {
        // DateTime subtraction ignores Kind, so the value must already be UTC; the callers shown
        // pass ToUniversalTime() results.
        return (value - Epoch).TotalSeconds;
    }
}
