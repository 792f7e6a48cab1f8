/// <summary>
/// The world-tour themes. Values run from 0 in declaration order: the spin button turns an index of
/// Enum.GetNames back into a theme.
/// </summary>
public enum ThemeTypes
{
    None = -1,
    NewYork,
    Rio,
    SF,
    HA,
    XM,
    SHA,
    PAR,
    SYD,
    VEGAS,
    CAIRO,
    MONTREAL,
    HAWAII,
    HAUNTED,
    CHRISTMAS
}
