/*
 * Drives the scene around the start of a game: a set of named cameras, character locations and
 * objects hidden while the chopper is in view. Initialize must run first. It stores the game,
 * disables the component's own camera, builds the ease curve, copies the glow effect from the game
 * camera, then finds and deactivates the six cameras. FadeToCamera runs FadeCamera through the
 * fiber pool to animate the component's camera toward a target. LookingAtChopper and
 * BackInMainMenu hide and show the same set of objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameStartEnvironment : MonoBehaviour
{
	public float IntroCameraDuration = 3f;
	public Transform PlayerLocation;
	public Transform ModuleSpawnLocation;
	public Camera camera;
	public Transform cameraRootPivot;

	/// <summary>
	/// Not serialized and hidden in the Inspector; FindCameras fills these at runtime.
	/// </summary>
	[System.NonSerialized, HideInInspector] public Camera IdleCamera = null;
	[System.NonSerialized, HideInInspector] public Camera LookAtChopper = null;
	[System.NonSerialized, HideInInspector] public Camera IntroCamera = null;
    [System.NonSerialized, HideInInspector] public Camera IntroCamera2 = null;
	[System.NonSerialized, HideInInspector] public Camera BoardCamera = null;
	[System.NonSerialized, HideInInspector] public Camera EventCamera = null;
    public MainMenuCharacterLocation locationFocus;
	public MainMenuCharacterLocation locationPrev;
	public MainMenuCharacterLocation locationNext;
    public Transform helicopterStartPosition;
    public Transform helicopterEndPosition;
	public Transform petLocation;
    public AnimationCurve IntroCameraCurve;
	public AnimationCurve AlignToIdleCurve;
	public float AlignToIdleDuration = 0.4f;
	public Animation rampGuyAnimation;
	public GameObject characterLocations;
    public GameObject[] stuffToHideWhenLookingAtChopper;
	private Game game;
	private AnimationCurve easeCurve;
	private Transform[] characterLocationTransforms;

	public void BackInMainMenu()
	{
        // Null entries in the array are skipped.
        if (stuffToHideWhenLookingAtChopper != null )
        {
            for (int i = 0; i < stuffToHideWhenLookingAtChopper.Length; i++)
            {
                if (stuffToHideWhenLookingAtChopper[i] != null)
                {
                    stuffToHideWhenLookingAtChopper[i].SetActive(true);
                }
            }
        }
	}

	private void CreateGlowEffect(Game game)
	{
		// The glow settings come from the game camera. If that camera has no GlowEffect, no glow
		// is added here.
		GlowEffect glowEffect = game.gameCamera.camera.gameObject.GetComponent<GlowEffect>();
		if (glowEffect != null)
		{
			GlowEffect props = camera.gameObject.AddComponent<GlowEffect>();
			props.glowQuadShader = glowEffect.glowQuadShader;
		    props.glowMaterial = glowEffect.glowMaterial;
		    props.blurMaterial = glowEffect.blurMaterial;
		    props.iterations = glowEffect.iterations;
			// Initialize is called only after all fields have been copied.
			props.Initialize();
		}
	}

	public IEnumerator FadeCamera(Camera target)
    {
        // Animates over 0.5 seconds using easeCurve for all three curves. The curve is only built
        // in Initialize.
        yield return camera.AnimateCameraLocal(camera, target, 0.5f, easeCurve, easeCurve, easeCurve);
	}

    public void FadeToCamera(Camera target)
    {
        FiberCtrl.Pool.Run(FadeCamera(target), false);
	}

	private Camera FindCameraFromPivot(string name)
	{
		// Searches two levels only: active children of cameraRootPivot, then their children. Names
		// are lower-cased before comparison, so callers pass lowercase names. The first match
		// wins, and null is returned if none matches.
		for (int i = 0; i < cameraRootPivot.childCount; i++)
		{
			Transform child = cameraRootPivot.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                for (int j = 0; j < child.childCount; j++)
                {
                    Transform grandChild = child.GetChild(j);
                    if (grandChild.gameObject.name.ToLower() == name)
                    {
                        return grandChild.gameObject.GetComponent<Camera>();
                    }
                }
            }
		}
		return null;
	}

	private void FindCameras()
	{
        IdleCamera = FindCameraFromPivot("idlecamera");
        LookAtChopper = FindCameraFromPivot("lookatchopper");
        IntroCamera = FindCameraFromPivot("introcamera1");
        IntroCamera2 = FindCameraFromPivot("introcamera2");
		BoardCamera = FindCameraFromPivot("boardcamera");
		EventCamera = FindCameraFromPivot("eventcamera");
	}

	public Transform[] GetCharacterLocationTransforms()
	{
		// Built once and cached. Because of the true argument, the result includes inactive
		// children and the characterLocations transform itself. It stays null while
		// characterLocations is unassigned.
		if(characterLocationTransforms == null && characterLocations != null)
		{
			characterLocationTransforms = characterLocations.GetComponentsInChildren<Transform>(true);
		}
		return characterLocationTransforms;
	}

	private void HideCameras()
	{
		// A camera that FindCameras did not find is null, and deactivating it here throws.
		IdleCamera.gameObject.SetActive(false);
		LookAtChopper.gameObject.SetActive(false);
		IntroCamera.gameObject.SetActive(false);
        IntroCamera2.gameObject.SetActive(false);
		BoardCamera.gameObject.SetActive(false);
		EventCamera.gameObject.SetActive(false);
    }

    public void Initialize(Game game)
    {
        this.game = game;
        camera.enabled = false;

        easeCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        CreateGlowEffect(this.game);
		
		FindCameras();
		HideCameras();

		// Tablets get a fixed idle camera rotation, set after the cameras have been hidden.
		if (SystemInfoHelper.IsTablet())
		{
			IdleCamera.transform.localRotation = Quaternion.Euler(new Vector3(353.9584f, 347.5f, 358.8935f));
		}
	}

	public void LookingAtChopper()
	{
        if (stuffToHideWhenLookingAtChopper != null)
        {
            for (int i = 0; i < stuffToHideWhenLookingAtChopper.Length; i++)
            {
                if (stuffToHideWhenLookingAtChopper[i] != null)
                {
                    // This undoes BackInMainMenu, which activates the same objects again.
                    stuffToHideWhenLookingAtChopper[i].SetActive(false);
                }
            }
        }
	}
}
