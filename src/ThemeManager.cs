using System;
using UnityEngine;

/// <summary>
/// The world-tour theme being played, kept across starts, and the loading of its assets.
/// </summary>
public class ThemeManager
{

    private const string PREFS_CURRENT_THEME = "CurrentTheme";

    public const ThemeTypes DefaultTheme = ThemeTypes.NewYork;

    private static ThemeManager instance;

    private ThemeManager()
    {
        this.ThemeDownloader = new ThemeAssetDownloader();
    }

    public static ThemeManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ThemeManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Read from the saved preferences each time, so it follows the save file in use.
    /// </summary>
    public ThemeTypes CurrentTheme
    {
        get { return (ThemeTypes)TactilePlayerPrefs.GetInt(PREFS_CURRENT_THEME, (int)DefaultTheme); }
        set
        {
            TactilePlayerPrefs.SetInt(PREFS_CURRENT_THEME, (int)value);
            PlayerPrefs.Save();
        }
    }

    public ThemeAssetDownloader ThemeDownloader { get; private set; }

    /// <summary>
    /// A theme's assets come from Resources, so it keeps nothing of the configuration.
    /// </summary>
    public void SetConfigurationManager(ConfigurationManager configurationManager)
    {
    }

    /// <summary>
    /// The current theme's version of the asset (under "CurrentTheme/path"), or else the shared one.
    /// </summary>
    public UnityEngine.Object LoadAsset(string path, Type type)
    {
        UnityEngine.Object asset = Resources.Load(this.CurrentTheme + "/" + path, type);
        if (asset == null)
        {
            asset = Resources.Load(path, type);
        }
        return asset;
    }
}
