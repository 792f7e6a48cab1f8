using System;

/// <summary>
/// This class is used to calculate day and hour IDs in local time
/// </summary>
public static class DateHelper
{
    #region Private fields

    /// <summary>
    /// Day IDs count whole local days since this reference.
    /// </summary>
    static DateTime referenceTime = new DateTime(2014, 1, 1, 0, 0, 0, DateTimeKind.Local);

    #endregion

    #region Public methods

    /// <summary>
    /// Gets the day ID
    /// </summary>
    /// <returns>The dayID.</returns>
    public static int GetDayID()
    {
        // TimeSpan.Days cuts toward zero, so times before the reference in the same day give 0,
        // not -1.
        return (DateTime.Now - referenceTime).Days;
    }

    public static int GetDayIDFromDate(DateTime date)
    {
        return (date - referenceTime).Days;
    }

    /// <summary>
    /// Gets the hour ID.
    /// </summary>
    /// <returns>The hour ID.</returns>
    public static int GetHourID()
    {
        // Whole hours since the reference, cut toward zero.
        return (int)(DateTime.Now - referenceTime).TotalHours;
    }

    /// <summary>
    /// Gets the local time from the day ID.
    /// </summary>
    /// <returns>The local time from day ID.</returns>
    /// <param name="dayID">The day ID</param>
    public static DateTime GetLocalTimeFromDayID(int dayID)
    {
        return referenceTime.AddDays(dayID);
    }

    #endregion
}
