using UnityEngine;

/// <summary>
/// Marks a button object; its clicks reach handlers through the button component's wiring.
/// </summary>
public class GenericButton : MonoBehaviour
{
}
