using System;
using UnityEngine;

/// <summary>
/// Opens the outfits panel; its badge shows while the character has outfits unlocked by rank that
/// it has not claimed yet.
/// </summary>
public class MainMenuOutfitsButton : MonoBehaviour
{
    public GameObject badge;

    public event Action<bool> BadgeChanged;

    /// <summary>
    /// A character not owned (null) has nothing to claim.
    /// </summary>
    public void UpdateUI(Game game, Character character, CharacterDefinition characterDefinition)
    {
        bool visible = false;
        if (character != null && characterDefinition.Outfits != null)
        {
            for (int i = 0; i < characterDefinition.Outfits.Count && !visible; i++)
            {
                CharacterDefinition.Outfit outfit = characterDefinition.Outfits[i];
                visible = outfit.IsUnlocked(character, game.Director.rankDatabase, game.Director.ConfigurationManager.Config)
                    && !outfit.CanBeEquipped(character, game.Director.rankDatabase, game.Director.ConfigurationManager.Config);
            }
        }
        if (badge.activeSelf != visible)
        {
            badge.SetActive(visible);
            if (BadgeChanged != null)
            {
                BadgeChanged(visible);
            }
        }
    }
}
