using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Manages the daily events
/// </summary>
public class DailyEventManager
{
    /// <summary>
    /// Set by Initialize; every method that reads the config assumes Initialize has run first.
    /// </summary>
    ConfigurationManager configurationManager;

    DailyEventDefinition currentEvent;

    DateTime endTime;

    bool hasEndTime;

    /// <summary>
    /// Day ID last seen by CheckForChanges; a different current day ID triggers a full event
    /// refresh.
    /// </summary>
    int lastDayIDCheckedForChanges;

    TokenManager tokenManager;

    public event Action DailyEventChanged;

    public DailyEventManager()
    {
        Missions = new MissionManager();
    }

    private void ApplicationWillEnterForeground()
    {
        ScheduleNotifications();
    }

    /// <summary>
    /// Cheap enough to poll every second: it only does work when the local day ID differs from the
    /// last one checked, which also covers clock changes backwards.
    /// </summary>
    public void CheckForChanges()
    {
        if (DateHelper.GetDayID() != lastDayIDCheckedForChanges)
        {
            lastDayIDCheckedForChanges = DateHelper.GetDayID();

            // Update using the new configuration values
            HandleConfigurationUpdated(configurationManager.Config);

            // Notify anyone who is listening for the DailyEvent change
            if (DailyEventChanged != null)
            {
                DailyEventChanged();
            }
        }
    }

    public void ClaimPrize()
    {
        PrizeClaimed = true;
    }

    /// <summary>
    /// Loops until every active mission is complete; with no active missions IsCompleted stays
    /// false, so this relies on CompleteOneMission eventually adding or completing missions.
    /// </summary>
    public void CompleteAllMissions()
    {
        while (!IsCompleted)
        {
            Missions.CompleteOneMission();
        }
    }

    /// <summary>
    /// Returns the Event for the given day inside the daily chooser
    /// </summary>
    /// <param name="dayID"></param>
    /// <returns></returns>
    private DailyEventDefinition GetDailyEventFromDayID(int dayID)
    {
        // An empty list yields null, and SwitchDailyEvent then keeps the current event.
        if (configurationManager.Config.DailyEvents.Count == 0)
            return null;

        // find the day ID of the first day in the list;
        int firstDayID = configurationManager.Config.DailyEvents[0].GetDayID();

        // Offset to that day
        dayID -= firstDayID;

        // Lifts negative offsets into range before the modulo, since C# % keeps the sign of the
        // left operand.
        while (dayID < 0)
        {
            dayID += configurationManager.Config.DailyEvents.Count;
        }

        // Convert to a number between 0 and configurationManager.Config.DailyEvents.Count - 1
        int index = dayID % configurationManager.Config.DailyEvents.Count;
        return configurationManager.Config.DailyEvents[index];
    }

    /// <summary>
    /// Runs on every configuration update and on each day change, re-picking today's event.
    /// </summary>
    private void HandleConfigurationUpdated(Configuration config)
    {
        DailyEventDefinition newEvent = GetDailyEventFromDayID(DateHelper.GetDayID());

        SwitchDailyEvent(newEvent);

        // Set the end time of the event
        hasEndTime = true;
        // The event ends at local midnight at the start of the next day ID.
        endTime = DateHelper.GetLocalTimeFromDayID(DateHelper.GetDayID() + 1);

        // Missions are reactivated only when the special event is off.
        if (!config.EnableSpecialEvent)
            Missions.ActivateAllActiveMissions();

        ScheduleNotifications();
    }

    public void Initialize(ConfigurationManager configurationManager, TokenManager tokenManager)
    {
        this.configurationManager = configurationManager;
        this.tokenManager = tokenManager;
        // Subscribe before the first manual refresh so later config updates are not missed.
        this.configurationManager.ConfigurationUpdated += HandleConfigurationUpdated;
        HandleConfigurationUpdated(this.configurationManager.Config);

        // Deal with time changes
        lastDayIDCheckedForChanges = DateHelper.GetDayID();

        ScheduleNotifications();

        ActivityManager.onResumeEvent += ApplicationWillEnterForeground;
    }

