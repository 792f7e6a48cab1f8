using System.Collections.Generic;

public static class PriceDefinitionExtensions
{

    /// <summary>
    /// The price listed under key, or null.
    /// </summary>
    public static PriceDefinition GetPrice(this Dictionary<string, PriceDefinition> prices, string key)
    {
        PriceDefinition price;
        return prices.TryGetValue(key, out price) ? price : null;
    }
}
