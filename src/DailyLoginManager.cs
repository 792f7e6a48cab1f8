/*
 * Tracks the local day ID on which a login was last marked, kept in TactilePlayerPrefs so it lasts
 * across restarts. MarkLogin returns true at most once per day ID and schedules the bonus-ready
 * notification.
 */
using UnityEngine;
using System;

public class DailyLoginManager
{
    private const string PREFS_DAILY_LOGIN_MANAGER_MARKED_TIME = "DailyLoginManagerDayID";

    /// <summary>
    /// The stored value is -1 when nothing is stored. The constructor then records today, so the
    /// first day never counts as a new login.
    /// </summary>
    int lastDailyLoginDayID = PersistedDailyLoginDayID;

    public DailyLoginManager()
    {
        if (lastDailyLoginDayID < 0)
        {
            ResetTimer();
        }
    }

    public bool MarkLogin()
    {
        int dayID = DateHelper.GetDayID();
        // Only a strictly later day counts; the same day, or a clock set back, returns false.
        if (dayID > lastDailyLoginDayID)
        {
            ResetTimer();

            DateTime time = DateHelper.GetLocalTimeFromDayID(dayID);
            // Local midnight of today plus 33 hours is 09:00 on the next local day, converted to
            // UTC for the epoch value.
            time = time.AddHours(33).ToUniversalTime();
            LocalNotificationManager.Notification notif = new LocalNotificationManager.Notification();
            notif.WhenEpochSeconds = time.ToUtcEpoch();
            notif.AlertBody = Language.Get("DAILY_LOGIN_CLAIM");
            notif.AlertAction = Language.Get("CLAIM_NOW");
            notif.BadgeCount = 1;
            LocalNotificationManager.Schedule("dailyLoginBonusReady", notif);

            return true;
        }

        return false;
    }

    public void ResetTimer()
    {
        lastDailyLoginDayID = DateHelper.GetDayID();
        PersistedDailyLoginDayID = lastDailyLoginDayID;
    }

    private static int PersistedDailyLoginDayID
    {
        get { return TactilePlayerPrefs.GetInt(PREFS_DAILY_LOGIN_MANAGER_MARKED_TIME, -1); }
        set { TactilePlayerPrefs.SetInt(PREFS_DAILY_LOGIN_MANAGER_MARKED_TIME, value); }
    }
}
