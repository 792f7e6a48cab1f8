using System.Collections;
using UnityEngine;

/// <summary>
/// One step of the travel route; shows whether the player has reached it and bounces when the map
/// marker arrives.
/// </summary>
public class TravelNodeDot : MonoBehaviour
{
    public GameObject reachedPivot;
    public GameObject notReachedPivot;

    public void SetReached(bool reached)
    {
        reachedPivot.SetActive(reached);
        notReachedPivot.SetActive(!reached);
    }

    /// <summary>
    /// Scales the dot by the curve, sampled in seconds up to its last key, then back to 1.
    /// </summary>
    public void Animate(AnimationCurve curve)
    {
        FiberCtrl.Pool.Run(Bounce(curve));
    }

    private IEnumerator Bounce(AnimationCurve curve)
    {
        float duration = curve.length > 0 ? curve.keys[curve.length - 1].time : 0f;
        float timer = 0f;
        while (timer < duration)
        {
            transform.localScale = Vector3.one * curve.Evaluate(timer);
            timer += Time.deltaTime;
            yield return null;
        }
        transform.localScale = Vector3.one;
    }
}
