using System;
using System.Collections.Generic;

/// <summary>
/// The game's identifiers with outside services, and a few text keys.
/// </summary>
public static class Constants
{

    public const string FACEBOOK_APP_ID = "skaterunner";
    public const string FACEBOOK_APP_NAMESPACE = "skaterunner";
    public const string FACEBOOK_URL_SUFFIX = "skaterunner";
    public const string FACEBOOK_REDIRECT_URL = "https://skaterunner.example/facebook";
    public const string FACEBOOK_OPENGRAPH_VERSION = "v1.0";

    public const string ONESIGNAL_APP_ID = "skaterunner";

    /// <summary>
    /// Scheme of the URLs that open the game, e.g. GAME_URL_SCHEME + "://store".
    /// </summary>
    public const string GAME_URL_SCHEME = "skaterunner";

    public const string GPGS_LEADERBOARD_SCORE_ID = "skaterunner_score";
    public const string GPGS_LEADERBOARD_DISTANCE_ID = "skaterunner_distance";

    /// <summary>
    /// Leaderboards of the themes other than the default one, which uses the plain IDs.
    /// </summary>
    public static readonly Dictionary<ThemeTypes, string> GPGS_LEADERBOARDS_SCORE_IDS = ThemeLeaderboards(GPGS_LEADERBOARD_SCORE_ID);
    public static readonly Dictionary<ThemeTypes, string> GPGS_LEADERBOARDS_DISTANCE_IDS = ThemeLeaderboards(GPGS_LEADERBOARD_DISTANCE_ID);

    public const string TRY_YOUR_LUCK = "TRY_YOUR_LUCK";
    public const string WIN_A_BOARD = "WIN_A_BOARD";

    private static Dictionary<ThemeTypes, string> ThemeLeaderboards(string id)
    {
        Dictionary<ThemeTypes, string> ids = new Dictionary<ThemeTypes, string>();
        foreach (ThemeTypes theme in Enum.GetValues(typeof(ThemeTypes)))
        {
            if (theme != ThemeTypes.None && theme != ThemeManager.DefaultTheme)
            {
                ids[theme] = id + "_" + theme.ToString().ToLowerInvariant();
            }
        }
        return ids;
    }
}
