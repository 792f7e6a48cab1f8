/// <summary>
/// Configuration: the coin and bucks price of an item, lowered by a sale percentage, with an
/// optional store product and token.
/// </summary>
public class PriceDefinition
{

    [JsonSerializable("coins")]
    public int NormalCoinPrice { get; set; }

    [JsonSerializable("bucks")]
    public int NormalBucksPrice { get; set; }

    [JsonSerializable("percentageOff")]
    public int PercentageOff { get; set; }

    /// <summary>
    /// Partial store identifier.
    /// </summary>
    [JsonSerializable("iap")]
    public string IAP { get; set; }

    [JsonSerializable("token")]
    public string TokenID { get; set; }

    public int CoinPrice
    {
        get { return this.NormalCoinPrice - this.NormalCoinPrice * this.PercentageOff / 100; }
    }

    public int BucksPrice
    {
        get { return this.NormalBucksPrice - this.NormalBucksPrice * this.PercentageOff / 100; }
    }
}
