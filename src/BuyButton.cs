using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a price and buys it when clicked. A store product wins when the store knows the price's
/// IAP, then the coin price, then the bucks price; the result goes to the OnPurchase callback.
/// </summary>
public class BuyButton : MonoBehaviour
{
    public GameObject coinPivot;
    public UILabel coinPriceLabel;
    public GameObject bucksPivot;
    public UILabel bucksPriceLabel;
    public GameObject iapPivot;
    public UILabel iapPriceLabel;

    private Game game;
    private ShopItem shopItem;
    private Action<bool> callback;
    private bool purchasing;

    /// <summary>
    /// A disabled button answers every click with a failed purchase.
    /// </summary>
    public bool Disabled { get; set; }

    /// <summary>
    /// Replaces the callback set before.
    /// </summary>
    public void OnPurchase(Action<bool> callback)
    {
        this.callback = callback;
    }

    public void UpdateUI(Game game, PriceDefinition price)
    {
        this.game = game;
        // A label-only shop item grants nothing itself; the callback does the granting.
        shopItem = new ShopItem();
        shopItem.Type = ShopItemType.LabelSplitter;
        InAppProduct product = null;
        if (!string.IsNullOrEmpty(price.IAP))
        {
            shopItem.IAPIdentifier = price.IAP;
            product = shopItem.GetInAppProduct(game.Director.InAppPurchaseManager);
            if (product == null)
            {
                shopItem.IAPIdentifier = null;
            }
        }
        if (product == null)
        {
            if (price.CoinPrice > 0)
            {
                shopItem.CoinPrice = price.CoinPrice;
            }
            else
            {
                shopItem.DiamondPrice = price.BucksPrice;
            }
        }
        iapPivot.SetActive(product != null);
        coinPivot.SetActive(shopItem.CoinPrice > 0);
        bucksPivot.SetActive(product == null && shopItem.CoinPrice <= 0);
        if (product != null)
        {
            iapPriceLabel.text = product.FormattedPrice;
        }
        coinPriceLabel.text = Language.FormatNumber(shopItem.CoinPrice);
        bucksPriceLabel.text = Language.FormatNumber(shopItem.DiamondPrice);
    }

    public void BuyClicked()
    {
        if (Disabled)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
        else if (!purchasing && shopItem != null)
        {
            FiberCtrl.Pool.Run(Purchase());
        }
    }

    private IEnumerator Purchase()
    {
        // Blocks further clicks until the store or the currency purchase has answered.
        purchasing = true;
        yield return shopItem.Purchase(game, callback);
        purchasing = false;
    }
}
