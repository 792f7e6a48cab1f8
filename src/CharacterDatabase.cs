/*
 * Database of character definitions that creates their skin instances and computes powerup values.
 * LoadSkins instantiates one skin per definition from Resources and stores it on the definition
 * with its outfit skin prefab. It also records the definition and skin pair in Skins. Powerup
 * values come from the configuration passed to OnInitialize when it holds them, and otherwise from
 * the serialized powerupValues table. GetPowerupValue adds a configured bonus when the matching
 * boost ability is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterDatabase : EntityDatabase<CharacterDefinition> 
{
    [Serializable]
    public class PowerupValue
    {
        public string openGraphObjectIdDev;
        public string openGraphObjectIdProd;
        public List<float> valuePerLevel = new List<float>();
        
        public string GetOpenGraphObjectId()
        {
            return openGraphObjectIdProd;
        }

        /// <summary>
        /// Levels past the end of the list reuse the last value. Example: with three values, level
        /// 5 reads index 2.
        /// </summary>
        public float GetValue(int level)
        {
            return valuePerLevel[Mathf.Min(level, valuePerLevel.Count - 1)];
        }
    }

    public List<PowerupValue> powerupValues;

    public Dictionary<CharacterDefinition, GamePlayerSkin> Skins { get; set; }

    private ConfigurationManager configurationManager;
    
    /// <summary>
    /// Characters for which the manager has no entity count as not owned and get their default
    /// outfit from the configuration.
    /// </summary>
    public void ApplyDefaultOutfitsForNonPurchasedCharacters(CharacterManager characterManager, Configuration configuration)
    {
        for (int i = 0; i < entities.Count; i++)
        {
            if (characterManager.GetEntityFromDefinition(entities[i]) == null)
                entities[i].ApplyDefaultOutfit(configuration);
        }
    }

    public GamePlayerSkin CreateSkin(CharacterDefinition character)
    {
        string skinName = "";
        // Low-performance devices load a NoMorph variant: a SkinName of Foo becomes
        // NoMorph/FooNoMorph.
        if (SystemInfoHelper.IsLowPerformanceDevice())
        {
            skinName = "NoMorph/" + character.SkinName+"NoMorph";
        }
        else
        {
            skinName = character.SkinName;
        }
        Debug.Log("character.SkinName============" + skinName);

        GameObject skinObject = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>(skinName));
        // The instance starts inactive and unparented, with an identity local transform; callers
        // activate and place it.
        skinObject.SetActive(false);
        
        skinObject.transform.parent = null;
        skinObject.transform.localPosition = Vector3.zero;
        skinObject.transform.localRotation = Quaternion.identity;
        skinObject.transform.localScale = Vector3.one;

        return skinObject.GetComponent<GamePlayerSkin>();
    }
    
    public CharacterDefinition GetCharacterFromType(CharacterType characterType)
    {
        for (int i = 0; i < entities.Count; i++)
        {
            if (entities[i].SkinModel.characterType == characterType)
                return entities[i];
        }

        return null;
    }

    /// <summary>
    /// Exact, case-sensitive name match; returns the first match or null.
    /// </summary>
    public CharacterDefinition GetDefinitionFromName(string name)
    {
        for (int i = 0; i < entities.Count; i++)
        {
            if (entities[i].Name == name)
                return entities[i];
        }

        return null;
    }
    
    public float GetPowerupValue(PowerupType powerup, Game game)
    {
        float value = GetPowerupValueInternal(powerup, game);

        // The bonus comes only from config and is 0 before OnInitialize has run or without a
        // powerup durations section.
        float powerupDurationBonus = configurationManager != null && configurationManager.Config.PowerupDurations != null ? configurationManager.Config.PowerupDurations.GetAdditionalPowerupValue(powerup) : 0;

        // The bonus is added only for these five powerups and only while their matching special
        // ability is active; any other type returns the base value unchanged.
        switch (powerup)
        {
            case PowerupType.Magnet:
                if (game.IsSpecialAbilityActive(SpecialAbility.BoostMagnet))
                    value += powerupDurationBonus;
                break;
            case PowerupType.Cloud:
                if (game.IsSpecialAbilityActive(SpecialAbility.BoostCloud))
                    value += powerupDurationBonus;
                break;
            case PowerupType.Score2x:
                if (game.IsSpecialAbilityActive(SpecialAbility.BoostScore2x))
                    value += powerupDurationBonus;
                break;
            case PowerupType.Rocket:
                if (game.IsSpecialAbilityActive(SpecialAbility.BoostRocket))
                    value += powerupDurationBonus;
                break;
            case PowerupType.Shield:
                if (game.IsSpecialAbilityActive(SpecialAbility.BoostShield))
                    value += powerupDurationBonus;
                break;
        }

        return value;
    }

    private float GetPowerupValueInternal(PowerupType powerup, Game game)
    {
        float value;
        // Example: a stored level of 3 reads index 2; levels 0 and 1 both read index 0.
        int lvl = Mathf.Max(game.Director.UserSettings.Powerups.GetPowerupLevel(powerup) - 1, 0); // level - 1 as array first element is level 0.
        if (configurationManager != null && configurationManager.Config.PowerupDurations != null
            && configurationManager.Config.PowerupDurations.GetPowerupValue(powerup, lvl, out value))
        {
            return value;
        }

        // The fallback table is indexed by the enum's integer value, so its order must match
        // PowerupType.
        return powerupValues[(int)powerup].GetValue(lvl);
    }

    public GameObject LoadOutfitSkin(CharacterDefinition character)
    {
        return Resources.Load<GameObject>("OutfitSkins/" + character.SkinName + "Outfit");
    }

    public void LoadSkins()
    {
        // Each call replaces any previous dictionary with a new one; Add throws if a definition
        // appears twice in entities.
        Skins = new Dictionary<CharacterDefinition, GamePlayerSkin>();
        
        foreach (CharacterDefinition character in entities)
        {
            using (new BasicProfilerTimer("Load skin : " + character.Name))
            {
                GamePlayerSkin skin = CreateSkin(character);

                character.SkinModel = skin;
                // The outfit skin is the prefab loaded from OutfitSkins, not an instance of it.
                character.OutfitSkin = LoadOutfitSkin(character);
                
                Skins.Add(character, skin);
            }
        }
    }

    protected override void OnInitialize(ConfigurationManager configurationManager)
    {
        this.configurationManager = configurationManager;
    }
}
