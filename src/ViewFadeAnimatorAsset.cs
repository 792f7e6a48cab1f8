/*
 * Holds a view's fade-in and fade-out settings and turns each into an IEnumerator for a fiber.
 * GetAnimation picks a scale, move, alpha or show/hide animation by animationType, steps it once,
 * and can put a delay ahead of it.
 */
using Fibers;
using System;
using System.Collections;
using UnityEngine;

public class ViewFadeAnimatorAsset : ScriptableObject {
    /// <summary>
    /// FadeIn's curve rises from 0 to 1 and FadeOut's falls from 1 to 0; the start and end values
    /// below are the same in both directions, so only the curve differs.
    /// </summary>
    public Anim FadeIn = new Anim(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
    public Anim FadeOut = new Anim(AnimationCurve.EaseInOut(0f, 1f, 1f, 0f));

    [Serializable]
    public class Anim {
        public AnimationCurve Curve;
        public float Delay;
        public float Duration;
        public AnimationType animationType;

        // Animation Parameters
        public Vector3 MovementDelta;
        public float Alpha;

        public Anim() {
            this.Duration = 0.3f;
            this.Curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        }

        public Anim(AnimationCurve curve) {
            this.Duration = 0.3f;
            this.Curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            this.Curve = curve;
        }

        public IEnumerator GetAnimation(Transform transform, Vector3 localPosition, Vector3 localScale) {
            IEnumerator enumerator = null;
            switch (this.animationType) {
                case AnimationType.Scale:
                    // Scale runs from zero to the rest scale, and Move from the rest position plus
                    // MovementDelta back to the rest position, both shaped by Curve over Duration.
                    enumerator = FiberAnimations.ScaleTransform(transform, Vector3.zero, localScale, this.Curve, this.Duration);
                    break;

                case AnimationType.Move:
                    enumerator = FiberAnimations.MoveLocalTransform(transform, localPosition + this.MovementDelta, localPosition, this.Curve, this.Duration);
                    break;

                case AnimationType.Alpha:
                    // Components are checked in order: UISprite, then TextureQuad, then UILabel.
                    // If none of them is found, the enumerator stays null and nothing animates.
                    UISprite sprite = transform.GetComponent<UISprite>();
                    // Each branch keeps the component's current RGB but ignores its current alpha,
                    // running from 0 to the Alpha field.
                    if (sprite == null) {
                        TextureQuad textureQuad = transform.GetComponent<TextureQuad>();
                        if (textureQuad != null) {
                            Color quadColor = textureQuad.color;
                            enumerator = FiberAnimations.ColorTextureQuad(textureQuad, new Color(quadColor.r, quadColor.g, quadColor.b, 0f), new Color(quadColor.r, quadColor.g, quadColor.b, this.Alpha), this.Curve, this.Duration);
                        } else {
                            UILabel label = transform.GetComponent<UILabel>();
                            if (label != null) {
                                Color labelColor = label.color;
                                enumerator = FiberAnimations.ColorUILabel(label, new Color(labelColor.r, labelColor.g, labelColor.b, 0f), new Color(labelColor.r, labelColor.g, labelColor.b, this.Alpha), this.Curve, this.Duration);
                            }
                        }
                    } else {
                        Color color = sprite.color;
                        enumerator = FiberAnimations.ColorUISprite(sprite, new Color(color.r, color.g, color.b, 0f), new Color(color.r, color.g, color.b, this.Alpha), this.Curve, this.Duration);
                    }
                    break;

                case AnimationType.ShowHide:
                    enumerator = this.ShowHide(transform, this.Curve);
                    break;
            }
            if (enumerator == null) {
                return null;
            }
            // The animation's first step runs here at once, even when a Delay follows.
            enumerator.MoveNext();
            IEnumerator result;
            if (this.Delay <= 0f) {
                result = enumerator;
            } else {
                // With a Delay of 0.2, FiberHelper.Combine gets a 0.2-second wait followed by the
                // already started animation.
                result = FiberHelper.Combine(new IEnumerator[] {
                    FiberHelper.Wait(this.Delay, FiberHelper.WaitFlag.Default),
                    enumerator
                });
            }
            return result;
        }

        /// <summary>
        /// The first yield is used up by the MoveNext in GetAnimation, so the activation change
        /// happens on the next MoveNext. With the default FadeIn curve, Evaluate(0) is 0, below
        /// 0.5, so the object is activated; the default FadeOut curve gives 1 and deactivates it.
        /// </summary>
        private IEnumerator ShowHide(Transform transform, AnimationCurve curve) {
            yield return null;
            transform.gameObject.SetActiveRecursively(curve.Evaluate(0f) < 0.5f);
        }
    }

    public enum AnimationType {
        Scale,
        Move,
        Alpha,
        ShowHide
    }
}
