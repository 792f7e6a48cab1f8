using System;
using System.Collections.Generic;

/// <summary>
/// Theme assets ship with the game in Resources/, so every theme counts as downloaded and a
/// download that is started finishes at once.
/// </summary>
public class ThemeAssetDownloader {

    private readonly Dictionary<ThemeTypes, DownloadingTheme> downloads = new Dictionary<ThemeTypes, DownloadingTheme>();

    public bool IsThemeDownloaded(ThemeTypes theme) {
        return true;
    }

    /// <summary>
    /// The download of the theme that is still running, if any.
    /// </summary>
    public bool TryGetDownloadingTheme(ThemeTypes theme, out DownloadingTheme downloadingTheme) {
        return this.downloads.TryGetValue(theme, out downloadingTheme);
    }

    public void StartDownload(ThemeTypes theme) {
        DownloadingTheme download = new DownloadingTheme();
        this.downloads[theme] = download;
        download.Finish();
        this.downloads.Remove(theme);
    }

    public class DownloadingTheme {

        public bool isFinished;
        public Action OnFinished;
        public Action<float> OnProgress;

        public void Finish() {
            this.isFinished = true;
            if (this.OnProgress != null) {
                this.OnProgress(1f);
            }
            if (this.OnFinished != null) {
                this.OnFinished();
            }
        }
    }
}
