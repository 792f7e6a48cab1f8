using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One element of a module as read from the module database: its pool, its placement, its box in
/// module space, and the floats that its trait and helpers load.
/// </summary>
[Serializable]
public class SerializedGameElement
{
    [NonSerialized]
    public GameElementPool pool;
    public Vector3 position;
    public Vector3 rotation;
    public Vector3 scale;
    public Vector3 center;
    public Vector3 size;
    /// <summary>
    /// Null for the elements of a pool that stores no floats.
    /// </summary>
    public List<float> floats;
}
