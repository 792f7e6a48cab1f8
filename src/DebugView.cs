using UnityEngine;

/// <summary>
/// The developer overlay on the game camera, with the switches the game reads while playing.
/// </summary>
public class DebugView : MonoBehaviour
{
    /// <summary>
    /// The player flies: death and fall checks are skipped.
    /// </summary>
    public static bool FlyPlayer = false;

    /// <summary>
    /// Spawned level elements are shown.
    /// </summary>
    public static bool EnableGameElements = true;
}
