/// <summary>
/// Something the player owns; saved with the ID of its definition, which the manager resolves
/// again on Initialize.
/// </summary>
public abstract class Entity<TEntity, TDef>
    where TEntity : Entity<TEntity, TDef>, new()
    where TDef : EntityDefinition<TDef>
{
    private TDef definition;

    [JsonSerializable("id")]
    public string DefinitionID { get; set; }

    /// <summary>
    /// Setting a definition also sets DefinitionID.
    /// </summary>
    public TDef Definition
    {
        get { return this.definition; }
        set
        {
            this.definition = value;
            if (value != null)
            {
                this.DefinitionID = value.ID;
            }
        }
    }
}
