using UnityEngine;

/// <summary>
/// The game's access to PlayerPrefs values that live outside the user settings.
/// </summary>
public static class TactilePlayerPrefs
{

    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }
}
