/*
 * Creates one hidden instance of each configured view prefab, places it under the "UI Root" object
 * when one exists, and hands views out by type. GetView returns a slot's first instance, while
 * FindAvailableView returns a copy that no director is showing. Three ViewDirectors hold the main,
 * overlay and notification views, and their ActiveViewChanged events decide which UI camera is
 * enabled and which view ControllerInputManager receives. Initialize must run before any lookup,
 * because GameView.Initialize creates the instances and the clone list that later calls use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameMenu : MonoBehaviour {
    [Serializable]
    public class GameView {
        public GameObject prefab;

        View view;
        List<View> additionalViews;
        GameMenu gameMenu;
        bool multipleInstancesAllowed;

        public View View {
            get { return view; }
        }

        /// <summary>
        /// Returns null when the first instance is not a T, which lets GameMenu.FindAvailableView
        /// move on to the next slot; otherwise it returns that instance, a free clone or a new
        /// clone.
        /// </summary>
        public T FindAvailableView<T>() where T : View {
            T template = view as T;
            if (template == null) {
                return null;
            } else {
                View available = FindView();
                return available as T;
            }
        }

        /// <summary>
        /// Views other than message boxes return the same instance even while it is shown. A
        /// message box returns the first copy that no director shows: if the first instance is
        /// shown and the first clone is free, that clone is returned. A new clone is made only when
        /// every copy is shown.
        /// </summary>
        private View FindView() {
            if (!multipleInstancesAllowed) {
                return view;
            } else if (!gameMenu.IsViewInUse(view)) {
                return view;
            } else {
                for (int i = 0; i < additionalViews.Count; i++) {
                    if (!gameMenu.IsViewInUse(additionalViews[i])) {
                        return additionalViews[i];
                    }
                }

                // The clone copies the template's current state and is initialized and placed
                // under the UI root like the template. It starts inactive so it stays hidden until
                // a layer shows it.
                GameObject clone = (GameObject)Instantiate(view.gameObject);
                if (gameMenu.uiRoot != null) {
                    clone.transform.parent = gameMenu.uiRoot.transform;
                    clone.transform.localScale = Vector3.one;
                    clone.transform.localPosition = Vector3.zero;
                }
                View newView = clone.GetComponent<View>();
                IGameView iGameView = newView as IGameView;
                if (iGameView != null) {
                    iGameView.Initialize(gameMenu);
                }
                // Keeping the clone in the list lets later calls reuse it once it is hidden, and
                // lets Destroy remove it.
                additionalViews.Add(newView);
                clone.SetActive(false);

                return newView;
            }
        }

        /// <summary>
        /// Must run before FindView or Destroy, since it sets gameMenu and creates additionalViews;
        /// because prefab is set to null here, a second call would pass a null prefab to
        /// Instantiate.
        /// </summary>
        public void Initialize(GameMenu gameMenu) {
            this.gameMenu = gameMenu;
            GameObject newView = (GameObject)Instantiate(prefab);
            newView.transform.position = gameMenu.transform.position;
            view = newView.GetComponent<View>();
            IGameView iGameView = view as IGameView;
            if (iGameView != null) {
                iGameView.Initialize(gameMenu);
            }

            newView.SetActive(false);
            prefab = null;
            additionalViews = new List<View>();
            // Only MessageBoxView instances are ever cloned; every other slot shares its single
            // instance.
            multipleInstancesAllowed = view is MessageBoxView;
        }

        /// <summary>
        /// Destroys the first instance and the clones but leaves the references and the list in
        /// place.
        /// </summary>
        public void Destroy() {
            if (this.View != null) {
                UnityEngine.Object.Destroy(this.View.gameObject);
            }

            for (int i = 0; i < additionalViews.Count; ++i) {
                if (additionalViews[i] != null) {
                    UnityEngine.Object.Destroy(additionalViews[i].gameObject);
                }
            }
        }
    }

    public GameView[] views;

    public ViewDirector MainViews;
    public ViewDirector OverlayViews;
    public ViewDirector Notification;
    public GameObject attentionArrow;

    Game game;
    UICamera uiCamera;
    UISounds uiSounds;
    GameObject uiRoot;
    public Game Game {
        get { return game; }
        set { game = value; }
    }

    public Camera menuCamera
    {
        get
        {
            return MainViews.MainCamera;
        }
    }

    /// <summary>
    /// 640 by 360 divided by 50 gives 12.8 by 7.2, a 16:9 shape.
    /// </summary>
    public static Vector2 REFERENCE_SIZE = new Vector2(640F / 50F, 360F / 50F);

    /// <summary>
    /// Grows one side so the aspect matches the screen. On a 4:3 screen (height/width 0.75), 12.8
    /// by 7.2 (ratio 0.5625) becomes 12.8 by 9.6; on a screen wider than the size, x grows instead.
    /// A size whose x is zero or negative is returned unchanged.
    /// </summary>
    public static Vector2 AdjustSizeForScreenAspect(Vector2 size)
    {
        if (size.x > 0)
        {
            float screenAspect = (float)Screen.height / Screen.width;
            float referenceAspect = size.y / size.x;
            if (screenAspect > referenceAspect)
            {
                size.y = size.x * screenAspect;
            }
            else if (screenAspect < referenceAspect)
            {
                size.x = size.y / screenAspect;
            }
        }
        return size;
    }

    /// <summary>
    /// An active notification other than the NotificationView turns both cameras off; otherwise the
    /// overlay camera is on while an overlay is active, and the main camera is on while none is.
    /// </summary>
    void AnyViewChanged(ViewDirector dummy) {

        NotificationView notificationView = GetView<NotificationView>();

        bool notificationIdle = (Notification.ActiveView == null) || (Notification.ActiveView == notificationView);

        OverlayViews.UICamera.enabled = notificationIdle &&(OverlayViews.ActiveView != null);
        MainViews.UICamera.enabled = (OverlayViews.ActiveView == null) && notificationIdle;
    }

    public Vector3 ConvertWorldPositionToHudCameraViewPort(Vector3 worldPosition) {
        return game.gameCamera.camera.WorldToViewportPoint(worldPosition);
    }

    public AttentionHand CreateHand(GameObject pointInThisGameObject, Vector3 source, Vector3 target, bool loopMovement)
    {
        var pointer = (GameObject)Instantiate(attentionArrow);
        pointer.transform.parent = pointInThisGameObject.transform;
        pointer.transform.localPosition = Vector3.zero;
        pointer.transform.localScale = Vector3.one;

        AttentionHand pointerComponent = pointer.GetComponent<AttentionHand>();
        pointerComponent.Begin(source, target, loopMovement);
        return pointerComponent;
    }

    /// <summary>
    /// Tries the slots in array order, so the first slot able to give a T wins.
    /// </summary>
    public T FindAvailableView<T>() where T : View {
        for (int i = 0; i < views.Length; ++i) {
            T view = views[i].FindAvailableView<T>();
            if (view != null) {
                return view;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns a slot's first instance whether it is hidden or already shown, never a clone.
    /// </summary>
    public T GetView<T>() where T : View
    {
        for (int i = 0; i < views.Length; ++i)
        {
            GameView gameView = views[i];
            T view = gameView.View as T;
            if (view != null) 
            {
                return view;
            }
        }
        return null;
    }

    public void Initialize(Game game) {

        // If no such object exists, views keep the menu's world position and no parent.
        uiRoot = GameObject.Find("UI Root");
        this.game = game;

        MainViews.Initialize(true);
        OverlayViews.Initialize(false);
        Notification.Initialize(false);

        // Only overlay and notification changes recompute the cameras; main changes only re-route
        // controller input.
        OverlayViews.ActiveViewChanged += AnyViewChanged;
        OverlayViews.ActiveViewChanged += SetControlManagerForDirector;
        MainViews.ActiveViewChanged += SetControlManagerForDirector;
        Notification.ActiveViewChanged += SetControlManagerForDirector;
        Notification.ActiveViewChanged += AnyViewChanged;

        for (int i = 0; i < views.Length; ++i) {
            using (var v = new BasicProfilerTimer(string.Format("GameMenu.ViewInitialize {0}", views[i].prefab.name))) {
                views[i].Initialize(this);

                if (uiRoot != null) {
                    views[i].View.gameObject.transform.parent = uiRoot.transform;
                    views[i].View.gameObject.transform.localScale = Vector3.one;
                    views[i].View.gameObject.transform.localPosition = Vector3.zero;
                }
            }
        }

        uiSounds = new UISounds();
        uiSounds.Initialize(game);

        if (ControllerInputManager.Instance != null)
        {
            // Gives the controller manager the starting main view before any change event fires.
            ControllerInputManager.Instance.NewViewEvent(MainViews.ActiveView);
        }
    }

    /// <summary>
    /// A copy is in use if any of the three directors shows it.
    /// </summary>
    private bool IsViewInUse(View view) {
        return MainViews.IsViewShown(view) || OverlayViews.IsViewShown(view) || Notification.IsViewShown(view);
    }


    /// <summary>
    /// Sends input to the active notification only if it contains an AbstractGroup, inactive
    /// children included; otherwise to the active overlay, else to the main view, which may be
    /// null.
    /// </summary>
    private void SetControlManagerForDirector(ViewDirector viewDirector)
    {
        if (ControllerInputManager.Instance != null)
        {
            if (Notification.ActiveView != null && Notification.ActiveView.gameObject.GetComponentsInChildren<AbstractGroup>(true).Length > 0)
            {
                ControllerInputManager.Instance.NewViewEvent(Notification.ActiveView);
            }
            else if (OverlayViews.ActiveView != null)
            {
                ControllerInputManager.Instance.NewViewEvent(OverlayViews.ActiveView);
            }
            else
            {
                ControllerInputManager.Instance.NewViewEvent(MainViews.ActiveView);
            }
        }
    }
}
