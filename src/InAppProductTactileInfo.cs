/// <summary>
/// Configuration: a store product as the game lists it; the store's identifier is
/// IdentifierPrefix + PartialIdentifier.
/// </summary>
public class InAppProductTactileInfo
{

    public const string IdentifierPrefix = "com.skaterunner.";

    [JsonSerializable("id")]
    public string PartialIdentifier { get; set; }

    [JsonSerializable("price")]
    public string FormattedPrice { get; set; }

    [JsonSerializable("amount")]
    public int Amount { get; set; }

    /// <summary>
    /// Null when the product is not on sale.
    /// </summary>
    [JsonSerializable("sale", JsonOption.Embedded)]
    public Sale OnSale { get; set; }

    public class Sale
    {

        [JsonSerializable("percentageOff")]
        public int PercentageOff { get; set; }
    }
}
