using UnityEngine;

/// <summary>
/// The speed trail behind the player, shown while super skating.
/// </summary>
public class TrailEffect : MonoBehaviour
{
    public void TurnOn()
    {
        gameObject.SetActive(true);
    }

    public void TurnOff()
    {
        gameObject.SetActive(false);
    }
}
