/*
 * Holds one wheel's configuration as read through the JSON attributes: the prize pools for board
 * and blank positions, the board category, a level range and a price. The board category selects
 * the boards on the wheel and keys its spin history. CreateDefaultWheel builds such a wheel in
 * code instead of from data.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpinWheelDefinition
{
	/// <summary>
	/// The pool that replaces a board the player has already maxed out.
	/// </summary>
	[JsonSerializable("boardSlots", JsonOption.Container, typeof(SpinWheelSlotDefinition))]
	public List<SpinWheelSlotDefinition> BoardSlots { get; set; }

	/// <summary>
	/// The pool that fills the position after each board, or every position when the category has
	/// no boards.
	/// </summary>
	[JsonSerializable("blankSlots", JsonOption.Container, typeof(SpinWheelSlotDefinition))]
	public List<SpinWheelSlotDefinition> BlankSlots { get; set; }

	/// <summary>
	/// Used to look up boards, to find wheels by category, and as the history key in
	/// SpinWheelManager.
	/// </summary>
	[JsonSerializable("boardCategory")]
	public string BoardCategory { get; set; }

	[JsonSerializable("minLevelsToGive")]
	public int MinLevelsToGive { get; set; }

	[JsonSerializable("maxLevelsToGive")]
	public int MaxLevelsToGive { get; set; }

	[JsonSerializable("price", JsonOption.Embedded)]
	public PriceDefinition Price { get; set; }
	
	/// <summary>
	/// Fallback wheel costing 1000 coins with one blank slot paying 1000 to 5000 coins; it has no
	/// BoardSlots, and its board category is the one the caller passes.
	/// </summary>
	public static SpinWheelDefinition CreateDefaultWheel(string boardCategory)
	{
		SpinWheelDefinition spinWheel = new SpinWheelDefinition();
		spinWheel.BoardCategory = boardCategory;
		
		PriceDefinition priceDefinition = new PriceDefinition();
		priceDefinition.NormalCoinPrice = 1000;
		spinWheel.Price = priceDefinition;
		
		spinWheel.MinLevelsToGive = 1;
		spinWheel.MaxLevelsToGive = 1;
		
		List<SpinWheelSlotDefinition> blankWheelSlots = new List<SpinWheelSlotDefinition>();
		SpinWheelSlotDefinition blankWheelSlot = new SpinWheelSlotDefinition();
		blankWheelSlot.AmountMin = 1000;
		blankWheelSlot.AmountMax = 5000;
		blankWheelSlot.Prize = DailyEventPrize.Coins;
		// With one slot the weight makes no difference: round(10 × r) is always at most 10, so
		// GetRandomSlot always returns this slot.
		blankWheelSlot.Weight = 10;
		blankWheelSlots.Add(blankWheelSlot);
		spinWheel.BlankSlots = blankWheelSlots;
		
		return spinWheel;
	}
}
