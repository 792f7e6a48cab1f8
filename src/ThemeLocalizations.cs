using System;

/// <summary>
/// Theme names: board categories and mission data name themes by their ThemeTypes name.
/// </summary>
public static class ThemeLocalizations
{

    /// <summary>
    /// False for an ID that is not exactly the name of a theme, and for None.
    /// </summary>
    public static bool TryGetThemeFromID(string id, out ThemeTypes theme)
    {
        theme = ThemeTypes.None;
        if (id == null || !Enum.IsDefined(typeof(ThemeTypes), id))
        {
            return false;
        }
        theme = (ThemeTypes)Enum.Parse(typeof(ThemeTypes), id);
        return theme != ThemeTypes.None;
    }

    /// <summary>
    /// The localized name, text key "THEME_" + the upper-case theme name.
    /// </summary>
    public static string GetName(ThemeTypes theme)
    {
        return Language.Get("THEME_" + theme.ToString().ToUpperInvariant());
    }
}
