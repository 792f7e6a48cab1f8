using UnityEngine;

/// <summary>
/// One offer of the buy-currency view: a shop item's title, amount and price. Clicks are handled by
/// the view, which reads shopItem.
/// </summary>
public class BuyCurrencyItem : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel amountLabel;
    public UILabel priceLabel;
    public UISprite icon;

    public ShopItem shopItem;

    public void Initialize(ShopItem shopItem)
    {
        this.shopItem = shopItem;
    }

    public void UpdateUI(InAppPurchaseManager manager)
    {
        InAppProduct product = shopItem.GetInAppProduct(manager);
        titleLabel.text = Language.Get(shopItem.Title);
        // A store product tells the amount it gives; otherwise the item's own amount is shown.
        amountLabel.text = Language.FormatNumber(product != null ? product.Amount : shopItem.Amount);
        priceLabel.text = shopItem.GetFormattedPrice(manager, null);
        icon.spriteName = shopItem.Icon;
    }
}
