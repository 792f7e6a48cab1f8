using UnityEngine;

/// <summary>
/// Animates a view in or out; View.Fade steps every fader under the view until all are done.
/// </summary>
public abstract class IViewFader : MonoBehaviour
{
    /// <summary>
    /// Advances the fade one frame and returns true while it is still running.
    /// </summary>
    public abstract bool Fade(View view, IViewFadeDirection direction);

    public abstract void FadeStarted(View view, IViewFadeDirection direction);

    public abstract void FadeEnded(View view, IViewFadeDirection direction);
}
