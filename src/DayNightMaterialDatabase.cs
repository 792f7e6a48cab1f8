using System;
using UnityEngine;

public class DayNightMaterialDatabase : MonoBehaviour 
{
    #region Inspector

    // An array of all the materials that need their textures replaced for the day/night mode
    public MaterialToModify[] materials;

    #endregion

    #region Inspector class

    [Serializable]
    public class MaterialToModify
    {
        public Material material;

        public Texture dayTexture;
        public Texture nightTexture;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Sets the materials to day or night.
    /// </summary>
    /// <param name="isDay">If set to <c>true</c> is day.</param>
    public void SetTime(bool isDay)
    {
        // Changes shared material assets, so every renderer using them is affected.
        for (int i = 0; i < materials.Length; i++)
        {
            materials[i].material.mainTexture = isDay ? materials[i].dayTexture : materials[i].nightTexture;
        }
    }

    #endregion
}
