/*
 * Keeps, per wheel id, a JSON-persisted count of spins in a row that gave no new board. It then
 * decides whether the next spin must award a board.
 */
using System.Collections.Generic;

public class SpinWheelManager
{
	public class WheelHistory
	{
		[JsonSerializable("bc")]
		public int BlanksInRow { get; set; }
	}
	
	/// <summary>
	/// Added to the number of boards owned, so the blank streak needed grows with each board owned.
	/// </summary>
	public static int blanksInRowBeforeABoardIsGuaranteed = 2;
	
	[JsonSerializable("wheelHistories", JsonOption.Container, typeof(WheelHistory))]
	Dictionary<string, WheelHistory> wheelHistories { get; set; }

	public SpinWheelManager()
	{
		wheelHistories = new Dictionary<string, WheelHistory>();
	}

	/// <summary>
	/// A null id is ignored; a blank adds one to the streak and a board resets it to 0.
	/// </summary>
	public void AddPrize(string wheelID, bool wasPrizeABlank)
	{
		if (wheelID != null)
		{
			WheelHistory wheelHistory = GetWheelHistory(wheelID);
			if (wasPrizeABlank)
			{
				wheelHistory.BlanksInRow ++;
			}
			else
			{
				wheelHistory.BlanksInRow = 0;
			}
		}
	}

	WheelHistory GetWheelHistory(string wheelID)
	{
		if (wheelID == null)
			return null;

		WheelHistory wheelHistory;
		if (!wheelHistories.TryGetValue(wheelID, out wheelHistory))
		{
			wheelHistory = new WheelHistory();
			// A new "Newbie" history starts at int.MaxValue, so its first check already guarantees
			// a board.
			wheelHistory.BlanksInRow = (wheelID == "Newbie") ? int.MaxValue : 0;
			wheelHistories.Add(wheelID, wheelHistory);
		}
		
		return wheelHistory;
	}

	public bool IsBoardGuaranteed(string wheelID, int boardsInCategory)
	{
		if (wheelID == null)
			return false;

		// For example, owning 3 boards in the category requires 2 + 3 = 5 blanks in a row.
		return GetWheelHistory(wheelID).BlanksInRow >= blanksInRowBeforeABoardIsGuaranteed + boardsInCategory;
	}
}
