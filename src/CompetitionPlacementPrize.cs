/// <summary>
/// Configuration: the coins and bucks won for a placement in a competition.
/// </summary>
public class CompetitionPlacementPrize
{

    [JsonSerializable("coins")]
    public int Coins { get; set; }

    [JsonSerializable("bucks")]
    public int Bucks { get; set; }
}
