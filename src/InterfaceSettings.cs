using UnityEngine;

/// <summary>
/// Interface settings asset held by the GameDirector.
/// </summary>
public class InterfaceSettings : ScriptableObject
{
}
