/*
 * Drives the map dot for one travel theme: it shows whether the theme is locked, bought or
 * current, its price, and its download state, and it handles buying, downloading and travelling to
 * the theme. Initialize binds the game and theme and registers the purchase callback. UpdateUI
 * stores the TravelWorld that the purchase and download handlers reuse later, so it has to run
 * before those handlers fire.
 */
using Solaris.CoreUI;
using UnityEngine;

public class TravelThemeDot : MonoBehaviour
{
    public TravelThemeIcon icon;
    public BuyButton buyButton;

    public GameObject lockedPivot;
    public GameObject unlockedPivot;

    public GameObject youAreHere;

    public GameObject travelButton;

    public GameObject notPurchasedPivot;
    public GameObject purchasedPivot;

    public TransformAnimator selectedAnimator;

    public GameObject downloadedPivot;
    public GameObject notDownloadedPivot;
    public GameObject downloadingPivot;
    public GameObject errorDownloadingPivot;

    private Game game;
    private TravelWorld travelWorld;

    /// <summary>
    /// Setting the property to false also resets the animated transform to unit scale, so no
    /// mid-animation scale is left behind.
    /// </summary>
    public bool Selected
    {
        get
        {
            return selectedAnimator.enabled;
        }
        set
        {
            selectedAnimator.enabled = value;
            if (value == false)
            {
                selectedAnimator.transform.localScale = UnityEngine.Vector3.one;
            }
        }
    }

    public TravelTheme TravelTheme { get; private set; }

    private void DownloadButtonClicked(UIEvent e)
    {
        ThemeManager.Instance.ThemeDownloader.StartDownload(this.TravelTheme.ThemeType);
        // Refreshes the dot right away, so it switches to its downloading state.
        this.UpdateUI(this.travelWorld);
    }

    public void Initialize(Game game, TravelTheme travelTheme)
    {
        this.game = game;
        this.TravelTheme = travelTheme;

        this.buyButton.OnPurchase(this.OnPurchase);

        this.icon.SetTheme(travelTheme.ThemeType);
    }

    /// <summary>
    /// Only a successful purchase records the theme as owned, fires a BuyTheme event whose data is
    /// the same theme-name string that TravelWorld puts in a BuyTheme mission, saves the user
    /// settings, refreshes the dot and shows the unlock overlay.
    /// </summary>
    private void OnPurchase(bool succes)
    {
        if (succes == true)
        {
            this.game.Director.UserSettings.Travel.BuyTheme(this.TravelTheme.ThemeType);
            this.game.Director.GameEventManager.FireEvent(GameEventType.BuyTheme, 1, true, this.TravelTheme.ThemeType.ToString());
            this.game.SaveUserSettings();

            this.UpdateUI(travelWorld);

            game.GameMenu.OverlayViews.PushView<ThemeUnlockedView>().Show(this.TravelTheme.ThemeType);
        }
    }

    public void StartCelebration()
    {

    }

    private void TravelButtonClicked(UIEvent e)
    {
        this.game.TravelToTheme(this.TravelTheme.ThemeType);
    }

    public void UpdateUI(TravelWorld travelWorld)
    {
        TravelCharacter travelCharacter;

        this.travelWorld = travelWorld;

        bool isUnlocked = travelWorld.IsThemeUnlocked(this.game.Director.UserSettings.Travel, TravelTheme, out travelCharacter);

        lockedPivot.SetActive(!isUnlocked);
        unlockedPivot.SetActive(isUnlocked);

        bool isBought = this.game.Director.UserSettings.Travel.IsThemeOwned(this.TravelTheme.ThemeType);

        this.notPurchasedPivot.SetActive(!isBought);
        this.purchasedPivot.SetActive(isBought);

        bool isCurrentlyTravelledTo = (this.TravelTheme.ThemeType == ThemeManager.Instance.CurrentTheme);
        
        travelButton.SetActive( ! isCurrentlyTravelledTo );

        this.youAreHere.SetActive(isCurrentlyTravelledTo);

        // When the configuration has no price for this theme, a fallback price with a fixed normal
        // bucks amount is used.
        PriceDefinition price = PriceDefinitionExtensions.GetPrice(this.game.Director.ConfigurationManager.Config.ThemePrices, this.TravelTheme.ThemeType.ToString());

        if(price == null)
        {
            price = new PriceDefinition()
            {
                NormalBucksPrice = 25,
            };
        }

        this.buyButton.UpdateUI(this.game, price);

        // All four download pivots are cleared first, so exactly one of them ends up active.
        this.downloadedPivot.SetActive(false);
        this.notDownloadedPivot.SetActive(false);
        this.downloadingPivot.SetActive(false);
        this.errorDownloadingPivot.SetActive(false);

        ThemeAssetDownloader downloader = ThemeManager.Instance.ThemeDownloader;

        if (downloader.IsThemeDownloaded(this.TravelTheme.ThemeType) == true)
        {
            this.downloadedPivot.SetActive(true);
        }
        else
        {
            ThemeAssetDownloader.DownloadingTheme downloadingTheme;
            if(downloader.TryGetDownloadingTheme(this.TravelTheme.ThemeType, out downloadingTheme) == true)
            {
                // A download that has finished but is not reported as downloaded is shown as an
                // error.
                if(downloadingTheme.isFinished == true)
                {
                    this.errorDownloadingPivot.SetActive(true);
                }
                else
                {
                    this.downloadingPivot.SetActive(true);

                    // Assigning the handler replaces any earlier one, so repeated refreshes don't
                    // stack callbacks; the handler clears itself and then refreshes the dot once.
                    downloadingTheme.OnFinished = () =>
                    {
                        downloadingTheme.OnFinished = null;

                        this.UpdateUI(travelWorld);
                    };

                    downloadingTheme.OnProgress = (p) =>
                    {

                    };
                }
            }
            else
            {
                this.notDownloadedPivot.SetActive(true);
            }
        }
    }
}
