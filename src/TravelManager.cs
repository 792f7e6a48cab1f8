using System;
using System.Collections.Generic;

/// <summary>
/// The world tour: steps walked along the route (one per rank-up) and the themes bought.
/// </summary>
public class TravelManager
{
    private const int MissionsPerRank = 3;

    public event Action<TravelManager> OnProgress;

    public TravelManager()
    {
        this.ThemesOwned = new List<string>();
    }

    [JsonSerializable("progress")]
    public int Progress { get; private set; }

    /// <summary>
    /// Names of the themes bought; the default theme is owned without being listed.
    /// </summary>
    [JsonSerializable("themes", JsonOption.Container, typeof(string))]
    public List<string> ThemesOwned { get; private set; }

    /// <summary>
    /// Rank missions completed and claimed towards the next rank.
    /// </summary>
    public int RankProgress
    {
        get { return GameDirector.StaticUserSettings.Missions.MissionProgress; }
    }

    public bool IsRankComplete
    {
        get { return this.RankProgress >= MissionsPerRank; }
    }

    public void BuyTheme(ThemeTypes theme)
    {
        if (!this.ThemesOwned.Contains(theme.ToString()))
        {
            this.ThemesOwned.Add(theme.ToString());
        }
    }

    /// <summary>
    /// One step on, up to the end of the route.
    /// </summary>
    public void InvokeProgress(int maxProgress)
    {
        this.Progress = Math.Min(this.Progress + 1, maxProgress);
        if (this.OnProgress != null)
        {
            this.OnProgress(this);
        }
    }

    public bool IsThemeOwned(ThemeTypes theme)
    {
        return theme == ThemeManager.DefaultTheme || this.ThemesOwned.Contains(theme.ToString());
    }
}
