using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset listing every definition of one kind of entity.
/// </summary>
public abstract class EntityDatabase<TDef> : ScriptableObject where TDef : EntityDefinition<TDef>
{
    public List<TDef> entities = new List<TDef>();

    /// <summary>
    /// Hands the configuration to every definition before OnInitialize runs.
    /// </summary>
    public void Initialize(ConfigurationManager configurationManager)
    {
        for (int i = 0; i < this.entities.Count; i++)
        {
            this.entities[i].ConfigurationManager = configurationManager;
        }
        this.OnInitialize(configurationManager);
    }

    protected virtual void OnInitialize(ConfigurationManager configurationManager)
    {
    }
}
