using System.Collections.Generic;

/// <summary>
/// The game's tunable content: shop, store products, daily events, tokens, wheels, prices and
/// links. Read from JSON; lists are never null.
/// </summary>
public class Configuration
{

    public Configuration()
    {
        this.ShopItems = new List<ShopItem>();
        this.ShopBucks = new List<ShopItem>();
        this.MissionItems = new List<ShopItem>();
        this.InAppProducts = new List<InAppProductTactileInfo>();
        this.DailyEvents = new List<DailyEventDefinition>();
        this.Tokens = new List<TokenDefinition>();
        this.SpinWheels = new List<SpinWheelDefinition>();
        this.BoardPrices = new Dictionary<string, PriceDefinition>();
        this.ThemePrices = new Dictionary<string, PriceDefinition>();
        this.CharacterRankGatePrices = new List<CharacterRankGatePrice>();
        this.AttentionGroups = new List<AttentionGroup>();
        this.PowerupDurations = new PowerupDurations();
        this.LeagueParticipationRewards = new List<ParticipationReward>();
        this.TournamentParticipationRewards = new List<ParticipationReward>();
        this.TournamentPlacementPrizes = new List<CompetitionPlacementPrize>();
    }

    #region Shop

    [JsonSerializable("shopItems", JsonOption.Container, typeof(ShopItem))]
    public List<ShopItem> ShopItems { get; set; }

    /// <summary>
    /// The bucks packs of the buy-currency view; each needs an entry in InAppProducts.
    /// </summary>
    [JsonSerializable("shopBucks", JsonOption.Container, typeof(ShopItem))]
    public List<ShopItem> ShopBucks { get; set; }

    /// <summary>
    /// The first item is the price of skipping a mission.
    /// </summary>
    [JsonSerializable("missionItems", JsonOption.Container, typeof(ShopItem))]
    public List<ShopItem> MissionItems { get; set; }

    [JsonSerializable("inAppProducts", JsonOption.Container, typeof(InAppProductTactileInfo))]
    public List<InAppProductTactileInfo> InAppProducts { get; set; }

    #endregion

    #region Events and prizes

    [JsonSerializable("dailyEvents", JsonOption.Container, typeof(DailyEventDefinition))]
    public List<DailyEventDefinition> DailyEvents { get; set; }

    [JsonSerializable("enableSpecialEvent")]
    public bool EnableSpecialEvent { get; set; }

    [JsonSerializable("tokens", JsonOption.Container, typeof(TokenDefinition))]
    public List<TokenDefinition> Tokens { get; set; }

    [JsonSerializable("spinWheels", JsonOption.Container, typeof(SpinWheelDefinition))]
    public List<SpinWheelDefinition> SpinWheels { get; set; }

    /// <summary>
    /// Diamonds given by the daily login bonus.
    /// </summary>
    [JsonSerializable("dailyLoginBonus")]
    public int DailyLoginBonus { get; set; }

    [JsonSerializable("leagueParticipationRewards", JsonOption.Container, typeof(ParticipationReward))]
    public List<ParticipationReward> LeagueParticipationRewards { get; set; }

    [JsonSerializable("tournamentParticipationRewards", JsonOption.Container, typeof(ParticipationReward))]
    public List<ParticipationReward> TournamentParticipationRewards { get; set; }

    /// <summary>
    /// The prize of each placement on the friends' score board, first place first.
    /// </summary>
    [JsonSerializable("tournamentPlacementPrizes", JsonOption.Container, typeof(CompetitionPlacementPrize))]
    public List<CompetitionPlacementPrize> TournamentPlacementPrizes { get; set; }

    #endregion

    #region Prices

    /// <summary>
    /// Keyed by board name.
    /// </summary>
    [JsonSerializable("boardPrices", JsonOption.Container, typeof(PriceDefinition))]
    public Dictionary<string, PriceDefinition> BoardPrices { get; set; }

    /// <summary>
    /// Keyed by ThemeTypes name.
    /// </summary>
    [JsonSerializable("themePrices", JsonOption.Container, typeof(PriceDefinition))]
    public Dictionary<string, PriceDefinition> ThemePrices { get; set; }

    [JsonSerializable("characterRankDefaultBucksPrice")]
    public int CharacterRankDefaultBucksPrice { get; set; }

    [JsonSerializable("characterRankGatePrices", JsonOption.Container, typeof(CharacterRankGatePrice))]
    public List<CharacterRankGatePrice> CharacterRankGatePrices { get; set; }

    #endregion

    #region Settings

    [JsonSerializable("attentionGroups", JsonOption.Container, typeof(AttentionGroup))]
    public List<AttentionGroup> AttentionGroups { get; set; }

    [JsonSerializable("powerupDurations", JsonOption.Embedded)]
    public PowerupDurations PowerupDurations { get; set; }

    /// <summary>
    /// Null when the server does not name a live version.
    /// </summary>
    [JsonSerializable("liveVersion", JsonOption.Embedded)]
    public LiveVersionConfig LiveVersionConfig { get; set; }

    [JsonSerializable("facebookLikeNormalUrl")]
    public string FacebookLikeNormalUrl { get; set; }

    [JsonSerializable("facebookLikeAppUrl")]
    public string FacebookLikeAppUrl { get; set; }

    [JsonSerializable("twitterFollowNormalUrl")]
    public string TwitterFollowNormalUrl { get; set; }

    [JsonSerializable("twitterFollowAppUrl")]
    public string TwitterFollowAppUrl { get; set; }

    #endregion

    /// <summary>
    /// The first shop item of the type, or null.
    /// </summary>
    public ShopItem FindShopItem(ShopItemType type)
    {
        for (int i = 0; i < this.ShopItems.Count; i++)
        {
            if (this.ShopItems[i].Type == type)
            {
                return this.ShopItems[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The store product listed under the partial identifier, or null.
    /// </summary>
    public InAppProductTactileInfo FindInAppProductInfoFromPartialId(string partialId)
    {
        for (int i = 0; i < this.InAppProducts.Count; i++)
        {
            if (this.InAppProducts[i].PartialIdentifier == partialId)
            {
                return this.InAppProducts[i];
            }
        }
        return null;
    }
}
