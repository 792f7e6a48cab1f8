/*
 * Holds the travel map's layout and the progress rules based on it: an ordered list of characters,
 * each with a rank range and a list of themes. Progress is one integer across all characters, in
 * which every character except the last adds (EndRank - StartRank) - Themes.Count - 1 steps.
 * GetMission, IsCharacterUnlocked and IsThemeUnlocked use the same running offset, so the node
 * where a character or theme is offered for purchase is the same progress value that unlocks it.
 */
using Solaris.CoreUI;

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rank places the theme in the progress formulas below; dot is the map transform that carries the
/// theme dot's instantiator.
/// </summary>
[Serializable]
public class TravelTheme
{
    public ThemeTypes  ThemeType;
    public int         Rank;
    public Transform   dot;
}

/// <summary>
/// ExecuteInEditMode makes Unity run this component's callbacks in the editor as well.
/// </summary>
[ExecuteInEditMode]
public class TravelWorld : MonoBehaviour
{
    public List<TravelCharacter> Characters;

    public GameObject CharacterDotPrefab;
    public GameObject ThemeDotPrefab;

    public Material splineMaterial;

    public GameObject ThemeNodeDotPrefab;

    public TravelSpline endSpline;

    public UIContainer bounds;

    public MeshFilter mapMesh;
    public MeshFilter mapMeshFolded;
    public MeshFilter mapMeshShadow;

    private TravelCharacter GetCharacterFromTheme(TravelTheme theme)
    {
        for (int i = 0; i < Characters.Count; ++i)
        {
            if (Characters[i].ContainsTheme(theme))
                return Characters[i];
        }

        return null;
    }

    public int GetMaxProgress()
    {
        int progress = 0;
        for(int i=0;i<Characters.Count;++i)
        {
            TravelCharacter character = Characters[i];

            //Last character
            if(i == Characters.Count-1 && character.Themes.Count > 0)
            {
                TravelTheme lastTheme = character.Themes[character.Themes.Count-1];

                // The last character counts only up to its last theme, not up to its EndRank; for
                // example, StartRank 0, last theme Rank 6 and 2 themes give 4.
                progress += (lastTheme.Rank - character.StartRank) - character.Themes.Count;
            }
            else
            {
                // For example, StartRank 0, EndRank 10 and 2 themes add 10 - 2 - 1 = 7 steps.
                progress += ( (character.EndRank-character.StartRank) - character.Themes.Count ) - 1;
            }

            
        }

        return progress;
    }

    public MissionDefinition GetMission(int progress)
    {
        int characterProgress = 0;

        for(int i=0;i<Characters.Count;++i)
        {
            TravelCharacter character = Characters[i];
            int characterNode = characterProgress;

            // The first node of each character's block is the offer to buy that character.
            if(progress == characterNode)
            {
                return this.GetMissionDefinitionFromID("BuyCharacter," + character.CharacterType.ToString());
            }

            for (int j = 0; j < character.Themes.Count; ++j)
            {
                TravelTheme theme = character.Themes[j];

                // Each earlier theme of the same character is subtracted; for example, offset 7
                // with a theme of Rank 4 at index 0 gives node 10.
                int themeNode = characterProgress + theme.Rank - (j + 1);

                if (themeNode == progress)
                {
                    return this.GetMissionDefinitionFromID("BuyTheme," + theme.ThemeType.ToString());
                }
            }

            //-1 because of the node for this character
            characterProgress += (character.EndRank - character.StartRank) - character.Themes.Count - 1;
        }

        return null;
    }

    /// <summary>
    /// Builds a one-step mission that persists across sessions from an id of the form prefix,name;
    /// the part after the comma becomes the mission data. Any other prefix returns null.
    /// </summary>
    public MissionDefinition GetMissionDefinitionFromID(string id)
    {
        if (id.StartsWith("BuyCharacter") == true)
        {
            string[] args = id.Split(",".ToCharArray(), StringSplitOptions.None);

            MissionDefinition m = new MissionDefinition();
            m.ID = id;
            m.Goal = 1;
            m.acrossSessions = true;
            m.Reward = 1;
            m.Objective = GameEventType.BuyCharacter;
            m.Data = args[1];
            m.Order = 1;

            return m;
        }
        else if (id.StartsWith("BuyTheme") == true)
        {
            string[] args = id.Split(",".ToCharArray(), StringSplitOptions.None);

            MissionDefinition m = new MissionDefinition();
            m.ID = id;
            m.Goal = 1;
            m.acrossSessions = true;
            m.Reward = 1;
            m.Objective = GameEventType.BuyTheme;
            m.Data = args[1];
            m.Order = 1;

            return m;
        }

        return null;
    }

    private TravelTheme GetThemeFromRank(TravelCharacter travelCharacter, int rank)
    {
        for (int i = 0; i < travelCharacter.Themes.Count; ++i)
        {
            if (travelCharacter.Themes[i].Rank == rank)
                return travelCharacter.Themes[i];
        }

        return null;
    }

    private TravelCharacter GetTravelCharacterFromCharacter(Character character)
    {
        for (int i = 0; i < Characters.Count; ++i)
        {
            if (Characters[i].CharacterType == character.Definition.SkinModel.characterType)
                return Characters[i];
        }
        return null;
    }

    public bool IsCharacterUnlocked(TravelManager travelManager, TravelCharacter characterToTest)
    {
        int progress = travelManager.Progress;
        int accumulativeProgress = 0;

        for (int i = 0; i < Characters.Count; ++i)
        {
            TravelCharacter character = Characters[i];

            int characterProgress = ( character.EndRank - character.StartRank ) - character.Themes.Count - 1;

            // A character counts as unlocked once progress reaches its node, after the steps of all
            // earlier characters, where GetMission offers to buy it.
            if (character == characterToTest)
                return progress >= accumulativeProgress;

            accumulativeProgress += characterProgress;
        }

        return false;
    }

    public bool IsThemeUnlocked(TravelManager travelManager, TravelTheme theme, out TravelCharacter travelCharacter)
    {
        travelCharacter = this.GetCharacterFromTheme(theme);

        if (travelCharacter != null)
        {
            int progress = travelManager.Progress;
            int accumulativeProgress = 0;

            for (int i = 0; i < Characters.Count; ++i)
            {
                TravelCharacter character = Characters[i];

                int characterProgress = (character.EndRank - character.StartRank) - character.Themes.Count - 1;

                for (int j = 0; j < character.Themes.Count; ++j)
                {
                    TravelTheme testTheme = character.Themes[j];
                    if (testTheme == theme)
                        return progress >= testTheme.Rank - (j + 1) + accumulativeProgress;
                }

                accumulativeProgress += characterProgress; //this character didn't have the theme in its list
            }
        }

        return false;
    }
}
