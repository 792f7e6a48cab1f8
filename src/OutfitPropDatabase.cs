using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps an outfit's Visual to the prop prefabs (under Resources/OutfitProps/) worn with it. Loaded
/// once from the "OutfitPropDatabase" asset; without the asset no outfit has props.
/// </summary>
public class OutfitPropDatabase : ScriptableObject
{
    [Serializable]
    public class Entry
    {
        public string visual;
        public string[] props;
    }

    private const string DatabaseName = "OutfitPropDatabase";

    private static OutfitPropDatabase database;

    public List<Entry> entries = new List<Entry>();

    public static OutfitPropDatabase GetDatabase()
    {
        if (database == null)
        {
            database = Resources.Load<OutfitPropDatabase>(DatabaseName) ?? ScriptableObject.CreateInstance<OutfitPropDatabase>();
        }
        return database;
    }

    /// <summary>
    /// Null when the visual has no props.
    /// </summary>
    public string[] GetOutfitProps(string visual)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            if (entries[i].visual == visual)
            {
                return entries[i].props;
            }
        }
        return null;
    }
}
