/*
 * Shows coin and diamond balances on two labels. While enabled it updates them from
 * CurrencyManager change events and animates the count over half a second on two manually stepped
 * fibers advanced from Update. OnEnable hooks the events only if Initialize has already supplied a
 * currency manager; otherwise nothing is subscribed until the next enable. The buy button pushes a
 * BuyCurrencyView on a pooled fiber, pausing the game outside the main menu until the view
 * finishes. A sale sticker shows when any shop bucks item has an on-sale product entry, and it is
 * rechecked when the configuration updates.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using Fibers;

public class CurrencyBar : MonoBehaviour {

    //--------------------------------------------------------------------------
    #region Public Members
    //--------------------------------------------------------------------------

    public UILabel coinsLabel;
    public UILabel diamondsLabel;
    public GameObject saleSticker;

    //--------------------------------------------------------------------------
    #endregion

    //--------------------------------------------------------------------------
    #region Private Members
    //--------------------------------------------------------------------------

    private bool animateCurrency;
    /// <summary>
    /// Both fibers use FiberBucket.Manual and advance only through the Step calls in Update.
    /// </summary>
    private Fiber bucksFiber;
    /// <summary>
    /// Set for the duration of ShowBuy so BuyButtonClicked ignores repeated clicks.
    /// </summary>
    private bool buying;
    private Fiber coinFiber;
    private CurrencyManager currency;
    private bool dontUpdateOnEnable;
    private Game game;
    /// <summary>
    /// Reset to -1 in Initialize and OnEnable, so the first diamond change after enabling always
    /// passes the comparison in HandleCurrencyDiamondChanged.
    /// </summary>
    private int lastBucks;
    private int lastCoins;
    private ViewDirector viewDirector;
    /// <summary>
    /// Capacity and maximum capacity are both 64, so the builder never reallocates; both label
    /// animations write into this same instance.
    /// </summary>
    private StringBuilder sbCache = new StringBuilder(64, 64);

    //--------------------------------------------------------------------------
    #endregion

    //--------------------------------------------------------------------------
    #region Private Methods
    //--------------------------------------------------------------------------

    private IEnumerator AnimateLabel (UILabel label, StringBuilder stringBuilder, int source, int dest, float duration) {
        // This handler, yielded as Fiber.OnExit, writes dest to the label. It is yielded before
        // the animation loop, so it is in place before the first animated frame.
        yield return new Fiber.OnExit (delegate () {
            stringBuilder.Length = 0; 
            stringBuilder.AppendWithThousandsSeparatorNoAlloc(dest);  
            label.text = stringBuilder.ToString();
            label.MarkAsChanged(); 
            
        });
        
        float timer = 0f;
        while (true) {
            // Progress is clamped to 0..1. With duration 0.5 and timer 0.25, progress is 0.5, so
            // animating 1000 to 2000 shows 1500.
            float progress = Mathf.Clamp01 (timer / duration);
            float value = Mathf.Lerp (source, dest, progress);
            stringBuilder.Length = 0;
            stringBuilder.AppendWithThousandsSeparatorNoAlloc (Mathf.RoundToInt(value));
            label.text = stringBuilder.ToString();
            label.MarkAsChanged();
            // The check runs after the label is written, so one more pass happens once timer
            // exceeds duration, and that pass shows dest at progress 1.
            if (timer <= duration) {
                timer += Time.deltaTime;
                yield return null;
            } else {
                break;
            }
        }

        yield break;
    }

    private IEnumerator ShowBuy () {
        
        // Pause is forced only outside the main menu, and the OnExit handler restores whatever
        // pause state existed before.
        if (game.CurrentState != Game.State.MainMenu) {
            bool wasPaused = game.Paused;
            
            yield return new Fiber.OnExit (delegate () { 
                game.Paused = wasPaused; 
            });
            
            game.Paused = true;
        }

        buying = true;

        BuyCurrencyView view = viewDirector.PushView<BuyCurrencyView>();

        // Polls once per fiber step until the pushed view reports Finished.
        while (!view.Finished) {
            yield return null;
        }

        buying = false;
    }

    //--------------------------------------------------------------------------
    #endregion

    //--------------------------------------------------------------------------
    #region Manager Callbacks
    //--------------------------------------------------------------------------

    void HandleConfigurationUpdated (Configuration obj)
    {
        UpdateSaleSticker ();
    }

    private void HandleCurrencyCoinsChanged (CurrencyManager currencyManager, int lastCoins, int newCoins) {
        // The parameter lastCoins hides the field of the same name. The check therefore compares
        // against the previous value carried by the event, while this.lastCoins receives the new
        // total.
        int sourceCoins = lastCoins;
        if (currencyManager.Coins != lastCoins) {
            this.lastCoins = currencyManager.Coins;
            if (!animateCurrency) {
                sbCache.Length = 0;
                sbCache.AppendWithThousandsSeparatorNoAlloc(currencyManager.Coins);
                coinsLabel.MarkAsChanged();
            } else {
                // The animation runs from the event's previous value to the current total over 0.5
                // seconds.
                coinFiber.Start (AnimateLabel (coinsLabel, sbCache, sourceCoins, currencyManager.Coins, 0.5f));
            }
            // CoinsOwned is fired with the new total whether or not the label animates.
            game.Director.GameEventManager.FireEvent (GameEventType.CoinsOwned, currencyManager.Coins);
        }
    }

    private void HandleCurrencyDiamondChanged (CurrencyManager currencyManager, int lastDiamonds, int newDiamonds) {
        int sourceDiamonds = lastDiamonds;
        // Unlike the coin handler, this compares against the lastBucks field, while the animation
        // still starts from the event's previous value.
        if (currencyManager.Diamonds != lastBucks) {
            this.lastBucks = currencyManager.Diamonds;
            if (!animateCurrency) {
                sbCache.Length = 0;
                sbCache.AppendWithThousandsSeparatorNoAlloc(currencyManager.Diamonds);
                diamondsLabel.MarkAsChanged();
            } else {
                bucksFiber.Start (AnimateLabel (diamondsLabel, sbCache, sourceDiamonds, currencyManager.Diamonds, 0.5f));
            }
            game.Director.GameEventManager.FireEvent (GameEventType.BucksOwned, currencyManager.Diamonds);
        }
    }

    //--------------------------------------------------------------------------
    #endregion

    //--------------------------------------------------------------------------
    #region Public Methods
    //--------------------------------------------------------------------------

    public void BuyButtonClicked () {
        if (!buying) {
            FiberCtrl.Pool.Run (ShowBuy());
        }
    }

    public void ForceUpdate () {
        // Writes both labels directly through Language.FormatNumber with no animation; OnEnable
        // calls this so the labels are current when the bar appears.
        coinsLabel.text = Language.FormatNumber(currency.Coins);
        diamondsLabel.text = Language.FormatNumber(currency.Diamonds);
    }

    public void Initialize (Game game, CurrencyManager currency, ViewDirector viewDirector, bool dontUpdateOnEnable = false) {
        this.game = game;
        this.currency = currency;
        this.viewDirector = viewDirector;
        this.dontUpdateOnEnable = dontUpdateOnEnable;

        // -1 can never match a real balance passed to the change handlers.
        this.lastCoins = -1;
        this.lastBucks = -1;

        UpdateSaleSticker ();

        // Fibers are created here, so Update steps nothing until Initialize has run.
        this.coinFiber = new Fiber (FiberBucket.Manual);
        this.bucksFiber = new Fiber (FiberBucket.Manual);

        // Initialize switches on animated label updates.
        this.animateCurrency = true;
    }

    //--------------------------------------------------------------------------
    #endregion

    //--------------------------------------------------------------------------
    #region Messages
    //--------------------------------------------------------------------------

    private void OnDisable () {
        // Mirrors OnEnable: the null check skips unsubscribing when Initialize never ran. Running
        // animations are terminated.
        if (this.currency != null) {
            this.currency.CoinsChanged -= HandleCurrencyCoinsChanged;
            this.currency.DiamondChanged -= HandleCurrencyDiamondChanged;
            game.Director.ConfigurationManager.ConfigurationUpdated -= HandleConfigurationUpdated;

            if (this.coinFiber != null) {
                this.coinFiber.Terminate ();
            }
            if (this.bucksFiber != null) {
                this.bucksFiber.Terminate ();
            }
        }
    }

    private void OnEnable () {
        this.lastCoins = -1;
        this.lastBucks = -1;

        // Any animation still running is terminated before handlers are re-attached.
        if (this.coinFiber != null) {
            this.coinFiber.Terminate ();
        }
        if (this.bucksFiber != null) {
			this.bucksFiber.Terminate ();
        }
        if (this.currency != null) {
            this.currency.CoinsChanged += HandleCurrencyCoinsChanged;
            this.currency.DiamondChanged += HandleCurrencyDiamondChanged;
            game.Director.ConfigurationManager.ConfigurationUpdated += HandleConfigurationUpdated;
            UpdateSaleSticker();
            ForceUpdate ();
        }
    }

    private void Update () {
        if (this.coinFiber != null) {
            this.coinFiber.Step ();
        }
        if (this.bucksFiber != null) {
            this.bucksFiber.Step ();
        }
    }

    //--------------------------------------------------------------------------
    #endregion

    void UpdateSaleSticker () {
        // A null configuration hides the sticker. Otherwise null items are skipped and the scan
        // stops at the first item whose product info has a non-null OnSale.
        Configuration config = game.Director.ConfigurationManager.Config;
        if (config == null) {
            saleSticker.SetActive(false);
        } else {
            bool isSale = false;
            for (int i = 0; i < config.ShopBucks.Count; ++i) {
                ShopItem item = config.ShopBucks[i];
                if (item != null) {
                    var info = config.FindInAppProductInfoFromPartialId(item.PartialIAPIdentifier);

                    if (info.OnSale != null) {
                        isSale = true;
                        break;
                    }
                }
            }
            saleSticker.SetActive (isSale);
        }
    }
}
