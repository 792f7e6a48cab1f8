/*
 * On each enable, moves the object away from its local position by a random offset, scaled over
 * time by an animation curve.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CurveMover : MonoBehaviour {
    public Vector3 MinOffset;
    public Vector3 MaxOffset;
    public float MinDuration;
    public float MaxDuration;

    public AnimationCurve curve;

    private Transform _transform;

    private float duration;
    private Vector3 offset;
    private Vector3 origin;
    private float timer;

    private void Awake() {
        _transform = transform;
    }

    private void OnEnable() {
        timer = 0;
        // Picks a duration between the bounds, e.g. 1 and 3 with a random value of 0.5 gives 2
        // seconds.
        duration = Mathf.Lerp(MinDuration, MaxDuration, UnityEngine.Random.value);
        // Motion is relative to wherever the object sits when enabled.
        origin = _transform.localPosition;

        // Each axis is drawn independently.
        offset = new Vector3(
            Mathf.Lerp(MinOffset.x, MaxOffset.x, UnityEngine.Random.value),
            Mathf.Lerp(MinOffset.y, MaxOffset.y, UnityEngine.Random.value),
            Mathf.Lerp(MinOffset.z, MaxOffset.z, UnityEngine.Random.value));
    }

    private void Update() {
        timer += Time.deltaTime;

        // The curve's 0 to 1 span covers one duration; a curve value of 1 puts the object at the
        // full offset.
        _transform.localPosition = origin + offset * curve.Evaluate(timer / duration);
    }
}