    /// <summary>
    /// Reuses notificationID so rescheduling replaces the earlier reminder instead of stacking a
    /// new one.
    /// </summary>
    private void ScheduleNotification(string notificationID, int daysFromNow)
    {
        DailyEventDefinition dayEvent = GetDailyEventFromDayID(DateHelper.GetDayID() + daysFromNow);

        if (dayEvent == null)
            return;

        dayEvent = dayEvent.GetRealPrize(configurationManager.Config.Tokens, tokenManager);

        // Schedule a message from the day event models
        DateTime time = DateHelper.GetLocalTimeFromDayID(DateHelper.GetDayID());
        // Fires at 09:00 local on the target day. Example: daysFromNow 7 adds 24*7+9 = 177 hours
        // to today's midnight.
        time = time.AddHours(24 * daysFromNow + 9).ToUniversalTime();
        LocalNotificationManager.Notification notif = new LocalNotificationManager.Notification();
        notif.WhenEpochSeconds = time.ToUtcEpoch();
        notif.AlertBody = string.Format(Language.Get("DAILY_EVENT_PUSH_NOTIFICATION"), dayEvent.GetPrizeDescription(configurationManager.Config.Tokens, tokenManager));
        notif.AlertAction = Language.Get("DAILY_EVENT_CLAIM_NOTIFICATION");
        notif.BadgeCount = 1;
        LocalNotificationManager.Schedule(notificationID, notif);
    }

    private void ScheduleNotifications()
    {
        if (configurationManager.Config != null)
        {
            ScheduleNotification("dailyEvent1Day", 1);
            ScheduleNotification("dailyEvent7Days", 7);
        }
    }

    /// <summary>
    /// Mission progress and the claimed flag are reset only when the event's day ID changes;
    /// re-selecting the same day keeps progress, for example after a config update.
    /// </summary>
    private void SwitchDailyEvent(DailyEventDefinition dailyEvent)
    {
        if (dailyEvent != null && (currentEvent == null || !currentEvent.Equals(dailyEvent)))
        {
            Missions.End();

            int newEventDay = dailyEvent.GetDayID();
            if (CurrentEventDayID != newEventDay)
            {
                PrizeClaimed = false;
                Missions.ActiveMissions.Clear();
            }

            if (dailyEvent.MissionIDs != null)
                Missions.CreateMissionsWithIDs(dailyEvent.MissionIDs);

            CurrentEventDayID = newEventDay;
            currentEvent = dailyEvent;
        }
    }

    /// <summary>
    /// Gets the current event.
    /// </summary>
    /// <value>The current event.</value>
    public DailyEventDefinition CurrentEvent
    {
        get { return currentEvent; }
    }

    /// <summary>
    /// Gets or sets the current day ID of the daily event.
    /// </summary>
    [JsonSerializable("eventID")]
    public int CurrentEventDayID { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="DailyEventManager"/> daily event shown before.
    /// </summary>
    /// <value><c>true</c> if daily event shown before; otherwise, <c>false</c>.</value>
    [JsonSerializable("deShownBefore")]
    public bool DailyEventShownBefore { get; set; }

    /// <summary>
    /// Gets the end time of the day event
    /// </summary>
    /// <value>The end time.</value>
    public DateTime EndTime
    {
        get { return endTime; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance has an end time.
    /// </summary>
    /// <value><c>true</c> if this instance has end time; otherwise, <c>false</c>.</value>
    public bool HasEndTime
    {
        get { return hasEndTime; }
    }

    /// <summary>
    /// Gets a value indicating whether all missions of this event are completed
    /// </summary>
    /// <value><c>true</c> if this instance is completed; otherwise, <c>false</c>.</value>
    public bool IsCompleted
    {
        get
        {
            // With no missions the event counts as not completed, so an empty event can never be
            // claimed.
            if (Missions.ActiveMissions.Count == 0)
                return false;

            for (int i = 0; i < Missions.ActiveMissions.Count; i++)
            {
                if (!Missions.ActiveMissions[i].IsComplete)
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Gets the missions.
    /// </summary>
    /// <value>The missions.</value>
    [JsonSerializable("missions", JsonOption.Embedded)]
    public MissionManager Missions { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this instance need front end notification badge.
    /// </summary>
    /// <value><c>true</c> if need badge; otherwise, <c>false</c>.</value>
    public bool NeedBadge
    {
        // The badge is shown while completed missions have an unclaimed prize.
        get { return IsCompleted && !PrizeClaimed; }
    }

    /// <summary>
    /// Gets a value indicating whether the prize for this event has been claimed
    /// </summary>
    /// <value><c>true</c> if prize claimed; otherwise, <c>false</c>.</value>
    [JsonSerializable("claimed")]
    public bool PrizeClaimed { get; private set; }
}
