/*
 * Overlay for the daily login gift. Initialize must run first because Show uses game and
 * flowFiber. Show plays the sound, restarts the confetti, shows the reward and adds it to the
 * user's diamonds, saving at once. Closing sets Finished, saves again, stops the fiber and fires
 * GetLoginBonus.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Controls the appearance of the daily login gift view
/// </summary>
public class DailyLoginBonusView : View, IGameView
{
    #region Inspector

    // The title when leveling up
    public UILabel levelUpTitle;

    public ParticleSystem confetti;

    public UILabel amount;

    #endregion

    #region View overrides

    /// <summary>
    /// False from Show until the close handler has run; callers wait on it.
    /// </summary>
    public bool Finished { get { return finished; } }

    #endregion

    #region Private fields

    bool finished;

    /// <summary>
    /// Created in the manual bucket, so it advances only when Update steps it.
    /// </summary>
    Fibers.Fiber flowFiber;

    Game game;

    #endregion

    #region Private methods

    private void CloseClicked(UIEvent e)
    {
        // Prevent this from being called multiple times
        if (!finished)
        {
            finished = true;
            confetti.Stop();

            // Save to disk
            game.SaveUserSettings();

            // Stop the swipe fiber
            flowFiber.Terminate();

            // Report that a login bonus has been accepted
            game.Director.GameEventManager.FireEvent(GameEventType.GetLoginBonus);
        }
    }

    private IEnumerator FlowLogic(int reward)
    {
        yield return null;
    }

    #endregion

    #region Public methods

    public void Initialize(GameMenu gameMenu)
    {
        this.game = gameMenu.Game;

        flowFiber = new Fibers.Fiber(Fibers.FiberBucket.Manual);
    }

    public void Show(int reward)
    {
        finished = false;

        game.Director.Sounds.levelUp.Play();
        confetti.Stop();
        // Stopping the confetti, rewinding it and simulating a tiny step before Play makes the
        // burst start from the beginning on every Show.
        confetti.time = 0f;
        confetti.Simulate(0.001f);
        confetti.Play();

        amount.text = reward.ToString();

        // Currency notifications are off only around the diamond change and the save, then turned
        // back on.
        game.DisableCurrencyNotification = true;
        CurrencyManager currency = game.Director.UserSettings.Currency;
        currency.Diamonds += reward;
        game.Director.UserSettings.Save();
        game.DisableCurrencyNotification = false;

        flowFiber.Start(FlowLogic(reward));
        ControllerInputManager.Instance.RefreshGroups();
    }

    void Update()
    {
        if (flowFiber != null)
        {
            flowFiber.Step();
        }
    }
    #endregion
}
