// Stand-in for the game server's tournament client: the friends' tournament of a theme from the local
// server store.
using System.Collections;

public class TournamentManager : CloudCompetitionManager
{
    public TournamentManager(int themeId, CloudClient cloudClient) : base("tournaments", themeId, cloudClient)
    {
        Active = FetchActive();
    }

    public CloudCompetition ActiveTournament
    {
        get { return Active; }
    }

    /// <summary>
    /// The signed-in player's score in the active tournament, or null.
    /// </summary>
    public CloudScore GetActiveTournamentScore()
    {
        if (!cloudClient.HasValidUser)
        {
            return null;
        }
        return Active.Scores.Find(s => s.UserId == cloudClient.CachedMe.CloudId);
    }

    public IEnumerator UpdateActiveTournamentCr()
    {
        Active = FetchActive();
        yield break;
    }
}
