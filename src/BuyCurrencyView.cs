using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Store for coins and bucks: one item per configured bucks offer, plus the boards sold through the
/// store.
/// </summary>
public class BuyCurrencyView : View, IGameView
{
    /// <summary>
    /// Template item under a UIGrid; it is hidden once the items are cloned from it.
    /// </summary>
    public BuyCurrencyItem itemPrefab;
    public BuyBoardItem[] boardItems;

    private bool finished;
    private GameMenu gameMenu;
    private List<BuyCurrencyItem> items = new List<BuyCurrencyItem>();

    public bool Finished { get { return finished; } }

    public void Initialize(GameMenu gameMenu)
    {
        this.gameMenu = gameMenu;

        List<ShopItem> shopBucks = gameMenu.Game.Director.ConfigurationManager.Config.ShopBucks;
        for (int i = 0; i < shopBucks.Count; i++)
        {
            GameObject instance = (GameObject)Instantiate(itemPrefab.gameObject);
            instance.transform.parent = itemPrefab.transform.parent;
            instance.transform.localScale = Vector3.one;
            BuyCurrencyItem item = instance.GetComponent<BuyCurrencyItem>();
            item.Initialize(shopBucks[i]);
            items.Add(item);
        }
        itemPrefab.gameObject.SetActive(false);
        itemPrefab.transform.parent.GetComponent<UIGrid>().Reposition();
    }

    protected override void OnEnter()
    {
        finished = false;
        for (int i = 0; i < items.Count; i++)
        {
            items[i].UpdateUI(gameMenu.Game.Director.InAppPurchaseManager);
        }
        for (int i = 0; i < boardItems.Length; i++)
        {
            boardItems[i].Initialize(gameMenu);
        }
    }

    /// <summary>
    /// Bound on each item's button, whose GameObject holds the BuyCurrencyItem.
    /// </summary>
    public void Clicked(GameObject obj)
    {
        BuyCurrencyItem item = obj.GetComponent<BuyCurrencyItem>();
        FiberCtrl.Pool.Run(item.shopItem.Purchase(gameMenu.Game));
    }

    public void CloseClicked()
    {
        finished = true;
    }
}
