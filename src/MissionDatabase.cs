using System.Collections.Generic;
using UnityEngine;

public class MissionDatabase : ScriptableObject
{
    public List<MissionDefinition> missions = new List<MissionDefinition>();

    /// <summary>
    /// The mission with that ID, or null.
    /// </summary>
    public MissionDefinition Get(string id)
    {
        return this.missions.Find(m => m.ID == id);
    }
}
