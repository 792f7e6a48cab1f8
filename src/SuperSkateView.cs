using System.Collections;
using Fibers;
using UnityEngine;

/// <summary>
/// Super-skate banner: scales in, holds and scales out over TotalDuration, then reports Finished.
/// </summary>
public class SuperSkateView : View, IGameView
{
    public Transform banner;
    public float totalDuration = 1.5f;

    private const float ScaleDuration = 0.25f;

    private bool finished;
    private Fiber fiber;
    private Game game;

    public bool Finished { get { return finished; } }

    public float TotalDuration { get { return totalDuration; } }

    public void Initialize(GameMenu gameMenu)
    {
        game = gameMenu.Game;
        fiber = new Fiber(FiberBucket.Manual);
    }

    public void Show()
    {
        finished = false;
        banner.localScale = Vector3.zero;
        fiber.Start(Logic());
    }

    private IEnumerator Logic()
    {
        AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        yield return FiberAnimations.ScaleTransform(banner, Vector3.zero, Vector3.one, curve, ScaleDuration);
        yield return FiberHelper.Wait(totalDuration - 2 * ScaleDuration);
        yield return FiberAnimations.ScaleTransform(banner, Vector3.one, Vector3.zero, curve, ScaleDuration);
        finished = true;
    }

    void Update()
    {
        // The banner holds while the game is paused, as the super-skate sequence does.
        if (fiber != null && !game.Paused)
        {
            fiber.Step();
        }
    }
}
