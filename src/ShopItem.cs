/*
 * Describes one shop entry loaded from JSON and carries out buying it. A purchase starts in
 * Purchase, which pauses the game and restores the earlier pause state when the fiber exits.
 * TryPurchase then charges through the InAppPurchaseManager: store product first, then coins, then
 * diamonds, the same order GetFormattedPrice shows. On success PurchaseSucceded grants the item
 * according to Type, recursing into Collection children for packs. It then records the item in
 * LastShopItemPurchased and raises ShopItemTypePurchased. Powerup upgrade items derive their coin
 * and diamond prices from the player's current powerup state, not only from the loaded values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Fibers;

public class ShopItem
{
    /// <summary>
    /// Raised after a grant with the item's type; LastShopItemPurchased is set just before, so
    /// handlers can read the full item there.
    /// </summary>
    public static event Action<ShopItemType> ShopItemTypePurchased;

    ////////////////////////////////////////////////////////////////////////
    // DATA

    [JsonSerializable("Type")]
    public ShopItemType Type { get; set; }
    [JsonSerializable("Title")]
    public string Title { get; set; }
    [JsonSerializable("Subtitle")]
    public string Subtitle { get; set; }
    [JsonSerializable("Description")]
    public string Description { get; set; }
    [JsonSerializable("Amount")]
    public int Amount { get; set; }
    [JsonSerializable("Icon")]
    public string Icon { get; set; }
    [JsonSerializable("probability")]
    public float ProbabilityWeight { get; set; }
    [JsonSerializable("CoinPrice")]
    public int CoinPrice { get; set; }
    private int _diamondPrice;
    [JsonSerializable("DiamondPrice")]
    public int DiamondPrice {
        // For powerup upgrades a diamond price exists only while the upgrade is possible and
        // locked by a gate, and then it is at least 5, written back into the field. Example: a
        // gated, upgradable powerup with no loaded price costs 5, while an ungated one costs 0
        // diamonds and is paid in coins. Other types return the stored value unchanged.
        get {
            if (Type == ShopItemType.PowerupLevelup) {
                PowerupSettingsManager powerups = GameDirector.StaticUserSettings.Powerups;
                if (!powerups.CanUpgradePowerup(PowerupType))
                    return 0;
                if ( !powerups.IsPowerupUpgradeLockedByGate(PowerupType))
                    return 0;
                if (this._diamondPrice <= 0) {
                    this._diamondPrice = 5;
                }
            }
            return this._diamondPrice;
        }
        set {
            this._diamondPrice = value;
        }
    }
    [JsonSerializable("CoinPricesPerLevel", JsonOption.Container, typeof(int))]
    public List<int> CoinPricesPerLevel { get; set; }

    [JsonSerializable("collection", JsonOption.Container, typeof(ShopItem))]
    public List<ShopItem> Collection { get; set; }
    
    [JsonSerializable("IAPIdentifier")]
    public string IAPIdentifier { private get; set; }
    public string PartialIAPIdentifier { get { return IAPIdentifier; } }
    /// <summary>
    /// Adds the shared store prefix to the stored identifier; null or empty identifiers pass
    /// through unchanged.
    /// </summary>
    public string FullIAPIdentifier {
        get {
            if (!string.IsNullOrEmpty(IAPIdentifier)) {
                return InAppProductTactileInfo.IdentifierPrefix + IAPIdentifier;
            }
            return IAPIdentifier;
        }
    }

    [JsonSerializable("powerup")]
    private int powerupType { get; set; }
    public PowerupType PowerupType {
        get { return (PowerupType)powerupType; }
        set { powerupType = (int)value; }
    }
    public static Color SaleBackgroundColor = new Color(0.9843137f, 0.9215686f, 0.682353f);
    [JsonSerializable("data")]
    public string Data { get; set; }

    ////////////////////////////////////////////////////////////////////////
    // INIT

    public ShopItem()
    {
        // Starts empty so an item without a collection can still be iterated in PurchaseSucceded.
        Collection = new List<ShopItem>();
    }
    
    public bool ConsideredEqual(ShopItem other)
    {
        // Matches on type, powerup and store identifier only; titles, prices and amounts are
        // ignored, so two differently priced entries for the same product count as equal.
        return Type == other.Type 
            && powerupType == other.powerupType
            && PartialIAPIdentifier == other.PartialIAPIdentifier;
    }
    
    public int GetActualCoinPrice( Game game )
    {
        // Without a game, or for any type but powerup upgrades, the loaded CoinPrice is used as
        // is.
        if (game == null || Type != ShopItemType.PowerupLevelup)
            return CoinPrice;
        
        // An upgrade that can't be bought or is gated has no coin price, which leaves DiamondPrice
        // to cover the gated case.
        if (!game.Director.UserSettings.Powerups.CanUpgradePowerup(PowerupType) || game.Director.UserSettings.Powerups.IsPowerupUpgradeLockedByGate(PowerupType))
            return 0;

        int level = game.Director.UserSettings.Powerups.GetPowerupLevel(PowerupType);
        // The current level indexes the price table, and levels past its end reuse the last price.
        // Example: prices 100, 250, 600 give 250 at level 1 and 600 at level 7.
        return level < CoinPricesPerLevel.Count ? CoinPricesPerLevel[level] : CoinPricesPerLevel[CoinPricesPerLevel.Count - 1];
    }
    
    public string GetBoxName(bool plural)
    {
        switch (Type)
        {
            case ShopItemType.BuyCoins:
                return NGUILocalization.Get(plural ? "COINS" : "COIN");
            case ShopItemType.BuyDiamonds:
                return NGUILocalization.Get(plural ? "BUCK_PLURAL" : "BUCK");
            case ShopItemType.FinalBlast:
                return NGUILocalization.Get(plural ? "FINAL_BLAST_PLURAL" : "FINAL_BLAST");
            case ShopItemType.Headstart:
                return NGUILocalization.Get(plural ? "HEADSTART_PLURAL" : "HEAD_START");
            case ShopItemType.Shield:
                return NGUILocalization.Get(plural ? "FORCE_FIELD_PLURAL" : "FORCE_FIELD");
            // Types without a localized box name give an empty string.
            default:
                return string.Empty;
        }
    }
    
    public string GetFormattedPrice(InAppPurchaseManager manager, Game game)
    {
        InAppProduct product = null;
        // The store product is looked up only when a manager is passed, so a null manager falls
        // through to coin and diamond prices.
        if (manager != null) 
			product = GetInAppProduct(manager);
		
        if (IsFree(game))
            return "Free";

        int actualCoinPrice = GetActualCoinPrice(game);
        // The first price source that applies wins: the store's price string, then a positive coin
        // price, then DiamondPrice even when that is 0. Example: no product, coin price 0 and
        // diamond price 5 shows 5.
        return
            product != null ? product.FormattedPrice :
            actualCoinPrice > 0 ? actualCoinPrice.FormatNumber(true):
            Language.FormatNumber(DiamondPrice);
    }
    
    public string GetFormattedSubtitle( Game game )
    {
        // Subtitle is a format string whose {0} receives the player's current holding of that
        // currency or boost.
        switch ( Type )
        {
            case ShopItemType.BuyCoins:
                return string.Format( Subtitle, game.Director.UserSettings.Currency.Coins );
                
            case ShopItemType.BuyDiamonds:
                return string.Format( Subtitle, game.Director.UserSettings.Currency.Diamonds );
                
            case ShopItemType.FinalBlast:
            case ShopItemType.Headstart:
            case ShopItemType.Shield:
                return string.Format( Subtitle, game.Director.UserSettings.Boosts.GetAmountFromShopItem( Type ) );
                
            default:
                return Subtitle;
        }
    }
    
    public InAppProduct GetInAppProduct(InAppPurchaseManager manager)
    {
        return manager == null ? null : manager.GetProductForIdentifier(FullIAPIdentifier);
    }

    public string GetPrizeName( int amount )
    {
        switch ( Type )
        {
            case ShopItemType.BuyCoins:
                return Language.FormatNumber(amount) + " " + Language.Get( "COINS" );
            case ShopItemType.BuyDiamonds:
                // Only diamonds pick singular or plural by amount; coins always use the plural
                // word.
                return Language.FormatNumber(amount) + " " + Language.Get( amount == 1 ? "BUCK" : "BUCK_PLURAL" );
            case ShopItemType.Gearbox:
                return string.Format("{0} x {1}", Language.Get("GEARBOX"), Language.FormatNumber(amount));
            case ShopItemType.SuperBox:
                return string.Format("{0} x {1}", Language.Get("SUPERBOX"), Language.FormatNumber(amount));
            case ShopItemType.FinalBlast:
                return string.Format("{0} x {1}", Language.Get("FINAL_BLAST"), Language.FormatNumber(amount));
            case ShopItemType.Headstart:
                return string.Format("{0} x {1}", Language.Get("HEAD_START"), Language.FormatNumber(amount));
            case ShopItemType.Shield:
                return string.Format("{0} x {1}", Language.Get("SHIELD"), Language.FormatNumber(amount));
     
            default:
                return string.Empty;
        }
    }
    
    public bool IsFree( Game game )
    {
        // Without a game nothing counts as free, so a price is still shown and charged.
        if ( game == null )
            return false;
        
        if ( Type == ShopItemType.SuperBox )
            return false;
        
        // Only the social, ad and link actions are free; they skip payment in TryPurchase, and
        // some of them pay out CoinPrice or DiamondPrice as a reward in PurchaseSucceded.
        return
            Type == ShopItemType.FacebookLike 
            || Type == ShopItemType.TwitterFollow 
            || Type == ShopItemType.WatchAd
            || Type == ShopItemType.Link;
    }

    private IEnumerator OpenBoxes(Game game, ShopItemType Type)
    {
        // Shows one box view per unit of Amount, one after another, waiting frame by frame until
        // the player finishes each box. The kind of box follows this.Type, not the parameter.
        for( int i = 0; i < Amount; i++ )
        {
            if (this.Type == ShopItemType.SuperBox)
            {
                // Fires once per super box, so buying three fires it three times.
                game.Director.GameEventManager.FireEvent(GameEventType.BuySuperBox);
            }

            var gearBoxView = game.GameMenu.OverlayViews.PushView<GearBoxView>();
            gearBoxView.Show( this.Type == ShopItemType.SuperBox ? GearBoxView.BoxType.Super : GearBoxView.BoxType.Normal, null  );

             while( !gearBoxView.Finished )
                 yield return null;
        }
    }

    public IEnumerator Purchase(Game game)
    {
        return Purchase(game, null);
    }
    
    public IEnumerator Purchase(Game game, System.Action<bool> callback)
    {
        // The pause state is captured before pausing so the OnExit handler can put it back when
        // the fiber exits.
        bool wasGamePaused = game.Paused;
        yield return new Fiber.OnExit(delegate () {
            game.Paused = wasGamePaused;
        });
        game.Paused = true;
        bool success = false;
        // TryPurchase calls its callback at the end, so success holds the payment result before
        // callback runs.
        yield return TryPurchase(game, delegate (bool obj) {
            success = obj;
        });
        if (callback != null) {
            callback(success);
        }
    }
    private void BuyboardSuc(Game _game)
    {
        // The board is matched by the item's store identifier, then created, made current and
        // saved before analytics and events read it back.
        BoardDefinition newBoardDef = _game.Director.boardDatabase.FindBoardDefinitionWithPartialInAppId(PartialIAPIdentifier);
        _game.Director.UserSettings.Boards.Current = _game.Director.UserSettings.Boards.Create(newBoardDef);
        _game.SaveUserSettings();
        BoardDefinition definition = _game.Director.UserSettings.Boards.Current.Definition;
        _game.Director.Analytics.LogBoardPurchased( definition.Name, definition.boardType.Name, definition.boardClass.ToString() );
        _game.Director.GameEventManager.FireEvent( GameEventType.LevelUpBoard );
        _game.Director.GameEventManager.FireEvent(GameEventType.BuyBoard);

        FiberCtrl.Pool.Run(AdProviderKiip.ShowBoardBoughtView(_game, _game.Director.UserSettings.Boards.Current), false);
    }

    public void PurchaseSucceded( Game game )
    {
        switch ( Type )
        {
            case ShopItemType.Collection:
               // The pack counter is raised and saved before the children are granted; each child
               // runs its own grant and raises its own purchase event, and the pack's own event
               // follows after the switch.
               game.Director.UserSettings.PackNumber += 1;
               game.SaveUserSettings();
               for ( int i = 0; i < Collection.Count; i++ )
                    Collection[i].PurchaseSucceded( game );
                if (PartialIAPIdentifier != "" && PartialIAPIdentifier != null)
                {
                    // The gift view appears only for packs that have a store identifier.
                    FiberCtrl.Pool.Run(AdProviderKiip.ShowGiftPackView(game, this), false);
                }
                break;
            
            case ShopItemType.BuyCoins:
                game.Director.UserSettings.Currency.Coins += Amount;
                game.SaveUserSettings();
                // A coin pack with a diamond price counts as a conversion from diamonds and is
                // logged as such.
                if ( DiamondPrice > 0 )
                    game.Director.Analytics.LogCoinsConvertedFromBucks( Amount, DiamondPrice );
                break;
                
            case ShopItemType.BuyDiamonds:
                game.Director.UserSettings.Currency.Diamonds += Amount;
                game.SaveUserSettings();
                break;
                
            case ShopItemType.Gearbox:
            case ShopItemType.SuperBox:
                // Box opening spans many frames, so it runs in its own Update-bucket fiber; the
                // immediate Step shows the first box right away.
                Fiber f = new Fiber(this.OpenBoxes( game, Type ), FiberBucket.Update);
                f.Step();
                break;
    
            case ShopItemType.FinalBlast:
            case ShopItemType.Headstart:
            case ShopItemType.Shield:
                game.Director.UserSettings.Boosts.AddAmountFromShopItemType( Type, Amount );
                game.SaveUserSettings();
                break;
            case ShopItemType.Skateboard:
                // An item with a store identifier gives that specific board; any other board item
                // gives a random one.
                if (!string.IsNullOrEmpty(PartialIAPIdentifier)) {
                    BuyboardSuc(game);
                }
                else {
                    game.Director.UserSettings.Boards.GiveRandomBoard(game.Director.boardDatabase);
                    game.SaveUserSettings();
                }
                break;
            case ShopItemType.FacebookLogin:
                game.GameMenu.GetView<MainMenuView>().FacebookLoginClicked(default(UIEvent));
                break;
            case ShopItemType.PowerupLevelup:
                // The level is read before upgrading so the log gets the new level: upgrading from
                // level 2 logs 3.
                int oldPowerupLevel = game.Director.UserSettings.Powerups.GetPowerupLevel(PowerupType);
                game.Director.UserSettings.Powerups.UpgradePowerup(PowerupType);
                game.Director.Analytics.LogPowerupUpgrade( this.PowerupType.ToString(), oldPowerupLevel + 1);
                game.SaveUserSettings();
                game.Director.GameEventManager.FireEvent(GameEventType.LevelUpPowerup);
                game.Director.GameEventManager.FireEvent(GameEventType.LevelUpSpecificPowerup, 1, false, this.PowerupType.ToString());
                if (!game.Director.UserSettings.Powerups.IsAnyPowerupsLocked()) {
                    game.Director.GameEventManager.FireEvent(GameEventType.UnlockEveryPowerup);
                }
                if (game.Director.UserSettings.Powerups.IsAnyPowerupsMaxedOut()) {
                    game.Director.GameEventManager.FireEvent(GameEventType.MaxOutAnyPowerup);
                }
                FiberCtrl.Pool.Run(AdProviderKiip.ShowPowerLevelUpView(game, this), false);
                break;
            case ShopItemType.FacebookLike:
                Configuration config = game.Director.ConfigurationManager.Config;
                GameDirector.OpenURL( config.FacebookLikeNormalUrl, config.FacebookLikeAppUrl );
                // CoinPrice is a reward here, not a charge, since free items skip payment.
                game.Director.UserSettings.Currency.Coins += CoinPrice;
                game.Director.UserSettings.LikedOnFacebook = true;
                game.Director.UserSettings.Save();
                game.Director.GameEventManager.FireEvent(GameEventType.LikeOnFacebook);
                break;
            case ShopItemType.TwitterFollow:
                Configuration configuration = game.Director.ConfigurationManager.Config;
                GameDirector.OpenURL( configuration.TwitterFollowNormalUrl, configuration.TwitterFollowAppUrl );
                game.Director.UserSettings.Currency.Coins += CoinPrice;
                game.Director.UserSettings.FollowedOnTwitter = true;
                game.Director.UserSettings.Save();
                game.Director.GameEventManager.FireEvent(GameEventType.FollowOnTwitter);
                break;
            case ShopItemType.WatchAd:
                // Granting happens in the video callback, which on success sets
                // LastShopItemPurchased and raises the event itself; the return below skips the
                // shared event.
                FiberCtrl.Pool.Run( ShowDailyVideo( game, delegate( bool success ) {
                    if ( success )
                    {
                        // Recording the day ID ties the reward to the current day; coins take
                        // precedence, so an item with both prices pays only coins.
                        game.Director.UserSettings.DailyVideoLastSeenDay = DateHelper.GetDayID();
                        
                        if ( CoinPrice > 0 )
                            game.Director.UserSettings.Currency.Coins += CoinPrice;
                        else if ( DiamondPrice > 0 )
                            game.Director.UserSettings.Currency.Diamonds += DiamondPrice;
    
                        game.SaveUserSettings();
                        
                        LastShopItemPurchased = this;
                        if ( ShopItemTypePurchased != null )
                            ShopItemTypePurchased( Type );
                    }
                } ), false );
                return;
            case ShopItemType.Link:
                // Data holds the target for Link items; like WatchAd, this returns before the
                // shared purchase event.
                GameDirector.OpenURL(this.Data, string.Empty);
                return;
            case ShopItemType.RemoveAds:
                game.Director.UserSettings.PayingUser = true;
                game.SaveUserSettings();
                break;
        }

        LastShopItemPurchased = this;
        if ( ShopItemTypePurchased != null )
            ShopItemTypePurchased( Type );
    }
    
    public override string ToString()
    {
        return Title;
    }
    
    private IEnumerator TryPurchase(Game game, System.Action<bool> callback)
    {
        bool success = false;
        // Free items are granted directly, without calling any payment service.
        if (IsFree(game)) {
            success = true;
            PurchaseSucceded(game);
        }
        else {
            int actualCoinPrice = GetActualCoinPrice(game);
            InAppProduct product = GetInAppProduct(game.Director.InAppPurchaseManager);
            // One payment is taken, in the order the price is shown: store, coins, diamonds.
            if (product != null) {
                // success becomes true only for a Succeeded status; any other status leaves the
                // item ungranted.
                yield return game.Director.InAppPurchaseManager.DoInAppPurchase(product, delegate (InAppPurchaseStatus obj) {
                    success = obj == InAppPurchaseStatus.Succeeded;
                });
                if (product != null) {
                    // Amount is replaced by the store product's amount before granting, so
                    // store-sold packs grant what the product states rather than the loaded value.
                    Amount = product.Amount;
                }
                if (success)
                    PurchaseSucceded(game);
            }
            else if (actualCoinPrice > 0) {
                yield return game.Director.InAppPurchaseManager.DoSoftCurrencyPurchase(actualCoinPrice, delegate (object obj) {
                    // A null result from the currency purchase means it went through; any non-null
                    // object counts as failure.
                    success = obj == null;
                });
                if (success)
                    PurchaseSucceded(game);
            }
            else if (DiamondPrice > 0) {
                yield return game.Director.InAppPurchaseManager.DoHardCurrencyPurchase(DiamondPrice, delegate (object obj) {
                    success = obj == null;
                });
                if (success)
                    PurchaseSucceded(game);
            }
        }
        // Reached on every path, including when no price source applies, in which case success
        // stays false.
        callback( success );
    }
    public void WatchVideoSuc(Game game)
    {
        // Credits each currency whose price is set, plus a fixed 5000 coins, then saves and raises
        // the purchase event like a normal grant.
        game.Director.UserSettings.DailyVideoLastSeenDay = DateHelper.GetDayID();
        if (CoinPrice > 0)
            game.Director.UserSettings.Currency.Coins += CoinPrice;
        game.Director.UserSettings.Currency.Coins += 5000;
        if (DiamondPrice > 0)
            game.Director.UserSettings.Currency.Diamonds += DiamondPrice;
        game.SaveUserSettings();
        LastShopItemPurchased = this;
        if (ShopItemTypePurchased != null)
            ShopItemTypePurchased(Type);
    }

    private IEnumerator ShowDailyVideo( Game game, System.Action<bool> callback )
    {
        yield return null;
    }
	
	/// <summary>
	/// Static, so it holds the most recent item across all instances until the next grant replaces
	/// it.
	/// </summary>
	public static ShopItem LastShopItemPurchased;
}
