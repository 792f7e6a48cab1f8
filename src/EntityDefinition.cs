using System;

/// <summary>
/// Data of one kind of entity (a board, boost or character); ID is the key saved entities keep.
/// </summary>
[Serializable]
public abstract class EntityDefinition<TDef> where TDef : EntityDefinition<TDef>
{
    public string ID;

    /// <summary>
    /// Set by the database's Initialize, so prices can be read from the configuration.
    /// </summary>
    public ConfigurationManager ConfigurationManager { get; set; }
}
