/*
 * Manages a stack of views drawn by one orthographic camera per director. Initialize must run
 * first, since it creates the camera, the UICamera, the manually stepped fiber and the stack.
 * Push, pop and clear operations change the stack and then assign ActiveView, whose setter ends
 * the old view's modal state, begins the new one's, and starts AnimateViews on the fiber to fade
 * between them. Update steps that fiber each frame and pops the top view once an IGameView reports
 * Finished.
 */
using Fibers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each instance claims its own layer and camera: Initialize takes the next free value of the
/// static nextLayerIndex, so directors initialized in order get layers 20, 21, 22 and so on.
/// </summary>
public class ViewDirector : MonoBehaviour {
    private static int nextLayerIndex = 20;
    public GameMenu gameMenu;
    private View activeView;
    private IGameView activeGameView;
    private Camera camera;
    private GameObject cameraObject;
    private View currentFadeInView;
    private View currentFadeOutView;
    private Fiber fiber;
    private int guiClippingLayer;
    private Vector2 lastContainerSize;
    private UICamera uiCamera;
    private Stack<View> viewStack;

    private void AlignCamera() {
    }

    /// <summary>
    /// Both views are recorded so IsViewShown still counts them while the fade runs. The action
    /// given to Fiber.OnExit hides the outgoing view, leaves the camera on only if a view came in,
    /// and clears the fade fields.
    /// </summary>
    private IEnumerator AnimateViews(View fadeIn, View fadeOut) {
        this.currentFadeInView = fadeIn;
        this.currentFadeOutView = fadeOut;
        yield return new Fiber.OnExit(() => {
            if (fadeOut != null) {
                fadeOut.gameObject.SetActive(false);
            }
            this.camera.enabled = fadeIn != null;
            this.currentFadeInView = null;
            this.currentFadeOutView = null;
        });
        // When fading out to nothing, the camera has to stay on until the fade ends; the exit
        // action turns it off afterwards.
        this.camera.enabled = (fadeIn != null) || (fadeOut != null);
        if (fadeIn != null) {
            fadeIn.gameObject.SetActive(true);
        }
        // With one view only its fade runs; with both, the two fades go to FiberHelper.Compound
        // together instead of one after another.
        if ((fadeIn == null) || (fadeOut == null)) {
            if (fadeIn != null) {
                yield return fadeIn.Fade(IViewFadeDirection.In, delegate {
                });
            }
            if (fadeOut != null) {
                yield return fadeOut.Fade(IViewFadeDirection.Out, delegate {
                });
            }
        }
        else {
            yield return FiberHelper.Compound(new IEnumerator[] { fadeIn.Fade(IViewFadeDirection.In, delegate {
            }), fadeOut.Fade(IViewFadeDirection.Out, delegate {
            }) });
        }
    }

    public void ClearViews() {
        this.viewStack.Clear();
        this.ActiveView = null;
    }

    /// <summary>
    /// Camera depth is one above the layer index, so the first director (layer 20, depth 21)
    /// returns 21.5.
    /// </summary>
    public float GetDepthAbove() {
        return (this.camera.depth + 0.5f);
    }

    public void Initialize(bool interactWithGUIClipping) {
        this.cameraObject = new GameObject("Camera " + nextLayerIndex.ToString());
        this.cameraObject.transform.parent = base.transform;
        this.camera = this.cameraObject.AddComponent<Camera>();
        this.camera.orthographic = true;
        this.camera.nearClipPlane = 1f;
        this.camera.farClipPlane = 100f;
        this.camera.transform.localPosition = new Vector3(0f, 0f, -50f);
        this.camera.clearFlags = CameraClearFlags.Depth;
        this.camera.orthographicSize = 1f;
        this.LayerIndex = nextLayerIndex;
        nextLayerIndex++;
        // Depth reads the counter after the increment, so it always equals LayerIndex + 1.
        this.camera.depth = nextLayerIndex;
        // The camera renders only its own layer, so views need to sit on LayerIndex to be seen.
        this.camera.cullingMask = 1 << this.LayerIndex;
        this.uiCamera = this.cameraObject.AddComponent<UICamera>();
        this.uiCamera.useKeyboard = false;
        this.uiCamera.useController = false;
        if (interactWithGUIClipping) {
            this.uiCamera.eventReceiverMask = this.camera.cullingMask | (1 << LayerMask.NameToLayer("GUIClipping"));
        }
        this.AlignCamera();
        // In the manual bucket the fiber advances only when Update or the ActiveView setter calls
        // Step.
        this.fiber = new Fiber(FiberBucket.Manual);
        this.viewStack = new Stack<View>();
        this.camera.enabled = false;
        this.guiClippingLayer = LayerMask.NameToLayer("GUIClipping");
    }

    public bool IsViewShown(View view) {
        return ((view == this.ActiveView) || (view == this.currentFadeInView)) || (view == this.currentFadeOutView);
    }

    public void PopView() {
        if (!this.NoViewShown) {
            this.viewStack.Pop();
            // Popping the last view sets ActiveView to null, which fades the old view out and
            // leaves the camera disabled.
            this.ActiveView = this.NoViewShown ? null : this.viewStack.Peek();
        }
    }

    public T PushView<T>() where T : View {
        View item = this.gameMenu.FindAvailableView<T>();
        this.viewStack.Push(item);
        this.ActiveView = this.viewStack.Peek();
        return (T)this.activeView;
    }

    /// <summary>
    /// Recursion stops at any object on the GUIClipping layer, so neither it nor its children are
    /// relabelled.
    /// </summary>
    private void SetLayer(GameObject go, int layer) {
        if (go.layer != this.guiClippingLayer) {
            go.layer = layer;
            foreach (Transform transform in go.transform) {
                this.SetLayer(transform.gameObject, layer);
            }
        }
    }

    public void SetSize(Vector2 size, float orthographicSize) {
        this.camera.orthographicSize = orthographicSize;
    }

    public T ShowView<T>() where T : View {
        this.viewStack.Clear();
        return this.PushView<T>();
    }

    private void Update() {
        if (this.fiber != null) {
            this.fiber.Step();
            // A game view that reports Finished is popped here, revealing the view beneath it.
            if (this.activeGameView != null && this.activeGameView.Finished) {
                this.PopView();
            }
        }
    }

    public View ActiveView {
        get {
            return this.activeView;
        }
        private set {
            // Assigning the view that is already active does nothing, so no fade restarts.
            if (this.activeView != value) {
                View viewFrom = this.activeView;
                if (this.activeView != null) {
                    this.activeView.EndModal(null);
                }
                this.activeView = value;
                if (this.activeView != null) {
                    this.activeView.BeginModal();
                }
                this.activeGameView = this.activeView as IGameView;
                // The new view fades in and the old one fades out; either may be null.
                this.fiber.Start(this.AnimateViews(this.activeView, viewFrom));
                if (this.ActiveViewChanged != null) {
                    this.ActiveViewChanged(this);
                }
                // One immediate Step starts the fade in this frame rather than at the next Update;
                // listeners are notified before it.
                this.fiber.Step();
            }
        }
    }

    public event Action<ViewDirector> ActiveViewChanged;

    public int LayerIndex { get; set; }

    public Camera MainCamera {
        get {
            return this.camera;
        }
    }

    public bool NoViewShown {
        get {
            return (this.viewStack.Count == 0);
        }
    }

    public UICamera UICamera {
        get {
            return this.uiCamera;
        }
    }
}
