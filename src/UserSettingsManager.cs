/*
 * Gathers the player's progress managers and flags into one object. JsonSerializer turns it into a
 * hashtable, and MiniJSON turns that into text stored under one PlayerPrefs key. Load either
 * rebuilds the object from that text or returns a fresh one, and Save writes the whole object
 * back. The names in the JsonSerializable attributes are the keys in the stored text, so changing
 * one changes which saved value a property is matched with.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The player's whole save: every progress manager plus a few flags, written as one JSON text
/// under a single PlayerPrefs key.
/// </summary>
public class UserSettingsManager
{

    private const string KEY = "UserSettings";

    /// <summary>
    /// Every manager starts empty here, which is what a new player gets from Load when no save is
    /// stored.
    /// </summary>
    public UserSettingsManager()
    {
        this.Currency = new CurrencyManager();
        this.Characters = new CharacterManager();
        this.Boards = new BoardManager();
        this.Boosts = new BoostManager();
        this.Powerups = new PowerupSettingsManager();
        this.Tokens = new TokenManager();
        this.DailyEvent = new DailyEventManager();
        this.Achievements = new MissionManager();
        this.Travel = new TravelManager();
        this.Attention = new AttentionManager();
        this.SpinWheel = new SpinWheelManager();
        this.Stats = new UserStats();
        this.Pets = new PetManager();
        // League and tournament rewards use the same type in two separate instances, kept apart by
        // their own JSON keys.
        this.LeagueParticipationRewards = new ParticipationRewardsManager();
        this.TournamentParticipationRewards = new ParticipationRewardsManager();
    }

    #region Managers

    [JsonSerializable("currency", JsonOption.Embedded)]
    public CurrencyManager Currency { get; private set; }

    [JsonSerializable("characters", JsonOption.Embedded)]
    public CharacterManager Characters { get; private set; }

    [JsonSerializable("boards", JsonOption.Embedded)]
    public BoardManager Boards { get; private set; }

    [JsonSerializable("boosts", JsonOption.Embedded)]
    public BoostManager Boosts { get; private set; }

    [JsonSerializable("powerups", JsonOption.Embedded)]
    public PowerupSettingsManager Powerups { get; private set; }

    [JsonSerializable("tokens", JsonOption.Embedded)]
    public TokenManager Tokens { get; private set; }

    [JsonSerializable("dailyEvent", JsonOption.Embedded)]
    public DailyEventManager DailyEvent { get; private set; }

    /// <summary>
    /// The rank missions, owned by the characters.
    /// </summary>
    public MissionManager Missions
    {
        // Missions has no key of its own here; it returns the characters manager's missions rather
        // than a separate entry.
        get { return this.Characters.Missions; }
    }

    [JsonSerializable("achievements", JsonOption.Embedded)]
    public MissionManager Achievements { get; private set; }

    [JsonSerializable("travel", JsonOption.Embedded)]
    public TravelManager Travel { get; private set; }

    [JsonSerializable("attention", JsonOption.Embedded)]
    public AttentionManager Attention { get; private set; }

    [JsonSerializable("spinWheel", JsonOption.Embedded)]
    public SpinWheelManager SpinWheel { get; private set; }

    [JsonSerializable("stats", JsonOption.Embedded)]
    public UserStats Stats { get; private set; }

    /// <summary>
    /// Pets carries no JsonSerializable attribute, so it gets no key of its own in the saved JSON.
    /// </summary>
    public PetManager Pets { get; private set; }

    [JsonSerializable("leagueParticipationRewards", JsonOption.Embedded)]
    public ParticipationRewardsManager LeagueParticipationRewards { get; private set; }

    [JsonSerializable("tournamentParticipationRewards", JsonOption.Embedded)]
    public ParticipationRewardsManager TournamentParticipationRewards { get; private set; }

    #endregion

    #region Flags

    [JsonSerializable("tutorialActive")]
    public bool TutorialActive { get; set; }

    /// <summary>
    /// DateHelper day ID of the last daily video watched.
    /// </summary>
    [JsonSerializable("dailyVideoLastSeenDay")]
    public int DailyVideoLastSeenDay { get; set; }

    [JsonSerializable("payingUser")]
    public bool PayingUser { get; set; }

    [JsonSerializable("likedOnFacebook")]
    public bool LikedOnFacebook { get; set; }

    [JsonSerializable("followedOnTwitter")]
    public bool FollowedOnTwitter { get; set; }

    [JsonSerializable("packNumber")]
    public int PackNumber { get; set; }

    #endregion

    /// <summary>
    /// Reads the saved settings; wasLoaded is false, and fresh settings are returned, when there
    /// is no readable save.
    /// </summary>
    public static UserSettingsManager Load(out bool wasLoaded)
    {
        // A missing key gives a null table without parsing; wasLoaded then reports false, and a
        // fresh object is returned.
        Hashtable table = PlayerPrefs.HasKey(KEY) ? MyMiniJsonExtensions.hashtableFromJson(PlayerPrefs.GetString(KEY)) : null;
        wasLoaded = table != null;
        return wasLoaded ? JsonSerializer.HashtableToObject<UserSettingsManager>(table) : new UserSettingsManager();
    }

    public void Save()
    {
        // PlayerPrefs.Save writes to disk now rather than only when the application quits.
        PlayerPrefs.SetString(KEY, MyMiniJsonExtensions.toJson(JsonSerializer.ObjectToHashtable(this)));
        PlayerPrefs.Save();
    }
}
