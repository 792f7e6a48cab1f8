/// <summary>
/// A store product, as listed in the configuration.
/// </summary>
public class InAppProduct
{
    public InAppProduct(InAppProductTactileInfo tactileInfo)
    {
        this.TactileInfo = tactileInfo;
    }

    public InAppProductTactileInfo TactileInfo { get; private set; }

    public int Amount
    {
        get { return this.TactileInfo.Amount; }
    }

    public string FormattedPrice
    {
        get { return this.TactileInfo.FormattedPrice; }
    }

    /// <summary>
    /// The store's identifier for the product.
    /// </summary>
    public string Identifier
    {
        get { return InAppProductTactileInfo.IdentifierPrefix + this.TactileInfo.PartialIdentifier; }
    }
}
