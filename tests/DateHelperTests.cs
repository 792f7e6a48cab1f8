/*
 * Checks day IDs, which count whole days from 1 January 2014 as day 0, in local and UTC time, and
 * seconds since Epoch.
 */
using System;
using Xunit;

public class DateHelperTests
{

    [Fact]
    public void DayIdsCountWholeDaysFromTheReference()
    {
        var date = new DateTime(2014, 1, 11, 15, 30, 0, DateTimeKind.Local);

        // The afternoon of 11 January still gives day 10.
        Assert.Equal(10, DateHelper.GetDayIDFromDate(date));
        Assert.Equal(10, date.GetLocalDayId());
        Assert.Equal(new DateTime(2014, 1, 11), DateHelper.GetLocalTimeFromDayID(10).Date);
        Assert.Equal(DateHelper.GetDayIDFromDate(DateTime.Now), DateHelper.GetDayID());
    }

    [Fact]
    public void UtcDayIdAndEpochSeconds()
    {
        Assert.Equal(0, new DateTime(2014, 1, 1, 23, 59, 0, DateTimeKind.Utc).GetUtcDayId());
        Assert.Equal(1, new DateTime(2014, 1, 2, 0, 0, 0, DateTimeKind.Utc).GetUtcDayId());
        // One day plus half a second gives 86400.5 seconds.
        Assert.Equal(86400.5, DateTimeExtensions.Epoch.AddDays(1).AddMilliseconds(500).ToUtcEpoch());
    }
}
