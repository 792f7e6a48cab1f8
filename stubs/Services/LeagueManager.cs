// Stand-in for the game server's league client: the weekly league of a theme from the local server store.
using System;
using System.Collections;

public class LeagueManager : CloudCompetitionManager
{
    public event Action ActiveLeagueChanged;

    public LeagueManager(int themeId, CloudClient cloudClient) : base("leagues", themeId, cloudClient)
    {
    }

    /// <summary>
    /// Null until the first update.
    /// </summary>
    public CloudCompetition ActiveLeague
    {
        get { return Active; }
    }

    /// <summary>
    /// Raises ActiveLeagueChanged when the update brings another league than the one held.
    /// </summary>
    public IEnumerator UpdateActiveLeagueCr()
    {
        CloudCompetition league = FetchActive();
        bool changed = Active == null || Active.Id != league.Id;
        Active = league;
        if (changed && ActiveLeagueChanged != null)
        {
            ActiveLeagueChanged();
        }
        yield break;
    }
}
