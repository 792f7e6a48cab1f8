using UnityEngine;

/// <summary>
/// Enables or disables the game object depending on enviroment is day or night
/// </summary>
public class DayNightEnabler : MonoBehaviour 
{
    #region Inspector
    /// <summary>
    /// If game object should only be enabled when it is day.
    /// </summary>
    public bool IsDay;
    #endregion

    #region Private fields
    // The settings for the game
    GameSettings settings;
    #endregion

    #region Private methods
    void Awake() 
    {
        settings = GameSettings.GetSettings();
        // Removing first keeps the handler from being added twice if Awake runs again.
        settings.DayNightChanged -= HandleDayNightChanged;
        settings.DayNightChanged += HandleDayNightChanged;

        // Sets the starting state at once instead of waiting for the first change event.
        HandleDayNightChanged(!Game.IsNight);
    }

    /// <summary>
    /// Enables or disables game object.
    /// </summary>
    /// <param name="isDay">If set to <c>true</c> enviroment is in day.</param>
    private void HandleDayNightChanged(bool isDay)
    {
        // Objects marked IsDay stay active only by day; the others only at night.
        gameObject.SetActive(isDay == IsDay);
    }

    private void OnDestroy()
    {
        if (settings != null)
        {
            settings.DayNightChanged -= HandleDayNightChanged;
        }
    }
    #endregion
}
