using System;
using System.Collections;
using Fibers;
using UnityEngine;

/// <summary>
/// Offer to continue after death: pay diamonds or watch a video before the timer runs out.
/// </summary>
public class ContinueView : View, IGameView
{
    public enum ContinueType
    {
        None,
        HardCurrency,
        Video
    }

    private static float Duration = 5;

    public UILabel    priceLabel;
    public UISprite   timer;
    public UILabel    timerLabel;
    public GameObject videoButton;

    private Action<ContinueType> onDone;
    private ShopItem  priceItem;
    private float     countDown;
    private bool      busy;
    private bool      finished;
    private Fiber     fiber;
    private Game      game;

    public bool Finished { get { return finished; } }

    public void Initialize(GameMenu gameMenu)
    {
        game = gameMenu.Game;
        fiber = new Fiber(FiberBucket.Manual);
    }

    /// <summary>
    /// onDone is called exactly once, with None when the offer is closed or times out.
    /// </summary>
    public void Show(Action<ContinueType> onDone, ShopItem priceItem)
    {
        this.onDone = onDone;
        this.priceItem = priceItem;
        finished = false;
        busy = false;
        countDown = Duration;
        priceLabel.text = Language.FormatNumber(priceItem.DiamondPrice);
        // Videos are offered only when an ad provider exists, as GameStatePlaying caches them.
        videoButton.SetActive(game.Director.AdProviderManager != null);
        fiber.Start(Logic());
        ControllerInputManager.Instance.RefreshGroups();
    }

    public void ContinueClicked()
    {
        if (!finished && !busy)
        {
            busy = true;
            FiberCtrl.Pool.Run(Purchase());
        }
    }

    public void VideoClicked()
    {
        if (!finished && !busy && game.Director.AdProviderManager != null)
        {
            busy = true;
            FiberCtrl.Pool.Run(WatchVideo());
        }
    }

    public void CloseClicked()
    {
        if (!busy)
        {
            Done(ContinueType.None);
        }
    }

    private IEnumerator Purchase()
    {
        // Without enough diamonds the purchase offers the currency store and answers false; the
        // offer then stays open.
        bool paid = false;
        yield return priceItem.Purchase(game, delegate(bool success)
        {
            paid = success;
        });
        busy = false;
        if (paid)
        {
            Done(ContinueType.HardCurrency);
        }
    }

    private IEnumerator WatchVideo()
    {
        bool watched = false;
        yield return game.Director.AdProviderManager.ShowVideo(AdProviderManager.FREE_CONTINUE_LOCATION, delegate(int amount)
        {
            watched = amount > 0;
        }, 5f);
        busy = false;
        if (watched)
        {
            Done(ContinueType.Video);
        }
    }

    private IEnumerator Logic()
    {
        // The timer stands still while a purchase or a video is in progress, or while another
        // view, such as the currency store, is on top of the offer.
        while (countDown > 0.0f)
        {
            if (!busy && game.GameMenu.OverlayViews.ActiveView == this)
            {
                countDown -= Time.deltaTime;
            }
            timer.fillAmount = Mathf.Clamp01(countDown / Duration);
            timerLabel.text = Mathf.CeilToInt(Mathf.Max(countDown, 0.0f)).ToString();
            yield return null;
        }
        Done(ContinueType.None);
    }

    private void Done(ContinueType continueType)
    {
        if (!finished)
        {
            finished = true;
            fiber.Terminate();
            onDone(continueType);
        }
    }

    void Update()
    {
        if (fiber != null)
        {
            fiber.Step();
        }
    }
}
