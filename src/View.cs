/*
 * Base MonoBehaviour for screens run by a ViewManager. Load finds a prefab in the manager's cache
 * or in Resources, instantiates it and sends ViewInitialize; Start sends the initialization
 * messages itself for views not created that way. Modal state lives in ModalResult, with OnEnter
 * and OnExit as hooks for subclasses. Fade is a coroutine run as a fiber: it turns off colliders,
 * drives every IViewFader child frame by frame, and registers an exit callback that turns
 * colliders back on and calls OnFadeDone.
 */
using UnityEngine;
using System.Collections;
using Fibers;

public class View : MonoBehaviour {
	public bool dontUseResourceLoading;
    public float DelayBeforeNextViewFadeIn;

	public bool IsPopUp;
	public bool CanClickThrough;
	public bool DisableFadeIn;
	public bool DisableFadeOut;

    public bool OnDemandView;

    public delegate void FirstFrameEvent();

    public enum ScreenAdjustMode
    {
        Resize,
        Scale,
        Fixed,
    }

    public bool screenAdjustFixed;

    /// <summary>
    /// Only Fixed or Scale can be returned; Resize never is.
    /// </summary>
    public ScreenAdjustMode screenAdjustMode
    {
        get
        {
            if (screenAdjustFixed) return ScreenAdjustMode.Fixed;
            return ScreenAdjustMode.Scale;
        }
    }

	/// <summary>
	/// True from BeginModal until EndModal is given a non-null result; EndModal(null) leaves the
	/// view modal.
	/// </summary>
	public bool IsModal { get { return ModalResult == null; } }
	public ViewManager Manager { get; set; }
	public object ModalResult { get; private set; }
    public bool BlockAllViews { get; set; }
    public bool BlockViewHeightAdjust { get; set; }

	public bool WasLoadedAsResource { get; private set; }
    public UnityEngine.Vector2 maxSize = UnityEngine.Vector2.zero;
    public UnityEngine.Color   backgroundColor = UnityEngine.Color.clear;

	public void BeginModal() {
		ModalResult = null;
		OnEnter();
	}

	public void EndModal(object modalResult) {
		ModalResult = modalResult;
		OnExit();
	}

	/// <summary>
	/// Ends with the boxed int 0, so IsModal becomes false.
	/// </summary>
	void EndModal(UIEvent e) {
		EndModal(0);
	}

	public IEnumerator EndModalWait(object modalResult) {
		EndModal(modalResult);
		// Yields one frame at a time until the manager's top view is something other than this
		// view.
		while (Manager.TopView != null && Manager.TopView == this) {
			yield return null;
		}
	}

	public IEnumerator Fade(IViewFadeDirection direction, FirstFrameEvent firstFrameEvent) {

		// Collider children, inactive ones included, are turned off so input cannot reach the view
		// while it fades.
		Collider[] colliders = gameObject.GetComponentsInChildren<Collider>(true);
		for (int i = 0; i < colliders.Length; i++) {
			if (colliders[i] != null) {
				colliders[i].enabled = false;
			}
		}

		// Registers the callback that restores the colliders and calls OnFadeDone when the fiber
		// exits.
		yield return new Fiber.OnExit(delegate(){
			if (colliders != null) {
				for (int i = 0; i < colliders.Length; i++) {
					if (colliders[i] != null) {
						colliders[i].enabled = true;
					}
				}
			}
			OnFadeDone(direction);
		});		

		IViewFader[] faders = gameObject.GetComponentsInChildren<IViewFader>(true);
        ButtonAnimationHandler[] buttonScales= gameObject.GetComponentsInChildren<ButtonAnimationHandler>(true);

        // Button animations stay off during the fade and come back only after a fade in, so a
        // faded-out view keeps them off.
        if (faders.Length > 0) {
            foreach (ButtonAnimationHandler bs in buttonScales) {
                bs.enabled = false;
            }
			for (int i = 0; i < faders.Length; i++) {
				faders[i].FadeStarted(this, direction);
			}

			bool firstFrameExecuted = false;
			bool finished = false;
			// Runs until every fader's Fade returns false, yielding a frame per pass;
			// firstFrameEvent fires after the first pass, or at once if there are no faders.
			while (!finished) {
				finished = true;
				for (int i = 0; i < faders.Length; i++) {
					if (faders[i].Fade(this, direction)) {
						finished = false;
					}
				}

				if (!firstFrameExecuted) {
					firstFrameExecuted = true;
					if (firstFrameEvent != null) firstFrameEvent();
				}

				yield return null;
			}

			for (int i = 0; i < faders.Length; i++) {
				faders[i].FadeEnded(this, direction);
			}

            if (direction == IViewFadeDirection.In) {
                foreach (ButtonAnimationHandler bs in buttonScales) {
                    bs.enabled = true;
                }
            }
        }
        else if (firstFrameEvent != null) {
			firstFrameEvent();
		}
	}

	protected Object InstantiateAndAddToViewLayer(Object prefab) {
		Object result = Instantiate(prefab);
		// Component or GameObject results are moved to this view's layer; any other object type is
		// returned unchanged.
		if (result is Component) {
			var componentResult = (Component) result;
			NGUITools.SetLayer(componentResult.gameObject, gameObject.layer);
			return result;
		}
		else if (result is GameObject) {
			var gameObjectResult = (GameObject) result;
			NGUITools.SetLayer(gameObjectResult, gameObject.layer);
		}
		return result;
	}

	public static View Load(string prefabName, ViewManager manager) {
		return Load(prefabName, null, manager);
	}
    
    public static View Load(string prefabName, object initializeParameter, ViewManager manager) {  
        View viewprefab = null;

        viewprefab = manager.GetViewPrefab(prefabName);
        
        // The manager's prefab is preferred, and Resources is tried only if it has none.
        if ( viewprefab == null ) {
            viewprefab = Resources.Load(prefabName, typeof(View)) as View;
        }

		if (viewprefab == null) {
			return null;
        }

        View view = Instantiate(viewprefab) as View;
		if (view == null) {
			return null;
		}

		view.Manager = manager;
		view.WasLoadedAsResource = true;
		// A null parameter becomes 0, so ViewInitialize receivers always get a value.
		if (initializeParameter == null) initializeParameter = 0;
		view.gameObject.SendMessage("ViewInitialize", initializeParameter, SendMessageOptions.DontRequireReceiver);
		return view;
	}

	// Use this for initialization
	protected virtual void Start () {
		// Views created by Load have WasLoadedAsResource set and already received ViewInitialize,
		// so only views placed directly in a scene send these messages here.
		if (Application.isPlaying && dontUseResourceLoading == false && WasLoadedAsResource == false) {
			SendMessage("ViewInitialize", 0, SendMessageOptions.DontRequireReceiver);
			SendMessage("ViewWillAppear", null, SendMessageOptions.DontRequireReceiver);
			SendMessage("ViewAppear", null, SendMessageOptions.DontRequireReceiver);
		}
	}

    public virtual void OnEnable()
    {    
    }

	protected virtual void OnEnter() {
	}

	protected virtual void OnExit() {
	}

	protected virtual void OnFadeDone(IViewFadeDirection direction) {
	}

    public void SetSizeAndDoLayout(UnityEngine.Vector2 newSize)
    {
	}

}
