/*
 * While the powerup runs, it scans the spawned game elements once per frame and pulls every Coin
 * among them toward the player's body centre. The pull uses the range and acceleration fields,
 * which Range and Acceleration read and write.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The Magnet powerup: coins within Range of the player speed toward it with Acceleration.
/// </summary>
public class Magnet : TimedPowerup
{
    [SerializeField]
    private float range = 3.0f;
    [SerializeField]
    private float acceleration = 40.0f;

    public float Range
    {
        get { return range; }
        set { range = value; }
    }

    public float Acceleration
    {
        get { return acceleration; }
        set { acceleration = value; }
    }

    protected override IEnumerator Logic()
    {
        while (Running)
        {
            BetterList<GameElementTraits> elements = game.LevelSpawner.GameElementSpawner.SpawnedElements;
            for (int i = 0; i < elements.size; i++)
            {
                Coin coin = elements[i] as Coin;
                if (coin != null)
                    coin.Attract(player.BodyCenter, range, acceleration);
            }
            // Yielding null waits one frame, so the scan repeats every frame until Running turns
            // false.
            yield return null;
        }
    }
}
