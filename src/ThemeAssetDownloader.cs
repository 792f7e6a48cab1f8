using System;

/// <summary>
/// Theme assets ship with the game in Resources/, so every theme counts as downloaded and none is
/// ever being downloaded.
/// </summary>
public class ThemeAssetDownloader
{

    public bool IsThemeDownloaded(ThemeTypes theme)
    {
        return true;
    }

    /// <summary>
    /// The download of the theme that is still running, if any.
    /// </summary>
    public bool TryGetDownloadingTheme(ThemeTypes theme, out DownloadingTheme downloadingTheme)
    {
        downloadingTheme = null;
        return false;
    }

    /// <summary>
    /// Every theme is already there, so there is nothing to fetch.
    /// </summary>
    public void StartDownload(ThemeTypes theme)
    {
    }

    public class DownloadingTheme
    {

        public bool isFinished;
        public Action OnFinished;
        public Action<float> OnProgress;
    }
}
