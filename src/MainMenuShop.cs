/*
 * Builds the shop's scrollable row list from the configured shop items, hiding rows the player can
 * no longer use, and routes row clicks to purchases or rewarded videos. items and tabIndices are
 * rebuilt together: each tab entry in the config creates no row but records the index of the row
 * that starts its section. ScrollLogic and HandleTabIndexChanged use those indices to keep the tab
 * bar and scroll position in step. OnInitialize must run before anything else, as it creates
 * tabIndices and hooks the events that trigger rebuilds; items stays null until the first
 * CreateItems, which LateUpdate or TabShown start. Rebuilds requested through TryUpdateItems while
 * the shop object is inactive are postponed to the next TabShown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using P31.Ad;
using P31RestKit;

public class MainMenuShop : MainMenuTab
{
    #region Variables
    public GameObject itemPrefab;
    public UITab tab;
    public Transform tabGrid;
    public UIScrollView scrollPanel;

    Game game;
    bool isBuying;
    List<MainMenuShopItem> items;
    /// <summary>
    /// Set by BadgeShouldBeShown; TabShown consumes it to mark the attention group and show a
    /// message once.
    /// </summary>
    bool powerupsWantsAttention;

    /// <summary>
    /// Together with powerupToFocus, this is a focus request held until the next TabShown.
    /// </summary>
    bool shouldFocusPowerUp;
    PowerupType powerupToFocus;
    int lastShownDay;
    /// <summary>
    /// Item index where each tab's section begins, in the order the tab entries appear in the
    /// config.
    /// </summary>
    List<int> tabIndices;
    int ItemNum;
    #endregion
    
    protected override bool BadgeShouldBeShown()
    {
        // Computing the badge also queues focusing the Magnet upgrade row, so the next TabShown
        // scrolls to it.
        powerupsWantsAttention = game.Director.UserSettings.Attention.GroupNeedsAttention(game, "Powerups")
                                                    && game.Director.UserSettings.Powerups.IsNonePowerupsUpgraded();
        if (powerupsWantsAttention) {
            PrepareFocusOnPowerups(PowerupType.Magnet);
        }
        return powerupsWantsAttention;
    }
    
    void ClearItems()
    {
        // tabIndices is only cleared together with an existing item list; on the first build it is
        // still the empty list from OnInitialize.
        if (items != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                UnityEngine.Object.DestroyImmediate(items[i].gameObject);
            }

            items.Clear();
            tabIndices.Clear();
        }
    }

    GameObject curClickObj;

    public void Clicked(GameObject obj)
    {
        // Clicks are ignored while a Purchase coroutine is in progress.
        if (!isBuying)
        {
            // Remembered so WatchSuc can credit the row that started the video.
            curClickObj = obj;

            var item = obj.GetComponent<MainMenuShopItem>();

            if (item.shopItem.Type == ShopItemType.WatchAd)
            {
                // Watch-ad rows skip the purchase flow; the reward comes only through the WatchSuc
                // callback.
                CytarenSdk.PlayVideo(WatchSuc);
                return;
            }

            FiberCtrl.Pool.Run(Purchase(item.shopItem), false);
        }
    }

    void WatchSuc()
    {
        if (curClickObj != null)
        {
            var item = curClickObj.GetComponent<MainMenuShopItem>();
            item.shopItem.WatchVideoSuc(game);
        }
    }

    private MainMenuShopItem CreateItem(GameObject prefab, Transform parent, ShopItem shopItem)
    {
        // Clones are named Item0, Item1 and so on in build order; ItemNum restarts at 0 on each
        // rebuild.
        var go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        go.name = "Item" + ItemNum++;
        // The true argument also finds colliders on inactive children.
        var colliders = go.GetComponentsInChildren<Collider>(true);
        foreach (var collider in colliders)
        {
            collider.enabled = true;
        }
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        var item = go.GetComponent<MainMenuShopItem>();
        item.Initialize(shopItem, game.Director.InAppPurchaseManager);
        item.UpdateUI(game);

        item.OnExpandClicked += HandleItemOnExpandClicked;
        
        return item;
    }

    void CreateItems()
    {
        // The prefab is active only while cloning, so the new rows start active while the template
        // itself stays hidden.
        itemPrefab.SetActive(true);
        this.CreateItems(itemPrefab, tabGrid, game.Director.ConfigurationManager.Config.ShopItems);
        itemPrefab.SetActive(false);
        tabGrid.GetComponent<UIGrid>().enabled = true;
    }

    private void CreateItems(GameObject prefab, Transform parent, List<ShopItem> shopItems)
    {
        // An empty config leaves the current rows untouched instead of clearing them.
        if (shopItems.Count == 0)
        {
            return;
        }

        ClearItems();
        items = new List<MainMenuShopItem>();
        int currentPack = 0;
        ItemNum = 0;
        for (int i = 0; i < shopItems.Count; i++)
        {
            ShopItem shopItem = shopItems[i];

            // The login row is dropped while a Facebook session is valid; HandleFacebookLogin
            // rebuilds when that changes.
            if (shopItem.Type == ShopItemType.FacebookLogin)
            {
                if (game.Director.FacebookClient.IsSessionValid)
                {
                    continue;
                }
            }
            
            // Remove hidden items
            if (shopItem.Type == ShopItemType.Headstart
             || shopItem.Type == ShopItemType.FinalBlast
             || shopItem.Type == ShopItemType.Shield)
            {
                continue;
            }

            if (shopItem.Type == ShopItemType.FacebookLike && game.Director.UserSettings.LikedOnFacebook)
            {
                continue;
            }
                
            if (shopItem.Type == ShopItemType.TwitterFollow && game.Director.UserSettings.FollowedOnTwitter)
            {
                continue;
            }

            if (shopItem.Type == ShopItemType.Collection)
            {
                // currentPack counts every collection entry in config order, including skipped
                // ones, so only the entry whose 1-based position is PackNumber + 1 survives:
                // PackNumber 1 keeps the second collection.
                currentPack++;

                // Show only packs relevant to the player's progress
                if (game.Director.UserSettings.PackNumber != currentPack - 1)
                {
                    continue;
                }
            }

            // Remove daily video ad after watched video
            if (shopItem.Type == ShopItemType.WatchAd
             && DateHelper.GetDayID() <= game.Director.UserSettings.DailyVideoLastSeenDay)
            {
                continue;
            }
            
            // Remove AdRemove if user has bought
            if (shopItem.Type == ShopItemType.RemoveAds && game.Director.UserSettings.PayingUser)
            {
                continue;
            }

            // Remove skateboards you have already unlocked.
            if (!string.IsNullOrEmpty(shopItem.PartialIAPIdentifier))
            {
                // A board item stays only until the player owns that board; HandleOnEntityCreated
                // rebuilds when one is created.
                var bd = game.Director.boardDatabase.FindBoardDefinitionWithPartialInAppId(shopItem.PartialIAPIdentifier);
                if (game.Director.UserSettings.Boards.GetEntityFromDefinition(bd) != null)
                {
                    continue;
                }
            }

            if (shopItem.Type == ShopItemType.Tab)
            {
                // Tab entries make no row, so items.Count here is the index of the next row
                // created, the tab's first item. A tab followed by no rows records items.Count,
                // which the index checks in ScrollLogic and FocusOnItemIndex skip.
                tabIndices.Add(items.Count);
            }
            else
            {
                items.Add(CreateItem(prefab, parent, shopItem));
            }
        }
    }

    public void ExpandShopItemType(ShopItemType type)
    {
        // Create items if they haven't been created
        Refresh();

        // Every row of the given type is expanded and all others collapsed.
        for (int i = 0; i < items.Count; i++)
        {
            items[i].Expanded = items[i].shopItem.Type == type;
        }
    }

    private MainMenuShopItem GetMainMenuShopItem(ShopItem shopItem)
    {
        for (int i = 0; i < items.Count; i++)
        {
            // Returns the first row whose item is considered equal, or null if none; after a
            // rebuild this finds the new row.
            if (items[i].shopItem.ConsideredEqual(shopItem))
            {
                return items[i];
            }
        }
        return null;
    }
    
    private void HandleFacebookLogin()
    {
        if (tabGrid != null)
        {
            TryUpdateItems();
        }
    }

    private void HandleItemOnExpandClicked(MainMenuShopItem obj)
    {
        // The row has already toggled itself. Opening a row closes every other one, while closing
        // a row changes nothing else.
        if (obj.Expanded)
        {
            game.Director.Sounds.openShopItem.Play();
            for (int i = 0; i < items.Count; i++)
            {
                MainMenuShopItem item = items[i];
                item.Expanded = (item == obj);
            }
        }
    }

    private void HandleOnEntityCreated(EntityManager<BoardDefinition, Board> boardManager, Board board)
    {
        if (board != null && board.Definition != null && !string.IsNullOrEmpty(board.Definition.PartialIAPIdentifier))
        {
            TryUpdateItems();
        }
    }

    private void HandleShopItemTypePurchased(ShopItemType obj)
    {
        // Reads the static last purchased item instead of the argument; only types that change
        // which rows exist trigger a rebuild.
        ShopItem sp = ShopItem.LastShopItemPurchased;
        if (sp != null)
        {
            if (sp.Type == ShopItemType.FacebookLike || sp.Type == ShopItemType.TwitterFollow || sp.Type == ShopItemType.WatchAd || sp.Type == ShopItemType.Collection || sp.Type == ShopItemType.RemoveAds)
            {
                TryUpdateItems();
            }
        }
    }

    private void OnDestroy()
    {
        // The event is static: a shop destroyed by a new start in the same process stops hearing
        // it.
        ShopItem.ShopItemTypePurchased -= HandleShopItemTypePurchased;
    }

    private void LateUpdate()
    {
        // Creates the rows on the first frame they are missing; otherwise Refresh only checks for
        // null.
        Refresh();
    }

    protected override void MainMenuEnter()
    {
        
    }
    
    bool createItemsOnTabShown;

    protected override void OnInitialize(Game game)
    {
        this.game = game;
        tabIndices = new List<int>();

        // These subscriptions drive rebuilds through TryUpdateItems and scrolling when a tab is
        // picked.
        game.Director.FacebookClient.FacebookLogin += HandleFacebookLogin;
        ShopItem.ShopItemTypePurchased += HandleShopItemTypePurchased;
        createItemsOnTabShown = false;
        game.Director.UserSettings.Boards.OnEntityCreated += HandleOnEntityCreated;
        tab.TabIndexChanged += HandleTabIndexChanged;
    }

    void Update()
    {
        // Tab selection follows the scroll position only while the user drags.
        if (scrollPanel.isDragging)
        {
            ScrollLogic();
        }
    }

    private void ScrollLogic()
    {
        if (items == null || items.Count == 0)
        {
            return;
        }

        // Set around SetTabIndex so that HandleTabIndexChanged ignores a tab change raised during
        // this call and does not snap the panel to the tab's first row.
        isScrollPanelScrolling = true;
		var localPosition = scrollPanel.transform.localPosition;
        float currentScrollPosition = localPosition.x;

        // Change tabs when scrolled to the left
        for (int i = tabIndices.Count - 1; i >= 0; i--)
        {
            // Searching from the last tab, the first tab whose first row's x is at most the
            // negated panel x is selected. With the panel at x = -800 and tabs starting at 0, 600
            // and 1200, 1200 gives -400, 600 gives 200, and tab 1 is chosen.
            int itemIndex = tabIndices[i];
            // Indices at or past items.Count belong to tabs with no rows.
            if (itemIndex < 0 || itemIndex >= items.Count)
            {
                continue;
            }
            MainMenuShopItem item = items[itemIndex];
            float dist = -currentScrollPosition - item.transform.localPosition.x;
            if (dist >= 0)
            {
                tab.SetTabIndex(i, false);
                break;
            }
        }
        isScrollPanelScrolling = false;
    }

    bool isScrollPanelScrolling;

    void HandleTabIndexChanged(int index)
    {
        // Only a tab change made outside ScrollLogic moves the panel.
        if (!isScrollPanelScrolling)
        {
            if (index >= 0 && index < tabIndices.Count)
            {
                int itemIndex = tabIndices[index];
                this.FocusOnItemIndex(itemIndex);
            }
        }
    }

    // The tab header creates no item, so a tab index already points at the tab's first item
    void FocusOnItemIndex(int itemIndex)
    {
        if (itemIndex >= 0 && itemIndex < items.Count)
        {
            MainMenuShopItem item = items[itemIndex];
            SetScrollToItem(item.gameObject);
        }
    }

    void FocusOnItemIndexCentered(int itemIndex)
    {
        if (itemIndex >= 0 && itemIndex < items.Count)
        {
            MainMenuShopItem item = items[itemIndex];
            SetScrollToItem(item.gameObject);
        }
    }

    private void SetScrollToItem(GameObject obj)
    {
        // Move panel in a spring if clipped
        UICenterOnChild centerOn = NGUITools.FindInParents<UICenterOnChild>(obj);
        UIPanel panel = NGUITools.FindInParents<UIPanel>(obj);
        // A center-on-child component takes over when present; while it is disabled the call does
        // nothing.
        if (centerOn != null)
        {
            if (centerOn.enabled)
            {
                centerOn.CenterOn(obj.transform);
            }
            return;
        }
        else if (panel != null && panel.clipping != UIDrawCall.Clipping.None)
        {
            // The scroll view is read from the clipped panel's own object; its axis flags decide
            // which offset components are kept.
            UIScrollView sv = panel.GetComponent<UIScrollView>();
            // Calculate the offset
            var v = -panel.cachedTransform.InverseTransformPoint(obj.transform.position);
            // X is disabled, restore it to original value
            if (!sv.canMoveHorizontally)
            {
                Vector3 localPosition = panel.cachedTransform.localPosition;
                v.x = localPosition.x;
            }
            // Y is disabled, leave it alone
            if (!sv.canMoveVertically)
            {
                v.y = panel.cachedTransform.localPosition.y;
            }
            // Negating the item's position in the panel's local space gives the panel position
            // that brings the item to the panel origin; the spring animates there with strength 6.
            SpringPanel.Begin(panel.cachedGameObject, v, 6f);
        }
    }

    public void PrepareFocusOnPowerups(PowerupType type)
    {
        // Held until the next TabShown, which looks for the matching power-up upgrade row.
        shouldFocusPowerUp = true;
        powerupToFocus = type;
    }
    
    IEnumerator Purchase(ShopItem shopItem)
    {
        // isBuying stays true until the purchase coroutine ends, blocking further clicks.
        isBuying = true;

        yield return shopItem.Purchase(game);
        // The row is looked up again because a purchase event may have rebuilt the list in the
        // meantime.
        MainMenuShopItem item = GetMainMenuShopItem(shopItem);
        if (item != null)
        {
            item.UpdateUI(game);
        }
        isBuying = false;
    }

    void Refresh()
    {
        if (items == null)
        {
            CreateItems();
        }
    }
    
    void TabShown()
    {
        // A rebuild postponed by TryUpdateItems is consumed here whatever happens next.
        bool createItems = createItemsOnTabShown;
        createItemsOnTabShown = false;

        if (items != null)
        {
            // Recreate items on a new day
            int currentDay = DateHelper.GetDayID();
            // Rows that depend on the day, such as the daily video, need a rebuild once the day ID
            // changes.
            if (currentDay != lastShownDay)
            {
                lastShownDay = currentDay;
                createItems = true;
            }
        }
        else
        {
            // On the first show Refresh below builds the rows, so only the day is recorded here.
            lastShownDay = DateHelper.GetDayID();
        }

        if (createItems)
        {
            CreateItems();
        }

        Refresh();

        // Every row is redrawn, so prices and levels stay current even without a rebuild.
        for (int i = 0; i < items.Count; i++)
        {
            items[i].UpdateUI(game);
        }

        if (shouldFocusPowerUp)
        {
            shouldFocusPowerUp = false;

            for (int i = 0; i < items.Count; i++)
            {
                // Only the first matching power-up upgrade row is focused; with no match the
                // request is still cleared.
                if (items[i].shopItem != null && items[i].shopItem.Type == ShopItemType.PowerupLevelup 
                                              && items[i].shopItem.PowerupType == powerupToFocus)
                {
                    FocusOnItemIndexCentered(i);

                    break;
                }
            }
        }

        if (powerupsWantsAttention)
        {
            // Cleared first so the message box appears only once; UpdateBadge then recomputes the
            // badge after the group is marked.
            powerupsWantsAttention = false;
            game.Director.UserSettings.Attention.MarkAttention(game, "Powerups");
            UpdateBadge();
            game.GameMenu.OverlayViews.PushView<MessageBoxView>().ShowMessage(Language.Get("MESSAGE_BOX_SHOP"), Language.Get("OK_BTN"));
        }

        if (game.Director.AdProviderManager != null)
        {
            // Asks the ad manager to cache a video for the free-coins location before a watch-ad
            // row is clicked.
            game.Director.AdProviderManager.CacheVideo(AdProviderManager.FREE_COINS_LOCATION);
        }
    }

    private void TryUpdateItems()
    {
        // activeSelf checks only this object's own flag; an inactive shop rebuilds on its next
        // TabShown instead.
        if (gameObject.activeSelf)
        {
            CreateItems();
        }
        else
        {
            createItemsOnTabShown = true;
        }
    }
}
