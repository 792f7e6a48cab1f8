/// <summary>
/// Configuration: the price of opening the rank gate at Rank, for the character named Character
/// or for "all".
/// </summary>
public class CharacterRankGatePrice
{

    [JsonSerializable("character")]
    public string Character { get; set; }

    [JsonSerializable("rank")]
    public int Rank { get; set; }

    [JsonSerializable("coins")]
    public int CoinPrice { get; set; }

    [JsonSerializable("bucks")]
    public int BucksPrice { get; set; }
}
