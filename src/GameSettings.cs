/*
 * Tuning values and level references for one theme, stored on a prefab component. GetSettings
 * keeps one static instance and loads it again when the current theme changes or after
 * ResetSettings has cleared it. SetTime passes a day or night switch on to listeners and to the
 * material database.
 */
using UnityEngine;
using System;

public class GameSettings : MonoBehaviour
{
    public AnimationCurve SuperSkateLandCurve;
    public Material gradientMaterial;
    public GameObject skyObjectPrefab;
    public float backgroundOffset = 0f;

	public enum AtlasModeType
	{
		Time,
		Day,
		Night
	}
	public AtlasModeType AtlasMode;
	
	public Level PlayingLevel;
	public Level BackgroundLevel;
	public Level MiddleGroundLevel;
	public Level SuperSkateLevel;
	public Level SuperSkateLandingLevel;
	public Level BoostLevel;
	public Level CloudLayerLevel;
    public Level[] TutorialLevels;

    public Level AdditionalMiddleGroundLevel;

    public float SkateSpeed = 4;
    public float SkateSpeedCatchUpMultiplier = 1.2f; //Speed multiplier that we use depending on how far the player is behind.
    public float JumpVelocity = 8.50f;
    public float DoubleJumpVelocity = 8.00f;
    public float TripleJumpVelocity = 6.00f;
    public float MaxJumpVelocity = 25.00f;
    public float HoverJumpMinimumVelocity = -2f;
    public float Gravity = 32.00f;
    public float GrindScorePerSecond = 10f;
    public float GrindBonusAbilityMultiplier = 5f;
    /// <summary>
    /// Time in seconds that GameSession.UpdateGrindScore waits after the last grind before it pays
    /// the bonus out.
    /// </summary>
    public float GrindBonusTimeWindow = 1f;
	public float SuperSkateMultiplierSpeed = 2f;
	public float GrindBonusPctPerSecond = 1f;
	public float SuperSkateUpwardsForce = 9.5f;
	public float SuperSkateGravity = -7.5f;
	public float SuperSkateMaximumForce = 3f;
	public float SuperSkateMaximumGravity = -3f;
	public float SuperSkateImpulse = 1.8f;
	public int PointsPerEnemy = 50;
    public float MissileSpeedMultiplier = .8f;
    public float coinPickupRadius = .32f;

	public AnimationCurve timeScaleCurve;
    public GameObject backgroundEffects;

    public DayNightMaterialDatabase dayNightMaterials;
    public float baseChanceForBoardInSuperBox = .4f;
    public float incrementChanceForBoardInSuperBox = .1f;
    public string SkylineOpenGraphID_development;
    public string SkylineOpenGraphID_production;
    public string SkylineOpenGraphID
    {
        get
        {
            // Always returns the production ID.
            return SkylineOpenGraphID_production;
        }
    }
    public string gradientSkyboxDay = "NewYork/Skybox";
    public string gradientSkyboxNight = "NewYork/Skybox_night";

	/// <summary>
	/// Static cache fields shared by every caller. They are compared against the theme on each
	/// GetSettings call.
	/// </summary>
	static ThemeTypes lastThemeSettingsRetrieved = ThemeTypes.None;
    static GameSettings gameSettings = null;
    public static GameSettings GetSettings()
    {
        // when theme changes reload settings
        if(gameSettings == null || ThemeManager.Instance.CurrentTheme != lastThemeSettingsRetrieved)
        {
			// The asset path is "Settings/GameSettings_" followed by the theme name. If no such
			// GameObject loads, settingsGameObject is null and the next line throws.
			GameObject settingsGameObject = ThemeManager.Instance.LoadAsset("Settings/GameSettings_" + ThemeManager.Instance.CurrentTheme, typeof(GameObject)) as GameObject;
            gameSettings = settingsGameObject.GetComponent<GameSettings>();
			// The theme is only recorded once loading has succeeded, so a failed load is tried
			// again on the next call.
			lastThemeSettingsRetrieved = ThemeManager.Instance.CurrentTheme;
        }
        return gameSettings;
    }
	/// <summary>
	/// Returns whether or not the moduleID is located in the background level, middle ground level, or additional middle ground level
	/// </summary>
	public bool IsModuleInBackOrMiddleground(string moduleID)
	{
        // BackgroundLevel and MiddleGroundLevel must be assigned; AdditionalMiddleGroundLevel is
        // optional and is skipped when null.
        return BackgroundLevel.IsModuleInLevel(moduleID) || MiddleGroundLevel.IsModuleInLevel(moduleID) || (AdditionalMiddleGroundLevel != null && AdditionalMiddleGroundLevel.IsModuleInLevel(moduleID));
    }

	public static void ResetSettings()
    {
        // The next GetSettings call loads the settings again even if the theme has not changed.
        gameSettings = null;
    }

	public void SetTime(bool isDay)
	{
		if(DayNightChanged != null)
		{
			// Listeners are notified before the materials switch.
			DayNightChanged(isDay);
		}

		if(dayNightMaterials != null)
		{
			dayNightMaterials.SetTime(isDay);
		}
	}

	public event Action<bool> DayNightChanged;
}
