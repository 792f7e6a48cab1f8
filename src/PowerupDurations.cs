using System.Collections.Generic;

/// <summary>
/// Configuration: per powerup, its value for each level and the bonus a matching special ability
/// adds; these override the values in the character database.
/// </summary>
public class PowerupDurations
{

    public PowerupDurations()
    {
        this.Powerups = new Dictionary<PowerupType, Entry>();
    }

    [JsonSerializable("powerups", JsonOption.Container, typeof(Entry))]
    public Dictionary<PowerupType, Entry> Powerups { get; set; }

    /// <summary>
    /// False, and value 0, when the powerup or the level is not configured.
    /// </summary>
    public bool GetPowerupValue(PowerupType powerup, int level, out float value)
    {
        Entry entry;
        if (this.Powerups.TryGetValue(powerup, out entry) && level >= 0 && level < entry.Levels.Count)
        {
            value = entry.Levels[level];
            return true;
        }
        value = 0f;
        return false;
    }

    public float GetAdditionalPowerupValue(PowerupType powerup)
    {
        Entry entry;
        return this.Powerups.TryGetValue(powerup, out entry) ? entry.Additional : 0f;
    }

    public class Entry
    {

        public Entry()
        {
            this.Levels = new List<float>();
        }

        [JsonSerializable("levels", JsonOption.Container, typeof(float))]
        public List<float> Levels { get; set; }

        [JsonSerializable("additional")]
        public float Additional { get; set; }
    }
}
