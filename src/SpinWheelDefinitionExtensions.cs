/*
 * Helpers over definition lists. One makes a weighted random pick of a slot, skipping token prizes
 * that cannot be awarded; the other finds a wheel by its category string.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SpinWheelDefinitionExtensions
{
	public static SpinWheelSlotDefinition GetRandomSlot(this List<SpinWheelSlotDefinition> items, float normalizedRandomValue, Game game)
	{
		if (items.Count == 0)
			return null;

		List<SpinWheelSlotDefinition> itemsToUse = new List<SpinWheelSlotDefinition>();
		for (int i = 0; i < items.Count; i++)
		{
			SpinWheelSlotDefinition item = items[i];
			// A token slot stays in the pool only when its token exists in the config and is still
			// locked.
			if (item.Prize == DailyEventPrize.Token)
			{
				TokenDefinition token = item.GetTokenFromID(game.Director.ConfigurationManager.Config.Tokens, item.PrizeData);
				if (token != null && !game.Director.UserSettings.Tokens.IsTokenUnlocked(token))
				{
					itemsToUse.Add(item);
				}
			}
			else
			{
				itemsToUse.Add(item);
			}
		}

		// Returns null if the list was empty or every slot was filtered out.
		if (itemsToUse.Count == 0)
			return null;

		int totalWeight = 0;
		for (int i = 0; i < itemsToUse.Count; i++)
		{
			totalWeight += itemsToUse[i].Weight;
		}

		// For weights 10 and 30 with r = 0.3, value is 12: it fails 12 ≤ 10 and passes 12 ≤ 40, so
		// the second slot wins. With r = 0 the first slot wins.
		float value = Mathf.RoundToInt(totalWeight * normalizedRandomValue);
		float partialValue = 0;

		for (int i = 0; i < itemsToUse.Count; i++)
		{
			if (value <= partialValue + itemsToUse[i].Weight)
				return itemsToUse[i];

			partialValue += itemsToUse[i].Weight;
		}

		// Reached only when value is above the total weight.
		return itemsToUse[0];
	}

	/// <summary>
	/// Returns the first wheel whose category matches exactly, or null.
	/// </summary>
	public static SpinWheelDefinition GetWheelFromCategory(this List<SpinWheelDefinition> wheelList, string boardCategory)
	{
		for (int i = 0; i < wheelList.Count; i++)
		{
			if (wheelList[i].BoardCategory == boardCategory)
				return wheelList[i];
		}

		return null;
	}
}
