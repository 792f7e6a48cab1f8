/*
 * Screen shown before play that hosts the boost menu and a skip control. Show refreshes the boost
 * buttons and currency bar and hides the skip controls. ShowSkip reveals them with a short
 * scale-in, but only when they are hidden. GoClicked ignores taps in the top-left and top-right
 * corners, then hides the skip prompt and raises OnGoClicked.
 */
using UnityEngine;
using Fibers;

public class BoostView : View, IGameView
{
    public BoostMenu boostMenu;
    public GameObject tapToSkip;
    public GameObject SkipButton;
    public System.Action OnGoClicked;

    private bool isFinished;

    public bool Finished {
        get { return this.isFinished; }
        set { this.isFinished = value; }
    }

    public void GoClicked()
    {
        if (UICamera.currentTouch != null) {
            Vector2 pos = UICamera.currentTouch.pos;

            // Ignores taps in the outer tenth on either side near the top. On a 1000 by 2000
            // screen, (950, 1900) is ignored and (500, 1900) goes through.
            if (pos.x > Screen.width * 0.9f || pos.x < Screen.width * 0.1f) {
                if (pos.y > Screen.height * 0.9f) {
                    return;
                }
            }
        }

        this.tapToSkip.SetActive (false);

        if (this.OnGoClicked != null) {
            this.OnGoClicked ();
        }
    }

    public void Initialize(GameMenu gameMenu)
    {
        this.boostMenu.Initialize (gameMenu);
    }

    public void Show()
    {
        this.boostMenu.UpdateButtons ();
        this.boostMenu.PreWarm ();
        this.isFinished = false;

        this.tapToSkip.SetActive (false);
        this.SkipButton.SetActive (false);
    }

    public void ShowSkip()
    {
        if (!this.tapToSkip.activeSelf) {
            // Runs only while the prompt is hidden, so repeated calls do not restart the 0.2
            // second scale-in.
            this.tapToSkip.SetActive (true);

            this.SkipButton.SetActive (true);

            FiberCtrl.Pool.Run (
				FiberAnimations.ScaleTransform (
					this.tapToSkip.transform, Vector3.zero, Vector3.one,
					AnimationCurve.EaseInOut (0f, 0f, 1f, 1f), 0.2f
				)
			);
        }
    }
}
