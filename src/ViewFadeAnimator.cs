/*
 * Drives one view's fade from a ViewFadeAnimatorAsset on a manually stepped fiber. FadeStarted
 * must come first and builds the fiber from the In or Out animation; each Fade call then advances
 * it by one Step, and FadeEnded terminates it.
 */
using Fibers;
using System.Collections;
using UnityEngine;

public class ViewFadeAnimator : IViewFader {
    public ViewFadeAnimatorAsset viewFadeAnimatorAsset;
    private Fiber fiber;
    private bool isInitialized;
    private Vector3 localScale;
    private Vector3 localPosition;

    private void Awake() {
        this.isInitialized = false;
    }

    public override bool Fade(View view, IViewFadeDirection direction) {
        return this.fiber.Step();
    }

    public override void FadeEnded(View view, IViewFadeDirection direction) {
        this.fiber.Terminate();
    }

    /// <summary>
    /// The starting scale and position are captured only on the first fade, so later fades animate
    /// toward the rest values rather than a mid-animation state.
    /// </summary>
    public override void FadeStarted(View view, IViewFadeDirection direction) {
        if (!this.isInitialized) {
            this.isInitialized = true;
            this.localScale = base.transform.localScale;
            this.localPosition = base.transform.localPosition;
        }
        IEnumerator animation = (direction == IViewFadeDirection.In ? this.FadeIn : this.FadeOut).GetAnimation(base.transform, this.localPosition, this.localScale);
        this.fiber = new Fiber(animation, FiberBucket.Manual);
    }

    private void OnEnable() {
        if (this.viewFadeAnimatorAsset == null) {
        }
    }

    private ViewFadeAnimatorAsset.Anim FadeIn {
        get {
            return this.viewFadeAnimatorAsset.FadeIn;
        }
    }

    private ViewFadeAnimatorAsset.Anim FadeOut {
        get {
            return this.viewFadeAnimatorAsset.FadeOut;
        }
    }
}
