/// <summary>
/// Lifetime statistics of the player, saved with the user settings.
/// </summary>
public class UserStats
{

    [JsonSerializable("totalRuns")]
    public int TotalRuns { get; private set; }

    [JsonSerializable("totalSuperSkateTimes")]
    public int TotalSuperSkateTimes { get; set; }

    [JsonSerializable("bestScore")]
    public int BestScore { get; private set; }

    [JsonSerializable("bestDistance")]
    public int BestDistance { get; private set; }

    [JsonSerializable("totalCoins")]
    public int TotalCoins { get; private set; }

    /// <summary>
    /// Counts a finished run and keeps its records.
    /// </summary>
    public void RunCompleted(int score, int distance, int coins)
    {
        this.TotalRuns++;
        if (score > this.BestScore)
        {
            this.BestScore = score;
        }
        if (distance > this.BestDistance)
        {
            this.BestDistance = distance;
        }
        this.TotalCoins += coins;
    }
}
