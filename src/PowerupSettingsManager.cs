using System;
using System.Collections.Generic;

/// <summary>
/// Powerup levels. Level 0 is locked, the top level is 12; every 6 levels a gate must be paid
/// for (in diamonds) before the next upgrade.
/// </summary>
public class PowerupSettingsManager
{
    private const int LevelsPerGate = 6;
    private const int MaxLevel = 12;

    public PowerupSettingsManager()
    {
        this.levels = new Dictionary<string, int>();
        this.gates = new Dictionary<string, int>();
        // A new player starts with magnet, score doubler and shield unlocked.
        this.levels[PowerupType.Magnet.ToString()] = 1;
        this.levels[PowerupType.Score2x.ToString()] = 1;
        this.levels[PowerupType.Shield.ToString()] = 1;
    }

    [JsonSerializable("levels", JsonOption.Container, typeof(int))]
    private Dictionary<string, int> levels { get; set; }

    /// <summary>
    /// Gates passed, by powerup name.
    /// </summary>
    [JsonSerializable("gates", JsonOption.Container, typeof(int))]
    private Dictionary<string, int> gates { get; set; }

    private static PowerupType[] AllTypes
    {
        get { return (PowerupType[])Enum.GetValues(typeof(PowerupType)); }
    }

    public bool CanUpgradePowerup(PowerupType powerup)
    {
        return this.GetPowerupLevel(powerup) < MaxLevel;
    }

    public int GetPowerupLevel(PowerupType powerup)
    {
        int level;
        this.levels.TryGetValue(powerup.ToString(), out level);
        return level;
    }

    public int GetUpgradeGate(PowerupType powerup)
    {
        int gate;
        this.gates.TryGetValue(powerup.ToString(), out gate);
        return gate;
    }

    public bool IsAnyPowerupsLocked()
    {
        return Array.Exists(AllTypes, p => this.GetPowerupLevel(p) == 0);
    }

    public bool IsAnyPowerupsMaxedOut()
    {
        return Array.Exists(AllTypes, p => !this.CanUpgradePowerup(p));
    }

    public bool IsNonePowerupsUpgraded()
    {
        return Array.TrueForAll(AllTypes, p => this.GetPowerupLevel(p) <= 1);
    }

    /// <summary>
    /// True when the next upgrade first needs the gate paid for.
    /// </summary>
    public bool IsPowerupUpgradeLockedByGate(PowerupType powerup)
    {
        int level = this.GetPowerupLevel(powerup);
        return this.CanUpgradePowerup(powerup) && level >= (this.GetUpgradeGate(powerup) + 1) * LevelsPerGate;
    }

    /// <summary>
    /// The upgradable powerup with the lowest level.
    /// </summary>
    public bool TryFindUpgradablePowerup(out PowerupType powerupType, out int level)
    {
        powerupType = default(PowerupType);
        level = MaxLevel;
        foreach (PowerupType powerup in AllTypes)
        {
            if (this.CanUpgradePowerup(powerup) && this.GetPowerupLevel(powerup) < level)
            {
                powerupType = powerup;
                level = this.GetPowerupLevel(powerup);
            }
        }
        return level < MaxLevel;
    }

    /// <summary>
    /// Raises the level by one; when the gate blocked it, the gate is passed as well.
    /// </summary>
    public void UpgradePowerup(PowerupType powerup)
    {
        if (this.IsPowerupUpgradeLockedByGate(powerup))
        {
            this.gates[powerup.ToString()] = this.GetUpgradeGate(powerup) + 1;
        }
        this.levels[powerup.ToString()] = this.GetPowerupLevel(powerup) + 1;
    }
}
