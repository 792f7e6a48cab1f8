/// <summary>
/// Board rarity tiers, declared from Common up to Legendary.
/// </summary>
public enum BoardRarity
{
    Common,
    Rare,
    Epic,
    Legendary
}
