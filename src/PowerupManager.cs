using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the powerup prefabs, known by their names, and starts and removes powerup instances.
/// </summary>
public class PowerupManager : MonoBehaviour
{
    public List<Powerup> powerups = new List<Powerup>();

    public string GetPowerupGUIDFromType(PowerupType type)
    {
        for (int i = 0; i < powerups.Count; i++)
        {
            if (powerups[i].powerupType == type)
                return powerups[i].name;
        }
        return null;
    }

    /// <summary>
    /// Ends a running powerup of the same type, then starts a new instance on the player. Null when
    /// no prefab has the id.
    /// </summary>
    public Powerup UsePowerup(string guid, GamePlayer player)
    {
        Powerup prefab = powerups.Find(p => p.name == guid);
        if (prefab == null)
            return null;

        for (int i = 0; i < player.ActivePowerups.Count; i++)
        {
            if (player.ActivePowerups[i].powerupType == prefab.powerupType)
                player.ActivePowerups[i].End();
        }

        Powerup powerup = (Powerup)Instantiate(prefab);
        player.ActivePowerups.Add(powerup);
        powerup.Begin(player.Game, player);
        return powerup;
    }

    public void DestroyPowerup(Powerup powerup)
    {
        Destroy(powerup.gameObject);
    }
}
