/*
 * Keeps the player's characters and the rank missions, both saved to JSON under "entities" and
 * "missions". SetMissionAndGameEventManagers has to run before Create or Initialize, since both
 * hand each character the rank database it stores. Initialize then gives every loaded character
 * that database, dresses it, and begins the missions.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Player-owned characters, plus the rank missions that raise the current character's rank.
/// </summary>
public class CharacterManager : EntityManager<CharacterDefinition, Character>
{
    private RankDatabase rankDatabase;

    public event Action<Character, int> CharacterRankedUp;

    public CharacterManager()
    {
        this.Missions = new MissionManager();
    }

    [JsonSerializable("entities", JsonOption.Container, typeof(Character))]
    public override List<Character> Entities
    {
        get { return this.entities; }
        set { this.entities = value; }
    }

    [JsonSerializable("missions", JsonOption.Embedded)]
    public MissionManager Missions { get; private set; }

    /// <summary>
    /// A new character starts at the first rank gate, in its default outfit.
    /// </summary>
    public override Character Create(CharacterDefinition definition)
    {
        // The base class builds the entity from its definition, and the lines after it set the
        // rank fields and the outfit.
        Character character = base.Create(definition);
        character.RankDatabase = this.rankDatabase;
        // With a gate size of 5, IsCharacterRankMaxedOut turns true at rank 5 and stays true until
        // UpgradeMaxRank raises the gate to 10.
        character.MaxRank = this.rankDatabase.GateSize;
        CharacterDefinition.Outfit outfit = definition.DefaultOutfit;
        if (outfit != null)
        {
            character.CurrentOutfitID = outfit.ID;
        }
        return character;
    }

    /// <summary>
    /// Also dresses the loaded characters and starts the rank missions.
    /// </summary>
    public override void Initialize(EntityDatabase<CharacterDefinition> database)
    {
        base.Initialize(database);
        for (int i = 0; i < this.entities.Count; i++)
        {
            // The rank database is not part of the saved data, and IsCharacterRankMaxedOutOverall
            // reads it.
            this.entities[i].RankDatabase = this.rankDatabase;
            this.entities[i].ApplyOutfit();
        }
        this.Missions.Begin();
    }

    public void InvokeCharacterRankedUp(Character character, int rank)
    {
        // The event is null while nobody listens.
        if (this.CharacterRankedUp != null)
        {
            this.CharacterRankedUp(character, rank);
        }
    }

    public bool IsAnyCharacterMaxedOut(RankDatabase rankDatabase)
    {
        for (int i = 0; i < this.entities.Count; i++)
        {
            // Only the highest overall rank counts here, not the paid rank gate.
            if (this.entities[i].IsCharacterRankMaxedOutOverall(this.entities[i].GetRank(rankDatabase)))
            {
                return true;
            }
        }
        return false;
    }

    public void SetMissionAndGameEventManagers(MissionDatabase missionDatabase, GameEventManager gameEventManager, RankDatabase rankDatabase, ConfigurationManager configurationManager)
    {
        this.rankDatabase = rankDatabase;
        this.Missions.SetDatabaseAndEventManager(missionDatabase, gameEventManager);
    }
}
