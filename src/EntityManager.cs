using System;
using System.Collections.Generic;

/// <summary>
/// The player's entities of one kind and the current one. Create never changes Current; with
/// nothing current, the first entity is.
/// </summary>
public class EntityManager<TDef, TEntity>
    where TDef : EntityDefinition<TDef>
    where TEntity : Entity<TEntity, TDef>, new()
{
    protected List<TEntity> entities = new List<TEntity>();

    private TEntity current;

    public event Action<EntityManager<TDef, TEntity>, TEntity> OnEntityCreated;

    public event Action OnCurrentChanged;

    public EntityDatabase<TDef> Database { get; private set; }

    public virtual List<TEntity> Entities
    {
        get { return this.entities; }
        set { this.entities = value; }
    }

    /// <summary>
    /// Definition ID of the current entity, kept until Initialize resolves it after a load.
    /// </summary>
    [JsonSerializable("current")]
    public string CurrentID { get; protected set; }

    public TEntity Current
    {
        get { return (this.current == null && this.entities.Count > 0) ? this.entities[0] : this.current; }
        set
        {
            if (value != this.current)
            {
                this.current = value;
                this.CurrentID = value != null ? value.DefinitionID : null;
                if (this.OnCurrentChanged != null)
                {
                    this.OnCurrentChanged();
                }
            }
        }
    }

    public bool AllEntitiesCreated()
    {
        for (int i = 0; i < this.Database.entities.Count; i++)
        {
            if (this.GetEntityFromDefinition(this.Database.entities[i]) == null)
            {
                return false;
            }
        }
        return true;
    }

    public virtual TEntity Create(TDef definition)
    {
        TEntity entity = new TEntity();
        entity.Definition = definition;
        this.entities.Add(entity);
        if (this.OnEntityCreated != null)
        {
            this.OnEntityCreated(this, entity);
        }
        return entity;
    }

    /// <summary>
    /// Matches by definition ID too, so it works on loaded entities before Initialize.
    /// </summary>
    public TEntity GetEntityFromDefinition(TDef definition)
    {
        if (definition == null)
        {
            return null;
        }
        for (int i = 0; i < this.entities.Count; i++)
        {
            if (this.entities[i].Definition == definition || this.entities[i].DefinitionID == definition.ID)
            {
                return this.entities[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Links loaded entities to their definitions, dropping those whose definition is gone, and
    /// restores the current entity.
    /// </summary>
    public virtual void Initialize(EntityDatabase<TDef> database)
    {
        this.Database = database;
        for (int i = 0; i < this.entities.Count; i++)
        {
            TDef definition = database.entities.Find(d => d.ID == this.entities[i].DefinitionID);
            if (definition == null)
            {
                this.entities.RemoveAt(i--);
            }
            else
            {
                this.entities[i].Definition = definition;
            }
        }
        this.current = this.entities.Find(e => e.DefinitionID == this.CurrentID);
    }
}
