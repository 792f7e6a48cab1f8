using UnityEngine;

/// <summary>
/// Pulses its transform's scale around 1 while enabled.
/// </summary>
public class TransformAnimator : MonoBehaviour
{
    public float amplitude = 0.1f;
    public float frequency = 1f;

    private float time;

    private void Update()
    {
        time += Time.deltaTime;
        transform.localScale = Vector3.one * (1f + amplitude * Mathf.Sin(time * frequency * Mathf.PI * 2f));
    }
}
