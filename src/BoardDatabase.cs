/*
 * Holds the board definitions together with per-rarity upgrade price tables, board type and
 * ability metadata, and answers lookups over them by linear scans of the entities list. BuyBoard
 * has two paths: it uses an in-app product when the configuration has one matching the board's
 * partial identifier, and otherwise charges bucks or coins through a ShopItem. UpgradeBoard
 * charges the coin price for the board's current level. On success both paths fire game events and
 * then run the celebration view in a fiber. A supplied callback receives the success flag.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class BoardDatabase : EntityDatabase<BoardDefinition>
{
	public enum BoardModifierType
	{
		Score,
		Coin,
		CoinStreak
	}
	[Serializable]
	public class BoardType
	{
		public BoardDatabase.BoardModifierType ModifierType;
		public string Name;
		public string PluralisName;
		public int Order;
	}
	[Serializable]
	public class UpgradePrice
	{
		public BoardRarity rarity;
		public float ProbabilityWeight;
		public List<int> prices = new List<int>();
	}
	[Serializable]
	public class AbilityData
	{
		public SpecialAbility ability;
		public string Description;
	}
	public List<BoardDatabase.UpgradePrice> upgradePrices = new List<BoardDatabase.UpgradePrice>();
	public List<BoardDatabase.BoardType> boardTypes;
	public List<BoardDatabase.AbilityData> abilities;
	/// <summary>
	/// This is an exact, case-sensitive match on CategoryID; an unknown category gives 0.
	/// </summary>
	public int BoardsInCategory(string categoryID)
	{
		int count = 0;
		for (int i = 0; i < this.entities.Count; i++)
		{
			if (this.entities[i].CategoryID == categoryID)
			{
				count++;
			}
		}
		return count;
	}
	public void BuyBoard(Game game, BoardDefinition boardDefinition, Action<bool> callback)
	{
		// A non-null product info sends the purchase through the real-money store. Boards with no
		// matching in-app product fall through to the in-game currency path.
		InAppProductTactileInfo inAppProductTactileInfo = game.Director.ConfigurationManager.Config.FindInAppProductInfoFromPartialId(boardDefinition.PartialIAPIdentifier);
		if (inAppProductTactileInfo != null)
		{
			InAppProduct product = new InAppProduct(inAppProductTactileInfo);
			FiberCtrl.Pool.Run(game.Director.InAppPurchaseManager.DoInAppPurchase(product, delegate(InAppPurchaseStatus status)
			{
				if (status == InAppPurchaseStatus.Succeeded)
				{
					game.Director.GameEventManager.FireEvent(GameEventType.LevelUpBoard);
					game.Director.GameEventManager.FireEvent(GameEventType.BuyBoard);
					FiberCtrl.Pool.Run(AdProviderKiip.ShowBoardBoughtView(game, game.Director.UserSettings.Boards.Current), false);
				}
				if (callback != null)
				{
					callback(status == InAppPurchaseStatus.Succeeded);
				}
			}), false);
		}
		else
		{
			ShopItem item = new ShopItem();
			// When a bucks price is set it wins, so a board with both prices is charged only in
			// bucks. With neither price set, a coin price of 0 is used.
			if (boardDefinition.Price.BucksPrice > 0)
			{
				item.DiamondPrice = boardDefinition.Price.BucksPrice;
			}
			else
			{
				item.CoinPrice = boardDefinition.Price.CoinPrice;
			}
			item.Type = ShopItemType.LabelSplitter;
			FiberCtrl.Pool.Run(item.Purchase(game, delegate(bool succed)
			{
				if (succed)
				{
					// The new board becomes current and settings are saved before the events fire,
					// so listeners and the celebration view see the purchased board.
					game.Director.UserSettings.Boards.Current = game.Director.UserSettings.Boards.Create(boardDefinition);
					game.SaveUserSettings();
					game.Director.GameEventManager.FireEvent(GameEventType.LevelUpBoard);
					game.Director.GameEventManager.FireEvent(GameEventType.BuyBoard);
					FiberCtrl.Pool.Run(AdProviderKiip.ShowBoardBoughtView(game, game.Director.UserSettings.Boards.Current), false);
				}
				if (callback != null)
				{
					callback(succed);
				}
			}), false);
		}
	}
	/// <summary>
	/// Boards share a type when their boardType.Name strings are equal. The passed board counts
	/// itself when it is among the entities, so a result above 1 means another board shares its
	/// type.
	/// </summary>
	public int CountBoardsOfType(BoardDefinition boardDefinition)
	{
		int count = 0;
		for (int i = 0; i < this.entities.Count; i++)
		{
			if (boardDefinition.boardType.Name == this.entities[i].boardType.Name)
			{
				count++;
			}
		}
		return count;
	}
	/// <summary>
	/// Newbie boards are counted first, then every board whose category is an owned theme. A theme
	/// listed twice in ThemesOwned is counted twice.
	/// </summary>
	public int CountTotalNumberOfBoardsInUnlockedThemes(TravelManager travelManager)
	{
		int count = 0;
		count += this.BoardsInCategory("Newbie");
		for (int i = 0; i < travelManager.ThemesOwned.Count; i++)
		{
			count += this.BoardsInCategory(travelManager.ThemesOwned[i]);
		}
		return count;
	}
	/// <summary>
	/// This is plain string equality returning the first match in list order, so passing null finds
	/// the first board with no identifier set.
	/// </summary>
	public BoardDefinition FindBoardDefinitionWithPartialInAppId(string id)
	{
		foreach (BoardDefinition current in this.entities)
		{
			if (current.PartialIAPIdentifier == id)
			{
				return current;
			}
		}
		return null;
	}
	private BoardDatabase.UpgradePrice FindUpgradePrice(BoardRarity rarity)
	{
		for (int i = 0; i < this.upgradePrices.Count; i++)
		{
			if (this.upgradePrices[i].rarity == rarity)
			{
				return this.upgradePrices[i];
			}
		}
		return null;
	}
	public BoardDatabase.AbilityData GetAbilityData(SpecialAbility ability)
	{
		for (int i = 0; i < this.abilities.Count; i++)
		{
			if (this.abilities[i].ability == ability)
			{
				return this.abilities[i];
			}
		}
		// An unknown ability gets a fresh placeholder with the default enum value and Description
		// "None", so callers never receive null.
		return new BoardDatabase.AbilityData
		{
			Description = "None"
		};
	}
	public BoardDefinition GetBoardFromName(string name)
	{
		for (int i = 0; i < this.entities.Count; i++)
		{
			if (this.entities[i].Name == name)
			{
				return this.entities[i];
			}
		}
		return null;
	}
	public List<BoardDefinition> GetBoardsInCategory(string categoryID)
	{
		List<BoardDefinition> boards = new List<BoardDefinition>();
		for (int i = 0; i < this.entities.Count; i++)
		{
			if (this.entities[i].CategoryID == categoryID)
			{
				boards.Add(this.entities[i]);
			}
		}
		return boards;
	}
	public float GetDeltaValue(PowerupType powerup)
	{
		return 0f;
	}
	/// <summary>
	/// Owned boards sort first, ordered most expensive first because the comparison is reversed.
	/// Unowned boards follow, cheapest first. So the result is the priciest owned board of the
	/// class, or the cheapest unowned one when none is owned. For example, owned 500-coin and
	/// 900-coin boards plus an unowned 100-coin board yield the 900-coin one.
	/// </summary>
	public BoardDefinition GetFirstBoardOfClass(BoardManager boardManager, BoardDefinition.BoardClass boardClass)
	{
		List<BoardDefinition> boards = new List<BoardDefinition>();
		for (int i = 0; i < this.entities.Count; i++)
		{
			if (this.entities[i].boardClass == boardClass)
			{
				boards.Add(this.entities[i]);
			}
		}
		if (boards.Count == 0)
		{
			return null;
		}
		// List.Sort is not stable, so boards that compare equal have no guaranteed order.
		if (boards.Count > 1)
		{
			boards.Sort(delegate(BoardDefinition a, BoardDefinition b)
			{
				bool ownsA = boardManager.GetEntityFromDefinition(a) != null;
				bool ownsB = boardManager.GetEntityFromDefinition(b) != null;
				if (ownsA == ownsB)
				{
					return (!ownsA) ? a.ComparePurchasePrices(b) : b.ComparePurchasePrices(a);
				}
				if (ownsA)
				{
					return -1;
				}
				return 1;
			});
		}
		return boards[0];
	}
	public Vector2 GetMinMaxPowerupValue(PowerupType powerUpType)
	{
		return new Vector2(1f, 2f);
	}
	/// <summary>
	/// Each board is summed at maxLevel, not at its current level. For example, two same-type
	/// boards with startingValue 10 and deltaValue 1 give 34 + 34 = 68 at the default of 24.
	/// </summary>
	public float GetModifierTotalOfType(Game game, BoardDefinition boardDefinition, int maxLevel = 24)
	{
		float total = 0f;
		for (int i = 0; i < this.entities.Count; i++)
		{
			if (this.entities[i].boardType.Name == boardDefinition.boardType.Name)
			{
				total += this.entities[i].GetModifierValue(game, maxLevel);
			}
		}
		return total;
	}
	public int GetOrder(PowerupType powerup)
	{
		return 0;
	}
	public float GetProbabilityWeight(BoardRarity rarity)
	{
		BoardDatabase.UpgradePrice upgradePrice = this.FindUpgradePrice(rarity);
		if (upgradePrice == null)
		{
			return 0f;
		}
		return upgradePrice.ProbabilityWeight;
	}
	/// <summary>
	/// An unknown rarity or an out-of-range level yields 0. For example, with 24 prices, level 23
	/// returns prices[23] and level 24 returns 0.
	/// </summary>
	public int GetUpgradePrice(BoardRarity rarity, int level)
	{
		BoardDatabase.UpgradePrice upgradePrice = this.FindUpgradePrice(rarity);
		if (upgradePrice != null && level >= 0 && level < upgradePrice.prices.Count)
		{
			return upgradePrice.prices[level];
		}
		return 0;
	}
	public void UpgradeBoard(Game game, Board board, Action<bool> callback)
	{
		ShopItem item = new ShopItem();
		// The price is read before the level increment below, so it is the cost of leaving the
		// current level.
		item.CoinPrice = this.GetUpgradePrice(board.Definition.rarity, board.Level);
		item.Type = ShopItemType.LabelSplitter;
		FiberCtrl.Pool.Run(item.Purchase(game, delegate(bool succed)
		{
			if (succed)
			{
				board.Level++;
				// The max-out check runs after the increment, so the just-upgraded board is
				// included.
				if (game.Director.UserSettings.Boards.IsAnyBoardMaxedOut(game.Director.boardDatabase))
				{
					game.Director.GameEventManager.FireEvent(GameEventType.MaxOutAnyBoard);
				}
				game.SaveUserSettings();
				game.Director.GameEventManager.FireEvent(GameEventType.LevelUpBoard);
				// item.CoinPrice still holds the price paid, and the level-up view uses it to
				// compute its share reward.
				FiberCtrl.Pool.Run(AdProviderKiip.ShowBoardLevelUpView(game, board, item.CoinPrice), false);
			}
			if (callback != null)
			{
				callback(succed);
			}
		}), false);
	}
}
