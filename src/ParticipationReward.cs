/// <summary>
/// Configuration: coins and bucks given once a player has played Runs runs in a competition.
/// </summary>
public class ParticipationReward
{

    [JsonSerializable("runs")]
    public int Runs { get; set; }

    [JsonSerializable("coins")]
    public int Coins { get; set; }

    [JsonSerializable("bucks")]
    public int Bucks { get; set; }
}
