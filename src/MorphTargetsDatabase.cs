using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Morph targets of one mesh: its source vertices, the indices of those any target moves, and per
/// target the vertex offsets with the indices they apply to.
/// </summary>
public class MorphTargetsDatabase : ScriptableObject
{
    public Vector3[] sourceVertices;
    public int[] sourceMapping;
    public List<Target> targets = new List<Target>();

    [Serializable]
    public class Target
    {
        public Vector3[] vertices;
        public int[] mapping;
    }
}
