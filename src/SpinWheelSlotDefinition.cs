/*
 * Describes one wheel prize as loaded from JSON. CreateInstance copies it and rolls a concrete
 * amount into CurrentAmount. GetPrizeDescription turns that amount into localized text, looking up
 * token names when the prize is a token.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpinWheelSlotDefinition
{
	[JsonSerializable("amountMin")]
	public int AmountMin { get; set; }

	[JsonSerializable("amountMax")]
	public int AmountMax { get; set; }

	[JsonSerializable("prize")]
	public DailyEventPrize Prize { get; set; }
	
	[JsonSerializable("prizeData")]
	public string PrizeData { get; set; }
	
	[JsonSerializable("weight")]
	public int Weight { get; set; }
	
	/// <summary>
	/// Only CreateInstance assigns this, so a definition not made through it keeps 0.
	/// </summary>
	public int CurrentAmount { get; private set; }
	
	public SpinWheelSlotDefinition CreateInstance()
	{
		SpinWheelSlotDefinition instance = new SpinWheelSlotDefinition();
		instance.AmountMin = AmountMin;
		instance.AmountMax = AmountMax;
		instance.Prize = Prize;
		instance.PrizeData = PrizeData;
		instance.Weight = Weight;
		instance.CurrentAmount = GetPrizeAmount();
		return instance;
	}

	private int GetPrizeAmount()
	{
		// The upper bound is raised by one because integer Random.Range excludes its maximum.
		// Coins are rounded up to a multiple of 500: 1234 becomes 1500, while 1000 stays 1000.
		int amount = Random.Range(AmountMin, AmountMax + 1);
		if (Prize == DailyEventPrize.Coins)
			amount = Mathf.CeilToInt(amount/500.0f)*500;
		return amount;
	}
	
	/// <summary>
	/// Uses the singular key only when the amount is exactly 1. For tokens the amount and token
	/// name fill a localized format, with an empty name if the token is not found; other prizes
	/// show the number followed by the enum name.
	/// </summary>
	public string GetPrizeDescription(List<TokenDefinition> tokens, TokenManager tokenManager)
	{
		int amount = CurrentAmount;
		switch (Prize)
		{
			case DailyEventPrize.Coins:
				return Language.FormatNumber(amount) + " " + Language.Get((amount == 1) ? "COIN" : "COINS");
			case DailyEventPrize.Bucks:
				return Language.FormatNumber(amount) + " " + Language.Get((amount == 1) ? "BUCK" : "BUCK_PLURAL");
			case DailyEventPrize.GearBox:
				return Language.FormatNumber(amount) + " " + Language.Get((amount == 1) ? "GEARBOX" : "GEARBOX");
			case DailyEventPrize.SuperGearBox:
				return Language.FormatNumber(amount) + " " + Language.Get((amount == 1) ? "SUPERBOX" : "SUPERBOX");
			case DailyEventPrize.FinalBlast:
				return Language.FormatNumber(amount) + " " + Language.Get((amount == 1) ? "FINAL_BLAST" : "FINAL_BLAST_PLURAL");
			case DailyEventPrize.Headstart:
				return Language.FormatNumber(amount) + " " + Language.Get((amount == 1) ? "HEAD_START" : "HEADSTART_PLURAL");
			case DailyEventPrize.Shield:
				return Language.FormatNumber(amount) + " " + Language.Get((amount == 1) ? "FORCE_FIELD" : "FORCE_FIELD_PLURAL");
			case DailyEventPrize.Token:
				string tokenName = null;
				TokenDefinition token = GetTokenFromID(tokens, PrizeData);
				if (token != null)
				{
					tokenName = tokenManager.GetTokenEntityName(token);
				}
				return string.Format(Language.Get((amount == 1) ? "TOKEN_PRIZE_TEXT_SINGULAR" : "TOKEN_PRIZE_TEXT_PLURAL"), Language.FormatNumber(amount), tokenName != null ? tokenName : string.Empty);
			default:
				return string.Format("{0} {1}", Language.FormatNumber(amount), Prize);
		}
	}

	/// <summary>
	/// Linear search that returns the first token with a matching ID, or null.
	/// </summary>
	public TokenDefinition GetTokenFromID(List<TokenDefinition> tokens, string ID)
	{
		for (int i = 0; i < tokens.Count; i++)
		{
			if (tokens[i].ID == ID)
				return tokens[i];
		}

		return null;
	}
}
