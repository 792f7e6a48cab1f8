// Stand-in for the platform game services (leaderboards): the local player's best scores are kept in
// the local server store.
public class GameServiceClientBase
{
    public static GameServiceClientBase Create(bool useLeaderboards, bool useAchievements)
    {
        return new GameServiceClientBase();
    }

    public void SubmitScore(string leaderboardId, int score)
    {
        GameServerStore store = GameServerStore.Load();
        store.SubmitScore("leaderboards", leaderboardId, FacebookClient.LocalPlayerName, score);
        store.Save();
    }
}
