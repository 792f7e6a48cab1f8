using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mesh replacements of this version of the game, from the asset "ChangeVersion" when there is
/// one: a module's static mesh named here is drawn with the replacement prefab's mesh and materials.
/// </summary>
public class ChangeVersion : ScriptableObject
{
    public List<Replacement> replacements = new List<Replacement>();

    private static ChangeVersion instance;

    public static ChangeVersion Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<ChangeVersion>("ChangeVersion");
                if (instance == null)
                {
                    instance = CreateInstance<ChangeVersion>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// The replacement prefab for the mesh, or null when the mesh is drawn as it is.
    /// </summary>
    public GameObject ReplaceMesh(Mesh mesh)
    {
        for (int i = 0; i < this.replacements.Count; ++i)
        {
            if (this.replacements[i].meshName == mesh.name)
            {
                return this.replacements[i].prefab;
            }
        }
        return null;
    }

    [Serializable]
    public class Replacement
    {
        public string meshName;
        public GameObject prefab;
    }
}
