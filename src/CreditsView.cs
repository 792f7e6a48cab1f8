/*
 * Credits screen view. Show moves the message container under the scroll panel's root and
 * recomputes the content size. It scrolls to the negative of the container's height, clears the
 * finished flag and asks the controller manager to rebuild its navigation groups. The close
 * handler sets the flag that callers read through Finished, and the scroll handlers nudge the
 * panel by half a unit.
 */
using UnityEngine;

public class CreditsView : View, IGameView {

    //--------------------------------------------------------------------------
    #region Public Members
    //--------------------------------------------------------------------------

    bool done = false;

    public UIScrollableHorizontalPanelBase scrollPanel;
    public UIContainer messageContainer;

    //--------------------------------------------------------------------------
    #endregion

    //--------------------------------------------------------------------------
    #region Accessors
    //--------------------------------------------------------------------------

    public bool Finished {
        // Stays true after a close until the next Show resets it.
        get { return done; }
    }

    //--------------------------------------------------------------------------
    #endregion

    //--------------------------------------------------------------------------
    #region Private Functions
    //--------------------------------------------------------------------------

    private void CloseClicked (UIEvent e) {
        if (!done) {
            done = true;
        }
    }

    private void ScrollDown (UIEvent e) {
        // The middle is the root's local y plus half the panel height. With root y 2 and height 10
        // the middle is 7, so ScrollDown passes 7.5 and ScrollUp 6.5.
        float middle = scrollPanel.ScrollRoot.localPosition.y + scrollPanel.size.y * 0.5f;
        float newMiddle = middle + 0.5f;
        Vector2 scroll = new Vector2 (0.0f, newMiddle);
        scrollPanel.SetScroll (scroll);
    }

    private void ScrollUp (UIEvent e) {
        float middle = scrollPanel.ScrollRoot.localPosition.y + scrollPanel.size.y * 0.5f;
        float newMiddle = middle - 0.5f;
        Vector2 scroll = new Vector2 (0.0f, newMiddle);
        scrollPanel.SetScroll (scroll);
    }

    //--------------------------------------------------------------------------
    #endregion

    //--------------------------------------------------------------------------
    #region Public Interface
    //--------------------------------------------------------------------------

    public void Initialize (GameMenu gameMenu) {
    }

    public void Show () {
        // Reparenting comes before CalculateContentSize, so the size is computed with the
        // container already under ScrollRoot.
        messageContainer.transform.parent = scrollPanel.ScrollRoot.transform;
        this.scrollPanel.CalculateContentSize (false);
        Vector2 scroll = new Vector2 (0.0f, -messageContainer.size.y);
        scrollPanel.SetScroll (scroll);
        done = false;
        // Rebuilds gamepad groups so navigation covers the credits' controls; this has no effect
        // without a joystick.
        ControllerInputManager.Instance.RefreshGroups();
    }

    //--------------------------------------------------------------------------
    #endregion

}
