using System.Collections.Generic;

/// <summary>
/// Picks the modules of one level in order: PickCount modules from each pool, each pool's modules
/// taken in turn. After the first pass the last pool repeats, followed each time by one pass over
/// the additional level. The first module after SetLevel or Reset is pools[0].modules[0].
/// </summary>
public class LevelModuleSpawner
{
    private Level level;
    private ModuleDatabase moduleDatabase;
    private List<ModulePool> firstPass = new List<ModulePool>();
    private List<ModulePool> repeated = new List<ModulePool>();
    private int step;

    public Level Level
    {
        get { return this.level; }
    }

    /// <summary>
    /// Modules left before the owner pops this level; 0 means no limit.
    /// </summary>
    public int MaxModuleCount { get; set; }

    public void SetLevel(Level level)
    {
        this.level = level;
        this.firstPass.Clear();
        this.repeated.Clear();
        ModulePool last = null;
        foreach (ModulePool pool in level.pools)
        {
            AddPicks(this.firstPass, pool);
            if (pool.modules.Count > 0)
            {
                last = pool;
            }
        }
        if (last != null)
        {
            AddPicks(this.repeated, last);
        }
        if (level.additionalLevel != null)
        {
            foreach (ModulePool pool in level.additionalLevel.pools)
            {
                AddPicks(this.repeated, pool);
            }
        }
        this.Reset();
    }

    public void SetModuleDatabase(ModuleDatabase moduleDatabase)
    {
        this.moduleDatabase = moduleDatabase;
    }

    public void Reset()
    {
        this.step = 0;
        foreach (ModulePool pool in this.firstPass)
        {
            pool.LastIndex = -1;
        }
        foreach (ModulePool pool in this.repeated)
        {
            pool.LastIndex = -1;
        }
    }

    /// <summary>
    /// Modules missing from the database are skipped. Null only when the level has no module that
    /// the database holds.
    /// </summary>
    public Module GetNextModule()
    {
        for (int tries = this.firstPass.Count + this.repeated.Count; tries > 0; --tries)
        {
            ModulePool pool;
            if (this.step < this.firstPass.Count)
            {
                pool = this.firstPass[this.step];
            }
            else if (this.repeated.Count > 0)
            {
                pool = this.repeated[(this.step - this.firstPass.Count) % this.repeated.Count];
            }
            else
            {
                return null;
            }
            this.step++;

            for (int i = 0; i < pool.modules.Count; ++i)
            {
                pool.LastIndex = (pool.LastIndex + 1) % pool.modules.Count;
                Module module = this.moduleDatabase.GetModuleFromID(pool.modules[pool.LastIndex].module);
                if (module != null)
                {
                    return module;
                }
            }
        }
        return null;
    }

    private static void AddPicks(List<ModulePool> picks, ModulePool pool)
    {
        int count = Level.PickCount(pool);
        for (int i = 0; i < count; ++i)
        {
            picks.Add(pool);
        }
    }
}
