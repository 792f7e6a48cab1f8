/*
 * Serializable data for one board: its type, rarity, class, prefab, category and modifier growth
 * values. Price and TokenID are looked up by board Name in the configuration's BoardPrices. When
 * the board has no entry there, Price falls back to an empty PriceDefinition and TokenID falls
 * back to the serialized tokenID. GetModifierValue gives the board's bonus percentage at a given
 * level, which the database sums and the views animate.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class BoardDefinition : EntityDefinition<BoardDefinition>, ITokenizable
{
	public enum BoardClass
	{
		Skateboard,
		Scooter,
		HeadStart
	}
	public string Name;
	public BoardDatabase.BoardType boardType;
	public BoardRarity rarity;
	public string PartialIAPIdentifier;
	public SpecialAbility ability;
	public float startingValue;
	public float deltaValue;
	public GameObject prefab;
	public float ProbabilityWeight;
	public string openGraphObjectIdDev;
	public string openGraphObjectIdProd;
	public BoardDefinition.BoardClass boardClass;
	public string CategoryID;
	public string tokenID;
	public int originalCoinPrice;
	public int originalBucksPrice;
	public string TokenID
	{
		get
		{
			// Unlike Price, this getter tolerates a missing ConfigurationManager or price table.
			if (this.ConfigurationManager != null && this.ConfigurationManager.Config.BoardPrices != null)
			{
				PriceDefinition price = this.ConfigurationManager.Config.BoardPrices.GetPrice(this.Name);
				if (price != null)
				{
					return price.TokenID;
				}
			}
			return this.tokenID;
		}
		set
		{
			this.tokenID = value;
		}
	}
	public PriceDefinition Price
	{
		get
		{
			// This assumes ConfigurationManager and BoardPrices are set. A name with no entry
			// yields a fresh PriceDefinition holding that type's default prices.
			PriceDefinition price = this.ConfigurationManager.Config.BoardPrices.GetPrice(this.Name);
			return (price != null) ? price : new PriceDefinition();
		}
	}
	/// <summary>
	/// Sort order: same currency compares by price; with mixed currencies a coin board sorts before
	/// a non-coin board, and a free board before one that costs bucks.
	/// </summary>
	public int ComparePurchasePrices(BoardDefinition other)
	{
		if (this.Price.BucksPrice > 0 && other.Price.BucksPrice > 0)
		{
			return this.Price.BucksPrice.CompareTo(other.Price.BucksPrice);
		}
		if (this.Price.CoinPrice > 0 && other.Price.CoinPrice > 0)
		{
			return this.Price.CoinPrice.CompareTo(other.Price.CoinPrice);
		}
		// Each Price access repeats the configuration lookup. For example, 500 coins against 20
		// bucks returns -1, and a free board against 20 bucks reaches the last line and gives
		// 0.CompareTo(20) = -1.
		if (this.Price.CoinPrice > 0)
		{
			return -1;
		}
		if (other.Price.CoinPrice > 0)
		{
			return 1;
		}
		return this.Price.BucksPrice.CompareTo(other.Price.BucksPrice);
	}
	public float GetModifierValue(Game game, int level)
	{
		// The value grows linearly with level: startingValue 10 and deltaValue 2.5 give 10 + 4 *
		// 2.5 = 20 at level 4.
		float value = this.startingValue + level * this.deltaValue;
		// FriendX10 adds 10 per cached friend while the session is valid, so 7 friends add 70.
		// With no cached list nothing is added.
		if (this.ability == SpecialAbility.FriendX10 && game.Director.FacebookClient.IsSessionValid)
		{
			List<CloudUser> cachedFriends = game.Director.CloudClient.CachedFriends;
			if (cachedFriends != null)
			{
				value += cachedFriends.Count * 10f;
			}
		}
		return value;
	}
	public string GetOpenGraphObjectId()
	{
		return this.openGraphObjectIdProd;
	}
	public float GetPowerupValue(PowerupType powerupType, BoardDatabase database, int level)
	{
		return 0f;
	}
	private float GetStartValue(PowerupType powerupType)
	{
		return 0f;
	}
}
