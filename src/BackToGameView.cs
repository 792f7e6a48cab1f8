/*
 * Counts down before the game resumes. Show resets the counter and starts Logic on a manually
 * stepped fiber that Update advances. Each frame fills the timer sprite and shows the whole
 * seconds left, and at zero Logic sets Finished and unpauses the game. Initialize must run before
 * Show.
 */
using System.Collections;
using Fibers;
using UnityEngine;

public class BackToGameView : View, IGameView
{
    private static float Duration = 3;

    public UISprite   timer;
    public UILabel    timerLabel;

    private float     countDown;
    private bool      exit;
    private Fiber     fiber;
    private Game      game;

    public void CancelClicked()
    {
        // Halves whatever time is left, e.g. 2.4 seconds becomes 1.2.
        countDown *= 0.5f;
    }

    public void Initialize(GameMenu gameMenu)
    {
        game = gameMenu.Game;
        fiber = new Fiber(FiberBucket.Manual);
        countDown = Duration;
    }

    private IEnumerator Logic()
    {
        while (true)
        {
            // The fill rises from 0 to 1 as the counter drops from Duration to 0.
            timer.fillAmount = Mathf.Lerp(0.0f, 1.0f, 1.0f - Mathf.Clamp01(countDown / Duration));
            if (countDown <= 0.0f)
            {
                exit = true;
                game.Paused = false;
                yield break;
            }
            countDown -= Time.deltaTime;
            // Rounding up shows "3" for anything above 2 up to 3 seconds.
            timerLabel.text = Mathf.CeilToInt(countDown).ToString();
            yield return null;
        }
    }

    protected override void OnExit()
    {
        if (fiber != null)
        {
            fiber.Terminate();
        }
    }

    public void Show()
    {
        exit = false;
        countDown = Duration;
        fiber.Start(Logic());
    }

    void Update()
    {
        if (fiber != null)
        {
            fiber.Step();
        }
    }

    /// <summary>
    /// Reading Finished after the countdown ends also refills countDown to the full duration.
    /// </summary>
    public bool Finished
    {
        get
        {
            if (exit)
            {
                countDown = Duration;
            }
            return exit;
        }
    }

    public float NormalizedTime
    {
        get { return 1 - Mathf.Clamp01(countDown / Duration); }
    }
}
