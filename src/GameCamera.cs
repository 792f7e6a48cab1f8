/*
 * Drives the gameplay camera by recording a rest pose in Awake, meaning its local position,
 * rotation and field of view. It can animate the camera toward another reference camera's pose or
 * back to that rest pose, shake a separate pivot at random, and keep a table of zone heights keyed
 * by id. Animations run on a manually stepped fiber that Update advances every frame. Reset
 * terminates that fiber and snaps the camera back to the rest pose. Shaking stays idle until
 * Initialize supplies the Game, and it pauses while the game is paused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fibers;

public class GameCamera : MonoBehaviour
{
  public Camera camera;
  public Camera SuperSkateView;
	public Camera GameOverView;
	public Camera BoostModuleView;
	public Camera SuperSkatePlayingView;
  public Camera TabletPlayView;
  public Camera SuperSkateFallDownView;
    public Camera GameOverInWaterCam;
	
  public float Aspect { get; private set; }
  public Transform shakePivot;
  public DebugView debugView;
  
  /// <summary>
  /// Remaining shake time in seconds; Update keeps shaking while it is zero or more and counts it
  /// down, so it goes negative once shaking ends.
  /// </summary>
  private float shakeTimer;
  private float shakeStrength;
  private Vector3 originalCameraPosition;
  private Quaternion originalCameraRotation;
  /// <summary>
  /// Maps zone id to height; Reset creates and empties it, so it exists as soon as Awake has run.
  /// </summary>
  private Dictionary<int, float> zoneHeights;
  private float originalCameraFieldOfView;
  private Game game;
  private AnimationCurve ease;
  /// <summary>
  /// Created with the Manual bucket, so it advances only when Update calls Step.
  /// </summary>
  private Fiber animateFiber;
  
  private void Awake()
  {
	// On tablets the rest pose is taken from TabletPlayView instead of the main camera; the Reset
	// call below then copies that pose onto the main camera.
	if (SystemInfoHelper.IsTablet())
	{
		originalCameraPosition = TabletPlayView.transform.localPosition;
		originalCameraRotation = TabletPlayView.transform.localRotation;
		originalCameraFieldOfView = TabletPlayView.fieldOfView;
	}
	else
	{
		originalCameraPosition = camera.transform.localPosition;
    	originalCameraRotation = camera.transform.localRotation;
    	originalCameraFieldOfView = camera.fieldOfView;
	}
	
    ease = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    animateFiber = new Fiber(FiberBucket.Manual);
    // animateFiber is already assigned at this point, so Reset takes its branch and snaps the
    // camera to the rest pose just recorded.
    Reset();
  }
  
  public void AddZone(int id, float height)
  {
    // A duplicate id is ignored, so the first height registered for an id stays until RemoveZone.
    if (!zoneHeights.ContainsKey(id))
    {
      zoneHeights.Add(id, height);
    }
  }
  
  public void AnimateCamera(Camera destCamera, float duration, Transform customYTransform = null)
  {
    // Passes no custom global Y, so the destination position comes from destCamera, or from
    // customYTransform when one is given.
    animateFiber.Start(AnimateToCamera(destCamera, ease, duration, null, customYTransform));
  }

  /// <summary>
  /// Coroutine that moves the camera to destCamera's local position, rotation and field of view
  /// over duration. customGlobalYPosition is a world Y that is used only on the plain path. With
  /// customYTransform, the target keeps destCamera's X and Z and adds customYTransform's local
  /// height. It can be yielded from another fiber or started through AnimateCamera.
  /// </summary>
  public IEnumerator AnimateToCamera(Camera destCamera, AnimationCurve curve, float duration, float? customGlobalYPosition, Transform customYTransform = null)
  {
    Vector3 destLocalPosition = destCamera.transform.localPosition;
    if (customGlobalYPosition.HasValue)
    {
      // Converts a world point on the Y axis into this transform's space; only the resulting Y
      // replaces the destination's local Y.
      destLocalPosition.y = transform.InverseTransformPoint(new Vector3(0f, customGlobalYPosition.Value, 0f)).y;
    }

    if (customYTransform != null)
    {
      // Both positions are captured once, before the animation starts.
      Vector3 sourcePos = camera.transform.localPosition;
      Vector3 destPos = destCamera.transform.localPosition;

      IEnumerator[] enums = new IEnumerator[]
      {
        FiberAnimations.FollowPositionLocal(camera.transform,
          delegate { return sourcePos; },
          delegate
          {
            // Computed inside the target delegate, so heights are read from customYTransform and
            // destCamera whenever it is invoked rather than frozen at the start. Example: a
            // destCamera local Y of 5 and customYTransform at local Y 2 give a target Y of 7, with
            // destCamera's captured X and Z.
            Vector3 offsetObstacleLocal = transform.InverseTransformPoint(customYTransform.transform.position);
            return new Vector3(destPos.x,
              destCamera.transform.localPosition.y + offsetObstacleLocal.y,
              destPos.z);
          },
          curve, duration),

        FiberAnimations.RotateTransform(
          camera.transform,
          camera.transform.localRotation,
          destCamera.transform.localRotation,
          curve,
          duration),

        FiberAnimations.FieldOfView(
          camera,
          camera.fieldOfView,
          destCamera.fieldOfView,
          duration,
          curve)
      };

      // The position, rotation and field-of-view animations are combined into one enumerator and
      // waited on together.
      yield return FiberHelper.Compound(enums);
    }
    else
    {
      yield return FiberAnimations.AnimateCameraLocal(
        camera,
        camera.transform.localPosition,
        destLocalPosition,
        camera.transform.localRotation,
        destCamera.transform.localRotation,
        camera.fieldOfView,
        destCamera.fieldOfView,
        duration,
        curve,
        ease,
        ease);
    }
  }
  
  public void AnimateToNormal(float duration)
  {
    animateFiber.Start(AnimateToOriginal(ease, duration));
  }
  
  /// <summary>
  /// Animates from the camera's current pose back to the rest pose recorded in Awake;
  /// AnimateToNormal runs it on the shared fiber.
  /// </summary>
  public IEnumerator AnimateToOriginal(AnimationCurve curve, float duration)
  {
    yield return FiberAnimations.AnimateCameraLocal(
      camera,
      camera.transform.localPosition,
      originalCameraPosition,
      camera.transform.localRotation,
      originalCameraRotation,
      camera.fieldOfView,
      originalCameraFieldOfView,
      duration,
      curve,
      ease,
      ease);
  }

  public void Deinitialize()
  {
    camera.GetComponent<CameraGradient>().Deinitialize();
  }

  /// <summary>
  /// Returns the world X values where the viewport's left and right edges, at mid height, cross the
  /// plane z = zPos; all three points have z = zPos, so the plane is perpendicular to Z. A side
  /// whose ray misses the plane keeps a fallback of the camera's X minus or plus 4, so a camera at
  /// X 10 falls back to (6, 14).
  /// </summary>
  public static Vector2 GetLeftAndRightPositions(Camera camera, float zPos)
  {
    float enter;
    Plane plane = new Plane(new Vector3(0f, 0f, zPos), new Vector3(0f, 1f, zPos), new Vector3(1f, 0f, zPos));
    Ray leftRay = camera.ViewportPointToRay(new Vector3(0, 0.5f, 1));
    Ray rightRay = camera.ViewportPointToRay(new Vector3(1, 0.5f, 1));
    Vector2 leftAndRight = new Vector2(camera.transform.position.x - 4f, camera.transform.position.x + 4f);
    if (plane.Raycast(leftRay, out enter))
    {
      leftAndRight.x = leftRay.GetPoint(enter).x;
    }
    if (plane.Raycast(rightRay, out enter))
    {
      leftAndRight.y = rightRay.GetPoint(enter).x;
    }
    return leftAndRight;
  }
  
  /// <summary>
  /// Returns false with height 0 when no zone is registered; otherwise it returns true with the
  /// value the loop visits last.
  /// </summary>
  public bool GetZoneHeight(out float height)
  {
    height = 0f;
    
    if (zoneHeights.Count == 0)
    {
      return false;
    }
    
    foreach (KeyValuePair<int, float> pair in zoneHeights)
    {
      height = pair.Value; // We use the last one
    }
    return true;
  }

  public void Initialize(Game game)
  {
    this.game = game;
    // Storing the game here is what allows Update to shake.
    camera.GetComponent<CameraGradient>().Initialize();
  }
  
  public void RemoveZone(int id)
  {
    if (zoneHeights.ContainsKey(id))
    {
      zoneHeights.Remove(id);
    }
  }
  
  public void Reset()
  {
    // Recomputed from the current screen size on every Reset; for example, 1920 by 1080 gives
    // about 1.78.
    Aspect = (float)UnityEngine.Screen.width/UnityEngine.Screen.height;
    if (animateFiber != null)
    {
      // The running animation is terminated first, and then the rest pose is forced onto the
      // camera.
      animateFiber.Terminate();
      camera.transform.localPosition = originalCameraPosition;
      camera.transform.localRotation = originalCameraRotation;
      camera.fieldOfView = originalCameraFieldOfView;
    }
    if (zoneHeights == null)
    {
      // Created on the first Reset and reused afterwards; every Reset empties it.
      zoneHeights = new Dictionary<int, float>(CollectionUtils.IntComparer.Instance);
    }
    zoneHeights.Clear();
  }
  
  public void SetEnabled(bool enabled)
  {
    camera.enabled = enabled;
    camera.gameObject.SetActive(enabled);
    // The debug view follows the developer HUD setting, not the enabled argument.
    debugView.enabled = DeveloperMenuView.ShowDeveloperHUD;
  }
  
  public void StartShake(float duration, float shakeStrength)
  {
    // A new call replaces both the remaining time and the strength of any shake already in
    // progress.
    shakeTimer = duration;
    this.shakeStrength = shakeStrength;
  }
  
  public void StopShake()
  {
    // Zero still passes Update's check once, which sets the pivot offset to zero before the timer
    // goes negative.
    shakeTimer = 0;
  }
  
  private void Update()
  {
    if (animateFiber != null)
    {
      animateFiber.Step();
    }
    
    // Shaking needs a game set by Initialize and stops while that game is paused; the timer does
    // not count down during a pause.
    if (shakeTimer >= 0 && game != null && !game.Paused)
    {
      // Each axis gets a random offset in -1..1, scaled by the remaining time clamped to 0..1 and
      // then by strength. Example: a duration of 2 and strength of 0.3 allow offsets up to 0.3 for
      // the first second, after which the limit falls linearly to 0 as the timer runs out.
      shakePivot.localPosition = new Vector3(
        -1 + Random.value * 2,
        -1 + Random.value * 2,
        -1 + Random.value * 2) * 
        Mathf.Clamp01(shakeTimer) *
        shakeStrength;
      shakeTimer -= Time.deltaTime;
    }
  }
}
