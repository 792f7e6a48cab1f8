/*
 * Shop tile for one board sold as an in-app purchase, found by a partial purchase identifier.
 * Initialize stores the menu and calls UpdateItem, which shows the bought or not-bought object
 * depending on ownership, hides both when no board matches, and for unowned boards binds the shop
 * item and any sale price. Clicked runs the clicked item's purchase on the shared fiber pool.
 * Initialize must run before Clicked or UpdateItem, since both reach the game through gameMenu.
 */
using System.Collections;
using Fibers;
using UnityEngine;

public class BuyBoardItem : MonoBehaviour
{
	public GameObject bought;

	public GameObject notBought;

	public BuyCurrencyItem uiItem;

	public string partialIAPIdentifier;

	public GameObject salePivot;

	public UILabel salePriceLabel;

	public UILabel salePercentageOffLabel;

	public UIWidget background;

	private GameMenu gameMenu;

	private bool isBuying;

	public void Clicked(GameObject _obj)
	{
		// Purchases the item on the clicked object, not necessarily uiItem.
		BuyCurrencyItem item = _obj.GetComponent<BuyCurrencyItem>();
		FiberCtrl.Pool.Run(this.Purchase(item), false);
	}

	private ShopItem FindShopItemWithPartialIAPIdentifier(string iap_id)
	{
		foreach (ShopItem current in this.gameMenu.Game.Director.ConfigurationManager.Config.ShopItems)
		{
			// Returns the first exact match, or null when none matches.
			if (current.PartialIAPIdentifier == iap_id)
			{
				return current;
			}
		}
		return null;
	}

	public void Initialize(GameMenu gameMenu)
	{
		this.gameMenu = gameMenu;
		this.UpdateItem();
	}

	private IEnumerator Purchase(BuyCurrencyItem item)
	{
		this.isBuying = true;
		yield return item.shopItem.Purchase(this.gameMenu.Game);
		this.isBuying = false;
		yield break;
	}

	public void UpdateItem()
	{
		BoardDefinition boardDefinition = this.gameMenu.Game.Director.boardDatabase.FindBoardDefinitionWithPartialInAppId(this.partialIAPIdentifier);
		if (boardDefinition == null)
		{
			this.bought.SetActive(false);
			this.notBought.SetActive(false);
		}
		else
		{
			// Owned means the user's board collection holds an entity for this definition.
			bool isOwned = this.gameMenu.Game.Director.UserSettings.Boards.GetEntityFromDefinition(boardDefinition) != null;
			this.bought.SetActive(isOwned);
			this.notBought.SetActive(!isOwned);
			if (!isOwned)
			{
				ShopItem shopItem = this.FindShopItemWithPartialIAPIdentifier(this.partialIAPIdentifier);
				this.uiItem.Initialize(shopItem);
				this.uiItem.UpdateUI(this.gameMenu.Game.Director.InAppPurchaseManager);
				InAppProductTactileInfo inAppProductTactileInfo = this.gameMenu.Game.Director.ConfigurationManager.Config.FindInAppProductInfoFromPartialId(this.partialIAPIdentifier);
				// A sale needs both product info for the identifier and a sale entry on it.
				bool isOnSale = inAppProductTactileInfo != null && inAppProductTactileInfo.OnSale != null;
				this.background.color = ((!isOnSale) ? Color.white : ShopItem.SaleBackgroundColor);
				this.salePivot.SetActive(isOnSale);
				if (isOnSale)
				{
					this.salePriceLabel.text = inAppProductTactileInfo.FormattedPrice;
					// A PercentageOff of 30 shows as "-30%".
					this.salePercentageOffLabel.text = string.Format("-{0}%", inAppProductTactileInfo.OnSale.PercentageOff);
				}
			}
		}
	}
}
