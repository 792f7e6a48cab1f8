/*
 * Sets the texture of a theme icon from Resources by theme name and then applies per-theme
 * position and scale adjustments from two static tables. A theme missing from either table gets
 * zero offset or unit scale.
 */
using System.Collections.Generic;

using UnityEngine;

public class TravelThemeIcon : MonoBehaviour
{
    public TextureQuad icon;

    /// <summary>
    /// Only the x and y values of these offsets are applied to the icon.
    /// </summary>
    private static Dictionary<ThemeTypes, Vector3> themeOffsets = new Dictionary<ThemeTypes, Vector3>()
    {
        { ThemeTypes.NewYork, new Vector3(0.05632126f, 0f, 0f) },
        { ThemeTypes.Rio, new Vector3(0.04404193f, 0f, 0f) },
        { ThemeTypes.SF, new Vector3(0.04930449f, -0.05788827f, 0f) },
        { ThemeTypes.HA, new Vector3(-0.04893006f, -0.06315088f, 0f) },
        { ThemeTypes.XM, new Vector3(0.05105865f, 0.001754045f, 0f) },
        { ThemeTypes.SHA, new Vector3(0.07386309f, -0.04911733f, 0f) },
        { ThemeTypes.PAR, new Vector3(0.05311048f, 0f, 0f) },
        { ThemeTypes.SYD, new Vector3(0.002950609f, 0.01770329f, 0f) },
        { ThemeTypes.VEGAS, new Vector3(0.03344041f, 0.02006435f, 0f) },
        { ThemeTypes.CAIRO, new Vector3(0f, -0.01247542f, 0f) },
        { ThemeTypes.MONTREAL, new Vector3(0.014f, -0.062f, 0f) },
        { ThemeTypes.HAWAII, new Vector3(0f, -0.01247542f, 0f) },
        { ThemeTypes.HAUNTED, new Vector3(-0.027f, -0.015f, 0f) },
    };

    private static Dictionary<ThemeTypes, float> themeScales = new Dictionary<ThemeTypes, float>()
    {
        { ThemeTypes.NewYork, 1f },
        { ThemeTypes.Rio, 1f },
        { ThemeTypes.SF, 1f },
        { ThemeTypes.HA, 1f },
        { ThemeTypes.XM, 1f },
        { ThemeTypes.SHA, 1f },
        { ThemeTypes.PAR, 1f },
        { ThemeTypes.SYD, 1f },
        { ThemeTypes.VEGAS, 1f },
        { ThemeTypes.CAIRO, 1f },
        { ThemeTypes.MONTREAL, 1.174142f },
        { ThemeTypes.HAWAII, 1f },
        { ThemeTypes.HAUNTED, 1.116858f },
    };

    private Vector3 GetIconLocalScale(ThemeTypes theme)
    {
        float scale;
        if (themeScales.TryGetValue(theme, out scale) == false)
        {
            scale = 1.0f;
        }

        // Scales x and y only; z stays at 1.
        return new Vector3(scale, scale, 1f);
    }

    private Vector3 GetIconPosition(ThemeTypes theme)
    {
        Vector3 offset;
        if (themeOffsets.TryGetValue(theme, out offset) == false)
        {
            offset = Vector3.zero;
        }

        return offset;
    }

    public void SetTheme( ThemeTypes theme )
    {
        this.UpdateIcon(theme);
    }

    private void UpdateIcon( ThemeTypes theme )
    {
        // The resource path ends with the enum's name, so each theme needs a texture under that
        // exact name.
        icon.SetTexture(Resources.Load<Texture2D>("Textures/UI/Themes/" + theme.ToString()));

        Vector3 localPosition = GetIconPosition(theme);
        // Keeps the icon's current z while replacing x and y.
        Vector3 pos = icon.transform.localPosition;
        pos.x = localPosition.x;
        pos.y = localPosition.y;

        icon.transform.localPosition = pos;
        icon.transform.localScale = GetIconLocalScale(theme);
    }
}
