using System;
using UnityEngine;

/// <summary>
/// The materials of a skin's renderers, grouped so textures can be swapped. While DontUseShared is
/// set, reading Materials gives each renderer its own copy, so changes stay on this instance.
/// </summary>
public class MaterialCollection : MonoBehaviour
{
    [Serializable]
    public class Entry
    {
        public string ID;
        public Renderer[] renderers = new Renderer[0];

        public Material[] Materials
        {
            get { return GetMaterials(renderers); }
        }
    }

    public static bool DontUseShared;

    public Renderer[] renderers = new Renderer[0];
    public Entry[] additionalMaterials;

    public Material[] Materials
    {
        get { return GetMaterials(renderers); }
    }

    private static Material[] GetMaterials(Renderer[] renderers)
    {
        Material[] materials = new Material[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
        {
            materials[i] = DontUseShared ? renderers[i].material : renderers[i].sharedMaterial;
        }
        return materials;
    }
}
