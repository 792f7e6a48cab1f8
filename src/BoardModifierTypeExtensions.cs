/// <summary>
/// Maps each board modifier type to its localized display string. Any type not listed returns an
/// empty string.
/// </summary>
public static class BoardModifierTypeExtensions
{
    public static string LocalizedName(this BoardDatabase.BoardModifierType type)
    {
        switch (type) {
            case BoardDatabase.BoardModifierType.Score:
                return NGUILocalization.Get ("MODIFIER_SCORE");
            case BoardDatabase.BoardModifierType.Coin:
                return NGUILocalization.Get ("MODIFIER_COIN");
            case BoardDatabase.BoardModifierType.CoinStreak:
                return NGUILocalization.Get ("COINSTREAK");
        }

        return string.Empty;
    }
}
