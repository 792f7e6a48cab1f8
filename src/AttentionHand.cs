/*
 * Animates a pointing hand that slides from a source point to a target point while fading in, then
 * repeatedly shows a pressed or released frame according to a curve. Begin sets the mirroring and
 * creates a manually stepped fiber for Animate, and Update advances it once per frame, so nothing
 * moves before Begin. MoveCircular hands that same fiber an orbiting routine instead, so Begin has
 * to be called first. With looping on, the hand fades out, waits LoopPauseTime and starts again
 * from the source. With looping off, the press cycle keeps running after the first slide.
 */
using System.Collections;
using Fibers;
using UnityEngine;

public class AttentionHand : MonoBehaviour
{
    public AnimationCurve movementCurve;
    public AnimationCurve alphaCurve;
    public AnimationCurve pressedCurve;
    public float         LoopPauseTime;
    public float         MovementDuration = 1.0f;
    public float         TouchCycleSpeed  = 1.0f;
    public float         LoopTime         = 6.0f;
    public Transform     flipPivot;
    public UISprite      sprite;
    public string[]      handFrames;
    public ParticleSystem touchParticleEffect;

    private Fiber fiber;
    private bool  isPressed;
    private bool  loopMovement;

    IEnumerator Animate(Vector3 source, Vector3 target)
    {
        if (transform.parent != null)
        {
            // Source and target arrive in world space; the move animation works in local
            // coordinates, so both are converted into the parent's space first.
            source = transform.parent.InverseTransformPoint(source);
            target = transform.parent.InverseTransformPoint(target);
        }

        while (true)
        {
            IEnumerator[] enums =
            {
                FiberAnimations.MoveLocalTransform(transform, source, target, movementCurve, MovementDuration),
                FiberAnimations.FadeUISprite(sprite, 0.0f, 1.0f, alphaCurve, MovementDuration),
            };
            // The slide and the fade run side by side, and the press cycle starts only once both
            // have finished.
            yield return FiberHelper.Compound(enums);

            float time = 0.0f;
            while (!loopMovement || time <= LoopTime)
            {
                // The 0.5 threshold turns the curve into an on/off signal, and SetPressed ignores
                // repeated values, so the particle effect fires only when the state changes to
                // pressed.
                SetPressed(pressedCurve.Evaluate(time) > 0.5f);
                // TouchCycleSpeed scales curve time: with speed 2 and LoopTime 6, one press cycle
                // lasts 3 seconds.
                time += Time.deltaTime * TouchCycleSpeed;
                yield return null;
            }
            if (!loopMovement)
            {
                continue;
            }
            yield return FiberAnimations.FadeUISprite(sprite, 1.0f, 0.0f, null, 0.2f);
            yield return new Fiber.Wait(LoopPauseTime);
        }
    }

    public void Begin(Vector3 source, Vector3 target, bool loopMovement)
    {
        // Moving right mirrors the sprite through the pivot so the hand points in its direction of
        // travel.
        flipPivot.transform.localScale = new Vector3(target.x > source.x ? -1 : 1, 1, 1);
        this.loopMovement = loopMovement;
        // Each call creates a new fiber, so an earlier animation is no longer stepped by Update.
        fiber = new Fiber(Animate(source, target), FiberBucket.Manual);
    }

    public void MoveCircular(Vector3 center, float radius, float startAngle, float endAngle, float duration, AnimationCurve movementCurve)
    {
        // fiber is only assigned in Begin, so this needs Begin to have run.
        fiber.Start(MoveCircularInternal(center, radius, startAngle, endAngle, duration, movementCurve));
    }

    private IEnumerator MoveCircularInternal(Vector3 center, float radius, float startAngle, float endAngle, float duration,
        AnimationCurve movementCurve)
    {
        yield return FiberHelper.Wait(0.5f);
        startAngle *= Mathf.Deg2Rad;
        endAngle *= Mathf.Deg2Rad;

        while (true)
        {
            float time = 0.0f;
            // The angle is measured from straight up, with sine for x and cosine for y: 0° places
            // the hand above the center and 90° places it radius units to the right.
            transform.position = center + new Vector3(Mathf.Sin(startAngle) * radius, Mathf.Cos(startAngle) * radius, 0.0f);
            yield return FiberAnimations.FadeUISprite(sprite, 0.0f, 1.0f, null, 0.2f);
            while (time <= duration)
            {
                float progress = Mathf.Clamp01(time / duration);
                // The curve reshapes progress between the two angles; for example, a curve value
                // of 0.5 while going from 0° to 90° puts the hand at 45°.
                float angle = startAngle + (endAngle - startAngle) * movementCurve.Evaluate(progress);
                transform.position = center + new Vector3(Mathf.Sin(angle) * radius, Mathf.Cos(angle) * radius, 0.0f);
                time += Time.deltaTime;
                yield return null;
            }
            yield return FiberAnimations.FadeUISprite(sprite, 1.0f, 0.0f, null, 0.2f);
        }
    }

    private void SetPressed(bool pressed)
    {
        if (pressed == isPressed)
        {
            return;
        }
        isPressed = pressed;
        // Frame 0 is the released sprite and frame 1 the pressed one.
        sprite.spriteName = handFrames[isPressed ? 1 : 0];
        if (isPressed)
        {
            touchParticleEffect.Play();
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
