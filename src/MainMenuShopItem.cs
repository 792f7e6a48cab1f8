/*
 * Drives one shop row: it renders a ShopItem's title, icon, price or reward, sale badge and
 * power-up progress, and tracks whether the row is expanded. The shop calls Initialize first,
 * which stores the item, builds the description and creates the Fiber that Update steps each
 * frame. UpdateUI then stores the Game and must precede anything that reads it. Expanding runs
 * through that fiber, and ExpandClicked reports the change through OnExpandClicked. While enabled,
 * a row listens to the static purchase event and redraws itself when an item of its own type is
 * bought, except for watch-ad rows that were initialized before being enabled.
 */
using System;
using UnityEngine;
using System.Collections;
using Fibers;

public class MainMenuShopItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel title;
    public UILabel subTitle;
    public UILabel price;
    public UILabel inAppPrice;
    public UILabel description;
    public UILabel rewardLabelCoins;
    public UILabel rewardLabelBucks;
    public GameObject arrow;
    public SlotProgressBar slotBar;
    public SlotProgressBar slotBar2;
    public ShopItem shopItem;
    public UISprite currencySoft;
    public UISprite currencyHard;
    public float expandedSize;

    public GameObject buyPivot;
    public GameObject loginPivot;
    public GameObject rewardCoinsPivot;
    public GameObject rewardBucksPivot;
    public GameObject linkPivot;
    public GameObject unlockPivot;
    public GameObject salePivot;
    
    public UILabel salePriceLabel;
    public UILabel salePercentageOffLabel;
    public UIWidget saleBackground;
    
    public UILabel unlockPrice;
    
    bool needsRefresh;
    float slotBarOriginalPosition;
    private readonly float unExpandedSize;
    private bool expanded;
    /// <summary>
    /// Manual-bucket fiber, advanced only by this row's Update; it runs the expand animation.
    /// </summary>
    private Fiber fiber;
    private Game game;
    private InAppPurchaseManager iapmanager;

    /// <summary>
    /// The shop listens here to close other rows when one opens.
    /// </summary>
    public event Action<MainMenuShopItem> OnExpandClicked; 
    
    private IEnumerator Expand(float target, float duration, AnimationCurve curve)
    {
        yield return null;
    }

    private void ExpandClicked(UIEvent e)
    {
        // The state changes before listeners run, so they see the new value.
        Expanded = !Expanded;
        if (OnExpandClicked != null)
        {
            OnExpandClicked(this);
        }
    }

    private void HandleShopItemShopItemTypePurchased(ShopItemType obj)
    {
        // Rows never drawn by UpdateUI have no game and ignore the event; the match is by type, so
        // every row of that type redraws.
        if (this.shopItem != null && this.game != null)
        {
            if (obj == shopItem.Type)
            {
                // Watch-ad items never refresh from this event; once initialized they do not
                // subscribe in OnEnable.
                if (obj != ShopItemType.WatchAd)
                {
                    UpdateUI(this.game);
                }
            }
        }
    }

    public void Initialize(ShopItem shopItem, InAppPurchaseManager iapmanager)
    {
        this.shopItem = shopItem;
        this.iapmanager = iapmanager;
        expanded = false;
        if (description != null)
        {
            // A collection lists each entry as its amount plus localized text, joined by commas:
            // two entries with amounts 100 and 5 give "100 <first text>, 5 <second text>".
            if (shopItem.Type == ShopItemType.Collection && shopItem.Collection != null)
            {
                string result = string.Empty;
                for (int i = 0; i < shopItem.Collection.Count; i++)
                {
                    result += string.Format("{0} {1}{2}", shopItem.Collection[i].Amount, Language.Get(shopItem.Collection[i].Description), i < shopItem.Collection.Count - 1 ? ", " : string.Empty);
                }
                description.text = result;
            }
            else
            {
                // A null description key gives an empty label.
                description.text = shopItem.Description != null ? Language.Get(shopItem.Description) : string.Empty;
            }
        }
        
        // Created here, so Expanded and IsAnimating need Initialize to have run.
        fiber = new Fiber(FiberBucket.Manual);
        needsRefresh = true;
        
        // slotBar must be assigned here; its starting height is recorded.
        slotBarOriginalPosition = slotBar.transform.localPosition.y;
    }

    void OnDisable()
    {
        // Removing a handler that was never added leaves a C# event unchanged, so both branches
        // are harmless when no subscription exists.
        if (shopItem != null && shopItem.Type == ShopItemType.WatchAd)
        {
            // Enabled before Initialize, a watch-ad row subscribed like any other.
            ShopItem.ShopItemTypePurchased -= HandleShopItemShopItemTypePurchased;
        }
        else
        {
            ShopItem.ShopItemTypePurchased -= HandleShopItemShopItemTypePurchased;
        }
    }

    void OnEnable()
    {
        // Rows cloned from an active prefab are enabled before Initialize, while shopItem is still
        // null, so at that point they subscribe whatever their type.
        if (shopItem != null && shopItem.Type == ShopItemType.WatchAd)
        {
        }
        else
        {
            ShopItem.ShopItemTypePurchased += HandleShopItemShopItemTypePurchased;
        }
    }

    void WatchVideoSuc()
    {
        shopItem.WatchVideoSuc(game);
    }

    void Update()
    {
        // Null until Initialize creates it.
        if (fiber != null)
        {
            fiber.Step();
        }
    }

    void UpdateSaleInfo()
    {
        // A sale needs both a store product and sale info on it.
        InAppProduct product = game.Director.InAppPurchaseManager.GetProductForIdentifier(this.shopItem.FullIAPIdentifier);
        bool hasSale = product != null && product.TactileInfo.OnSale != null;

        salePivot.SetActive(hasSale);
        
        saleBackground.color = hasSale? ShopItem.SaleBackgroundColor : Color.white;
        
        if (hasSale)
        {
			// Copies the in-app price set earlier in UpdateUI, so this must run after the price
			// labels are filled; a 30 percent sale shows "-30%".
			salePriceLabel.text = inAppPrice.text;
			salePercentageOffLabel.text = string.Format("-{0}%", product.TactileInfo.OnSale.PercentageOff);
        }
    }

    public void UpdateUI(Game game)
    {
        // Stored for the purchase event handler, which redraws only once this is set.
        this.game = game;

        // Board titles come from the board definition rather than the localization table.
        if (shopItem.Type == ShopItemType.Skateboard)
        {
            var bd = game.Director.boardDatabase.FindBoardDefinitionWithPartialInAppId(shopItem.PartialIAPIdentifier);
            title.text = bd.Name.ToUpper();
        }
        else
        {
            title.text = Language.Get(shopItem.Title);
        }

        switch (shopItem.Type)
        {            
            // Tab rows get only their title.
            case ShopItemType.Tab:
            {
                break;
            }

            default:
            {
                string spriteName = shopItem.Icon;
                // Two configured icon names are replaced by other sprite names; any other name is
                // used as is.
                switch (spriteName)
                {
                    case "gui_icon_fb_blue":
                    {
                        spriteName = "IconFacebook";
                        break;
                    }

                    case "gui_powerups_large_superbox":
                    {
                        spriteName = "gui_powerups_large_gearbox";
                        break;
                    }
                }
                
                if (icon != null)
                {
                    icon.spriteName = spriteName;
                    icon.MakePixelPerfect();
                }

                InAppProduct product = game.Director.InAppPurchaseManager.GetProductForIdentifier(shopItem.FullIAPIdentifier);

                // Items with a store product are priced in real money and show no currency icon.
                if (product != null)
                {
                    if (currencySoft != null)
                    {
                        currencySoft.gameObject.SetActive(false);
                        currencyHard.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (currencySoft != null)
                    {
                        // Otherwise a positive diamond price picks the hard-currency icon, and
                        // anything else the soft one.
                        currencySoft.gameObject.SetActive(shopItem.DiamondPrice <= 0);
                        currencyHard.gameObject.SetActive(shopItem.DiamondPrice > 0);
                    }
                }

                // Default: Has a buy pivot, no login pivot, etc.
                buyPivot.SetActive(true);
                // Every pivot is reset because UpdateUI runs again on the same row after purchases
                // and each time the shop is shown.
                loginPivot.SetActive(false);
                rewardCoinsPivot.SetActive(false);
                rewardBucksPivot.SetActive(false);
                linkPivot.SetActive(false);
                unlockPivot.SetActive(false);
                
                icon.gameObject.SetActive(true);
                
                if (product != null)
                {
                    inAppPrice.text = product.FormattedPrice;
                }
                else
                {
                    // Like, follow and watch-ad rows are rewards: their prices are amounts
                    // granted, shown as +N, so a CoinPrice of 50 shows "+50". When both amounts
                    // are positive, the description ends up formatted with the diamond amount.
                    if (shopItem.Type == ShopItemType.FacebookLike || shopItem.Type == ShopItemType.TwitterFollow || shopItem.Type == ShopItemType.WatchAd)
                    {
                        buyPivot.SetActive(false);

                        if (shopItem.CoinPrice > 0)
                        {
                            rewardCoinsPivot.SetActive(true);
                            rewardLabelCoins.text =  string.Format("+{0}", Language.FormatNumber(shopItem.CoinPrice));
                            description.text = string.Format(Language.Get(shopItem.Description), shopItem.CoinPrice);
                        }
                        
                        if (shopItem.DiamondPrice > 0)
                        {
                            rewardBucksPivot.SetActive(true);
                            rewardLabelBucks.text =  string.Format("+{0}", Language.FormatNumber(shopItem.DiamondPrice));
                            description.text = string.Format(Language.Get(shopItem.Description), shopItem.DiamondPrice);
                        }
                    }
                    else if (shopItem.Type == ShopItemType.FacebookLogin)
                    {
                        // The login row hides its icon and shows the login pivot in place of a
                        // price.
                        buyPivot.SetActive(false);
                        loginPivot.SetActive(true);
                        icon.gameObject.SetActive(false);
                    }
                    else if (shopItem.Type == ShopItemType.Link)
                    {
                        buyPivot.SetActive(false);
                        linkPivot.SetActive(true);
                    }
                    else
                    {
                        // Both price labels get the same text; the hardCurrency check below picks
                        // which one is visible.
                        price.text = shopItem.GetFormattedPrice(iapmanager, game);
                        inAppPrice.text = price.text;
                    }
                }

                // Update slotbar
                if (shopItem.Type == ShopItemType.PowerupLevelup)
                {
                    int powerLevel = game.Director.UserSettings.Powerups.GetPowerupLevel(shopItem.PowerupType);
                    description.gameObject.SetActive(true);
                    slotBar.gameObject.SetActive(powerLevel > 0);
                    // A second bar appears from level 6.
                    bool secondBar = powerLevel >= 6;
                    slotBar2.gameObject.SetActive(secondBar);
                    
                    bool upgradeLockedByGate = false;
                    
                    if (powerLevel > 0)
                    {
                        int powerupGate = game.Director.UserSettings.Powerups.GetUpgradeGate(shopItem.PowerupType);
                        slotBar.SlotCount = 6;
                        
                        upgradeLockedByGate = game.Director.UserSettings.Powerups.IsPowerupUpgradeLockedByGate(shopItem.PowerupType);

                        if (powerLevel < 6)
                        {
                            // Below level 6 the first bar shows the level minus six per gate:
                            // level 4 with gate 0 fills 4 of 6 slots.
                            slotBar.Progress = powerLevel - (powerupGate * 6);
                        }
                        else
                        {
                            slotBar.Progress = 6;
                            slotBar2.SlotCount = 6;
                            // From level 6 the first bar is full and the second shows the level
                            // minus six per gate, or 0 while locked: level 9 with gate 1 shows 3.
                            slotBar2.Progress = upgradeLockedByGate ? 0 : (powerLevel - (powerupGate * 6));
                        }

                        if (upgradeLockedByGate)
                        {
                            // A gate lock replaces buying with an unlock priced in diamonds.
                            unlockPivot.SetActive(true);
                            unlockPrice.text = Language.FormatNumber(shopItem.DiamondPrice);
                        }
                    }
                    
                    // This overrides the earlier buy pivot state: buying shows only when no gate
                    // blocks it and an upgrade is possible.
                    buyPivot.SetActive(!upgradeLockedByGate && game.Director.UserSettings.Powerups.CanUpgradePowerup(shopItem.PowerupType));
                }
                else
                {
                    slotBar.gameObject.SetActive(false);
                }
                
                // Hard currency here means no store product and a price to pay. Only then is the
                // price label with its currency icon shown; otherwise the in-app price label is
                // shown.
                bool hardCurrency = (product == null && !(shopItem.IsFree(game)));

                if (!hardCurrency)
                {
                    currencySoft.gameObject.SetActive(false);
                    currencyHard.gameObject.SetActive(false); 
                }

                inAppPrice.gameObject.SetActive(!hardCurrency);
                price.gameObject.SetActive(hardCurrency);     

                // Once every board exists, the super box gets a different description.
                if (shopItem.Type == ShopItemType.SuperBox && game.Director.UserSettings.Boards.AllEntitiesCreated())
                {
                    description.text = Language.Get("GEARBOX_DESC");
                }

                UpdateSaleInfo();
                break;
            }
        }
    }

    public bool Expanded
    {
        get
        {
            return this.expanded;
        }
        set
        {
            // Only a real change starts an animation toward the expanded or collapsed size, over
            // 0.25 seconds with ease-in-out.
            if (this.expanded != value)
            {
                this.expanded = value;
                this.fiber.Start(Expand(this.expanded ? this.expandedSize : this.unExpandedSize, 0.25f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)));
            }
        }
    }

    public bool IsAnimating
    {
        get
        {
            // True while the fiber still has work, such as an expand animation; needs Initialize
            // first.
            return !fiber.IsTerminated;
        }
    }
}
