using UnityEngine;

/// <summary>
/// The sky behind the game camera: the background renderer draws the settings' gradient material,
/// whose texture is the theme's day or night sky and follows each day/night change.
/// </summary>
public class CameraGradient : MonoBehaviour
{
    public Renderer background;

    private GameSettings settings;

    public void Initialize()
    {
        this.settings = GameSettings.GetSettings();
        this.background.sharedMaterial = this.settings.gradientMaterial;
        this.settings.DayNightChanged += this.SetTime;
        this.SetTime(!Game.IsNight);
    }

    public void Deinitialize()
    {
        this.settings.DayNightChanged -= this.SetTime;
        this.settings.gradientMaterial.mainTexture = null;
    }

    private void SetTime(bool isDay)
    {
        string sky = isDay ? this.settings.gradientSkyboxDay : this.settings.gradientSkyboxNight;
        this.settings.gradientMaterial.mainTexture = ThemeManager.Instance.LoadAsset(sky, typeof(Texture2D)) as Texture;
    }
}
