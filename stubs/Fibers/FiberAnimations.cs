// Stand-in for the fiber animation helpers: timed tweens of transforms, cameras and UI colours.
using System;
using System.Collections;
using UnityEngine;

public static class FiberAnimations
{
    static float maxDeltaTime = 0.1f;

    public static float MaxDeltaTime
    {
        get { return maxDeltaTime; }
        set { maxDeltaTime = value; }
    }

    // Applies the eased progress each step over duration seconds; the end value is applied last.
    static IEnumerator Animate(AnimationCurve curve, float duration, Action<float> apply)
    {
        float time = 0f;
        while (time < duration)
        {
            float t = time / duration;
            apply(curve != null ? curve.Evaluate(t) : t);
            yield return null;
            time += Mathf.Min(Time.deltaTime, maxDeltaTime);
        }
        apply(curve != null ? curve.Evaluate(1f) : 1f);
    }

    static float Lerp(float a, float b, float t)
    {
        return t == 1f ? b : a + (b - a) * t;
    }

    static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        return t == 1f ? b : a + (b - a) * t;
    }

    static Color Lerp(Color a, Color b, float t)
    {
        return t == 1f ? b : new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
    }

    static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        return t >= 1f ? b : Quaternion.Slerp(a, b, t);
    }

    public static IEnumerator MoveTransform(Transform transform, Vector3 from, Vector3 to, AnimationCurve curve, float duration)
    {
        return Animate(curve, duration, t => transform.position = Lerp(from, to, t));
    }

    public static IEnumerator MoveLocalTransform(Transform transform, Vector3 from, Vector3 to, AnimationCurve curve, float duration)
    {
        return Animate(curve, duration, t => transform.localPosition = Lerp(from, to, t));
    }

    public static IEnumerator FollowPositionLocal(Transform transform, Func<Vector3> from, Func<Vector3> to, AnimationCurve curve, float duration)
    {
        return Animate(curve, duration, t => transform.localPosition = Lerp(from(), to(), t));
    }

    public static IEnumerator ScaleTransform(Transform transform, Vector3 from, Vector3 to, AnimationCurve curve, float duration)
    {
        return Animate(curve, duration, t => transform.localScale = Lerp(from, to, t));
    }

    public static IEnumerator RotateTransform(Transform transform, Quaternion from, Quaternion to, AnimationCurve curve, float duration)
    {
        return Animate(curve, duration, t => transform.localRotation = Slerp(from, to, t));
    }

    public static IEnumerator RotateTransform(Transform transform, Vector3 fromEuler, Vector3 toEuler, AnimationCurve curve, float duration)
    {
        return Animate(curve, duration, t => transform.localRotation = Quaternion.Euler(Lerp(fromEuler, toEuler, t)));
    }

    public static IEnumerator RotateGlobalTransform(Transform transform, Quaternion from, Quaternion to, AnimationCurve curve, float duration)
    {
        return Animate(curve, duration, t => transform.rotation = Slerp(from, to, t));
    }

    public static IEnumerator FieldOfView(Camera camera, float from, float to, float duration, AnimationCurve curve)
    {
        return Animate(curve, duration, t => camera.fieldOfView = Lerp(from, to, t));
    }

    // Moves the camera in world space from one camera's pose and field of view to another's.
    public static IEnumerator AnimateCamera(Camera camera, Camera from, Camera to, float duration, AnimationCurve positionCurve, AnimationCurve rotationCurve, AnimationCurve fovCurve)
    {
        Vector3 fromPosition = from.transform.position;
        Quaternion fromRotation = from.transform.rotation;
        float fromFov = from.fieldOfView;
        Transform transform = camera.transform;
        return FiberHelper.Compound(
            Animate(positionCurve, duration, t => transform.position = Lerp(fromPosition, to.transform.position, t)),
            Animate(rotationCurve, duration, t => transform.rotation = Slerp(fromRotation, to.transform.rotation, t)),
            Animate(fovCurve, duration, t => camera.fieldOfView = Lerp(fromFov, to.fieldOfView, t)));
    }

    public static IEnumerator AnimateCameraLocal(Camera camera, Vector3 fromPosition, Vector3 toPosition, Quaternion fromRotation, Quaternion toRotation, float fromFov, float toFov, float duration, AnimationCurve positionCurve, AnimationCurve rotationCurve, AnimationCurve fovCurve)
    {
        Transform transform = camera.transform;
        return FiberHelper.Compound(
            Animate(positionCurve, duration, t => transform.localPosition = Lerp(fromPosition, toPosition, t)),
            Animate(rotationCurve, duration, t => transform.localRotation = Slerp(fromRotation, toRotation, t)),
            Animate(fovCurve, duration, t => camera.fieldOfView = Lerp(fromFov, toFov, t)));
    }

    public static IEnumerator AnimateCameraLocal(this Camera camera, Camera from, Camera to, float duration, AnimationCurve positionCurve, AnimationCurve rotationCurve, AnimationCurve fovCurve)
    {
        return AnimateCameraLocal(camera, from.transform.localPosition, to.transform.localPosition, from.transform.localRotation, to.transform.localRotation,
            from.fieldOfView, to.fieldOfView, duration, positionCurve, rotationCurve, fovCurve);
    }

    public static IEnumerator FadeUISprite(UISprite sprite, float fromAlpha, float toAlpha, AnimationCurve curve, float duration)
    {
        return Animate(curve, duration, t =>
        {
            Color color = sprite.color;
            sprite.color = new Color(color.r, color.g, color.b, Lerp(fromAlpha, toAlpha, t));
        });
    }

    public static IEnumerator ColorUISprite(UISprite sprite, Color from, Color to, AnimationCurve curve, float duration)
    {
        return Animate(curve, duration, t => sprite.color = Lerp(from, to, t));
    }

    public static IEnumerator ColorUILabel(UILabel label, Color from, Color to, AnimationCurve curve, float duration)
    {
        return Animate(curve, duration, t => label.color = Lerp(from, to, t));
    }

    public static IEnumerator ColorTextureQuad(TextureQuad quad, Color from, Color to, AnimationCurve curve, float duration)
    {
        return Animate(curve, duration, t => quad.color = Lerp(from, to, t));
    }

    // Waits delay seconds on the same clock as the animations, then calls the action.
    public static IEnumerator TimedEvent(float delay, Action action)
    {
        float time = 0f;
        while (time < delay)
        {
            yield return null;
            time += Mathf.Min(Time.deltaTime, maxDeltaTime);
        }
        action();
    }
}
