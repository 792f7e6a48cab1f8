// Stand-in for the game server's competition client, shared by leagues and tournaments: the active
// competition of a theme is read from the local server store, and the player's scores are sent to it.
using System.Collections;

public abstract class CloudCompetitionManager
{
    protected readonly CloudClient cloudClient;
    private readonly string group;
    private readonly int themeId;
    private string localCompetitionId;
    private int localScore;

    protected CloudCompetitionManager(string group, int themeId, CloudClient cloudClient)
    {
        this.group = group;
        this.themeId = themeId;
        this.cloudClient = cloudClient;
    }

    protected CloudCompetition Active { get; set; }

    protected CloudCompetition FetchActive()
    {
        return GameServerStore.Load().GetActiveCompetition(group, themeId);
    }

    /// <summary>
    /// Sends the score at once when a cloud user is signed in; otherwise the best local score of the
    /// running competition waits for SubmitLocalScoresCr.
    /// </summary>
    public void SubmitScore(int score)
    {
        string competitionId = FetchActive().Id;
        if (localCompetitionId != competitionId || score > localScore)
        {
            localCompetitionId = competitionId;
            localScore = score;
        }
        Flush();
    }

    public IEnumerator SubmitLocalScoresCr()
    {
        Flush();
        yield break;
    }

    private void Flush()
    {
        if (localCompetitionId == null || !cloudClient.HasValidUser)
        {
            return;
        }
        GameServerStore store = GameServerStore.Load();
        store.SubmitScore(group, localCompetitionId, cloudClient.CachedMe.CloudId, localScore);
        store.Save();
        if (Active != null && Active.Id == localCompetitionId)
        {
            Active.Scores = store.GetScores(group, localCompetitionId);
        }
        localCompetitionId = null;
        localScore = 0;
    }
}
