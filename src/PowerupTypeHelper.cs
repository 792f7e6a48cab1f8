using System;

public static class PowerupTypeHelper
{
    /// <summary>
    /// Reads a powerup type name, ignoring case; false for an empty or unknown name.
    /// </summary>
    public static bool TryGetFromString(string name, out PowerupType powerupType)
    {
        return Enum.TryParse(name, true, out powerupType) && Enum.IsDefined(typeof(PowerupType), powerupType);
    }
}
