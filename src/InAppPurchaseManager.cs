using System;
using System.Collections;

/// <summary>
/// Payments: coins and diamonds are spent from the player's currency; store products are bought
/// through the billing store.
/// </summary>
public class InAppPurchaseManager
{
    private readonly GameDirector director;

    public InAppPurchaseManager(GameDirector director)
    {
        this.director = director;
    }

    /// <summary>
    /// Calls back null when the diamonds were paid, otherwise a reason, after offering to buy
    /// currency.
    /// </summary>
    public IEnumerator DoHardCurrencyPurchase(int price, Action<object> callback)
    {
        CurrencyManager currency = this.director.UserSettings.Currency;
        if (currency.Diamonds >= price)
        {
            currency.Diamonds -= price;
            callback(null);
        }
        else
        {
            this.director.Game.GameMenu.OverlayViews.PushView<BuyCurrencyView>();
            callback("Not enough diamonds");
        }
        yield break;
    }

    public IEnumerator DoInAppPurchase(InAppProduct product, Action<InAppPurchaseStatus> callback)
    {
        bool paid = false;
        yield return BillingStore.Purchase(product.Identifier, delegate(bool result)
        {
            paid = result;
        });
        callback(paid ? InAppPurchaseStatus.Succeeded : InAppPurchaseStatus.Failed);
    }

    /// <summary>
    /// Calls back null when the coins were paid, otherwise a reason, after offering to buy
    /// currency.
    /// </summary>
    public IEnumerator DoSoftCurrencyPurchase(int price, Action<object> callback)
    {
        CurrencyManager currency = this.director.UserSettings.Currency;
        if (currency.Coins >= price)
        {
            currency.Coins -= price;
            callback(null);
        }
        else
        {
            this.director.Game.GameMenu.OverlayViews.PushView<BuyCurrencyView>();
            callback("Not enough coins");
        }
        yield break;
    }

    /// <summary>
    /// The product with that store identifier when the configuration lists it, else null.
    /// </summary>
    public InAppProduct GetProductForIdentifier(string identifier)
    {
        if (string.IsNullOrEmpty(identifier))
        {
            return null;
        }
        InAppProductTactileInfo info = this.director.ConfigurationManager.Config.FindInAppProductInfoFromPartialId(identifier.Substring(InAppProductTactileInfo.IdentifierPrefix.Length));
        return info != null ? new InAppProduct(info) : null;
    }
}
