/*
 * Serializable record of one daily event: its date, mission IDs, and prize type, amount and extra
 * data, each with a JSON key. Equals compares every field plus the mission lists. GetDayID turns
 * the date into a day ID at local midnight. GetPrizeDescription builds localized prize text, and
 * GetRealPrize replaces an already unlocked token prize with a fixed coin prize. Token lookups
 * match PrizeData against token IDs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DailyEventDefinition {
    //--------------------------------------------------------------------------
    #region Point Properties
    //--------------------------------------------------------------------------

    [JsonSerializable("day")]
    public int Day { get; set; }

    [JsonSerializable("missionIDs", JsonOption.Container, typeof(string))]
	public List<string> MissionIDs { get; set; }

    [JsonSerializable("month")]
    public int Month { get; set; }

    [JsonSerializable("prize")]
    public DailyEventPrize Prize { get; set; }

    [JsonSerializable("prizeAmount")]
    public int PrizeAmount { get; set; }

    [JsonSerializable("prizeData")]
    public string PrizeData { get; set; }

    [JsonSerializable("year")]
    public int Year { get; set; }

    //--------------------------------------------------------------------------
    #endregion

    //--------------------------------------------------------------------------
    #region Public Functions
    //--------------------------------------------------------------------------

    public bool Equals( DailyEventDefinition d )
    {
        // A null argument is never equal. PrizeData uses string equality, so two nulls match.
        if( d == null )
        {
            return false;
        }

        //test value members
        if( ( d.Day != this.Day ) ||
            ( d.Month != this.Month ) ||
            ( d.Year != this.Year ) ||
            ( this.Prize != d.Prize ) ||
            ( this.PrizeAmount != d.PrizeAmount ) ||
            ( this.PrizeData != d.PrizeData ) )
        {
            return false;
        }

        //test list membership
        if( ( d.MissionIDs != null ) ||
            ( this.MissionIDs != null ) )
        {
            if( ( d.MissionIDs != null ) &&
                ( this.MissionIDs == null ) )
            {
                return false;
            }
            if( ( d.MissionIDs == null ) &&
                ( this.MissionIDs != null ) )
            {
                return false;
            }

            if( d.MissionIDs.Count != this.MissionIDs.Count )
            {
                return false;
            }

            for( int i = 0; i < d.MissionIDs.Count; i++ )
            {
                if( !this.MissionIDs.Contains( d.MissionIDs[i] ) )
                {
                    //not equal if a membership test fails
                    return false;
                }
            }
        }

        return true;
    }

	public int GetDayID(){
		// The date is built at local midnight; DateTime throws ArgumentOutOfRangeException for an
		// invalid date such as month 0 or day 31 in a 30-day month.
		return DateHelper.GetDayIDFromDate (new DateTime(Year, Month, Day, 0, 0, 0, DateTimeKind.Local));
	}

    /// <summary>
    /// Picks the singular key when PrizeAmount is exactly 1 and the plural key otherwise. For 1500
    /// coins the result is FormatNumber(1500), a space, then the COINS text.
    /// </summary>
    public string GetPrizeDescription(List<TokenDefinition> tokens, TokenManager tokenManager)
    {
        switch (Prize)
        {
            case DailyEventPrize.Coins:
                return Language.FormatNumber(PrizeAmount) + " " + ((PrizeAmount == 1) ? Language.Get("COIN") : Language.Get("COINS"));

            case DailyEventPrize.Bucks:
                return Language.FormatNumber(PrizeAmount) + " " + ((PrizeAmount == 1) ? Language.Get("BUCK") : Language.Get("BUCK_PLURAL"));

            case DailyEventPrize.GearBox:
                // GearBox and SuperGearBox use the same key for both counts.
                return Language.FormatNumber(PrizeAmount) + " " + ((PrizeAmount == 1) ? Language.Get("GEARBOX") : Language.Get("GEARBOX"));

            case DailyEventPrize.SuperGearBox:
                return Language.FormatNumber(PrizeAmount) + " " + ((PrizeAmount == 1) ? Language.Get("SUPERBOX") : Language.Get("SUPERBOX"));

            case DailyEventPrize.FinalBlast:
                return Language.FormatNumber(PrizeAmount) + " " + ((PrizeAmount == 1) ? Language.Get("FINAL_BLAST") : Language.Get("FINAL_BLAST_PLURAL"));

            case DailyEventPrize.Headstart:
                return Language.FormatNumber(PrizeAmount) + " " + ((PrizeAmount == 1) ? Language.Get("HEAD_START") : Language.Get("HEADSTART_PLURAL"));

            case DailyEventPrize.Shield:
                return Language.FormatNumber(PrizeAmount) + " " + ((PrizeAmount == 1) ? Language.Get("FORCE_FIELD") : Language.Get("FORCE_FIELD_PLURAL"));

            case DailyEventPrize.Token:
                string nameString = null;
                // tokenDef stays null when no token ID equals PrizeData, and the name then becomes
                // an empty string.
                TokenDefinition tokenDef = GetTokenFromID(tokens, PrizeData);
                if (tokenDef != null)
                {
                    nameString = tokenManager.GetTokenEntityName(tokenDef);
                }
                // The localized format receives the formatted amount as {0} and the token's entity
                // name as {1}.
                return string.Format((PrizeAmount == 1) ? Language.Get("TOKEN_PRIZE_TEXT_SINGULAR") : Language.Get("TOKEN_PRIZE_TEXT_PLURAL"), Language.FormatNumber(PrizeAmount), (nameString!= null)? nameString: string.Empty);

            default:
                // Any other prize falls back to the amount followed by the enum member name.
                return string.Format("{0} {1}", Language.FormatNumber(PrizeAmount), Prize.ToString());
        }
    }
    //--------------------------------------------------------------------------
    #endregion

    public DailyEventDefinition GetRealPrize(List<TokenDefinition> tokens, TokenManager tokenManager)
    {
        // An unlocked token prize yields a new definition with only Prize set to Coins and
        // PrizeAmount set to 5000; its date, missions and PrizeData keep their defaults. Every
        // other case returns this same instance.
        if (Prize == DailyEventPrize.Token)
        {
            TokenDefinition tokenDefinition = GetTokenFromID(tokens, PrizeData);
            if (tokenManager.IsTokenUnlocked(tokenDefinition))
            {
                DailyEventDefinition coinsDef = new DailyEventDefinition();
                coinsDef.Prize = DailyEventPrize.Coins;
                coinsDef.PrizeAmount = 5000;
                return coinsDef;
            }
        }
        return this;
    }

    private TokenDefinition GetTokenFromID(List<TokenDefinition> tokens, string ID)
    {
        // Linear scan that returns the first token whose ID equals the given string, or null when
        // none does.
        for (int i = 0; i < tokens.Count; i++)
        {
            if (tokens[i].ID == ID)
            {
                return tokens[i];
            }
        }
        return null;
    }
}
