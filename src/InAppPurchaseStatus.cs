/// <summary>
/// Result that DoInAppPurchase reports once the billing store has answered.
/// </summary>
public enum InAppPurchaseStatus
{
    Succeeded,
    Failed
}
