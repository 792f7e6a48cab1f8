using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Module pools that LevelModuleSpawner feeds in order; the last pool then repeats, alternating
/// with one pass over the additional level when there is one.
/// </summary>
public class Level : ScriptableObject
{
    public List<ModulePool> pools = new List<ModulePool>();
    public Level additionalLevel;

    /// <summary>
    /// Modules that one pass over the pools feeds.
    /// </summary>
    public int ModulesPerPass
    {
        get
        {
            int count = 0;
            for (int i = 0; i < this.pools.Count; ++i)
            {
                count += PickCount(this.pools[i]);
            }
            return count;
        }
    }

    /// <summary>
    /// Modules that a pool feeds in one pass: Count, or each of its modules once when Count is 0.
    /// </summary>
    public static int PickCount(ModulePool pool)
    {
        if (pool.modules.Count == 0)
        {
            return 0;
        }
        return pool.Count > 0 ? pool.Count : pool.modules.Count;
    }

    public bool IsModuleInLevel(string moduleID)
    {
        for (int i = 0; i < this.pools.Count; ++i)
        {
            List<ModulePoolItem> modules = this.pools[i].modules;
            for (int j = 0; j < modules.Count; ++j)
            {
                if (modules[j].module == moduleID)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
