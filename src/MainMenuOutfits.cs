using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The outfits panel of the characters tab: one card per outfit of the shown character. Equipping
/// or buying a card's outfit raises OutfitChanged; the close button raises OnCloseClicked.
/// </summary>
public class MainMenuOutfits : MonoBehaviour
{
    /// <summary>
    /// Hidden template card (with MainMenuOutfitItem), cloned under grid.
    /// </summary>
    public GameObject itemPrefab;
    public UIGrid grid;

    public event Action OnCloseClicked;
    public event Action<Character, CharacterDefinition.Outfit> OutfitChanged;

    private Game game;
    private Character character;
    private CharacterDefinition characterDefinition;
    private List<MainMenuOutfitItem> items = new List<MainMenuOutfitItem>();

    public void Initialize(Game game)
    {
        this.game = game;
        itemPrefab.SetActive(false);
    }

    public void UpdateUI(Character character, CharacterDefinition characterDefinition)
    {
        this.character = character;
        this.characterDefinition = characterDefinition;
        DeleteItems();
        itemPrefab.SetActive(true);
        bool nextFound = false;
        for (int i = 0; i < characterDefinition.Outfits.Count; i++)
        {
            CharacterDefinition.Outfit outfit = characterDefinition.Outfits[i];
            // The next outfit is the first one the character has not unlocked yet.
            bool isNext = !nextFound && (character == null || !outfit.IsUnlocked(character, game.Director.rankDatabase, game.Director.ConfigurationManager.Config));
            nextFound |= isNext;

            GameObject itemObject = (GameObject)Instantiate(itemPrefab);
            itemObject.transform.parent = grid.transform;
            itemObject.transform.localPosition = Vector3.zero;
            itemObject.transform.localRotation = Quaternion.identity;
            itemObject.transform.localScale = Vector3.one;
            MainMenuOutfitItem item = itemObject.GetComponent<MainMenuOutfitItem>();
            item.EquipClicked += HandleEquipClicked;
            item.Claimed += HandleClaimed;
            item.OutfitPurchased += OutfitPurchased;
            items.Add(item);
            item.UpdateUI(game, character, characterDefinition, outfit, isNext, true, i);
        }
        itemPrefab.SetActive(false);
        grid.Reposition();
    }

    /// <summary>
    /// Removes every card.
    /// </summary>
    public void DeleteItems()
    {
        for (int i = 0; i < items.Count; i++)
        {
            Destroy(items[i].gameObject);
        }
        items.Clear();
    }

    /// <summary>
    /// The bought outfit is the character's from now on and is worn at once.
    /// </summary>
    public void OutfitPurchased(Character character, CharacterDefinition.Outfit outfit)
    {
        if (!character.BoughtOutfits.Contains(outfit.ID))
        {
            character.BoughtOutfits.Add(outfit.ID);
        }
        game.SaveUserSettings();
        Wear(character, outfit);
    }

    public void CloseClicked()
    {
        if (OnCloseClicked != null)
        {
            OnCloseClicked();
        }
    }

    private void HandleEquipClicked(MainMenuOutfitItem item)
    {
        Wear(item.CurrentCharacter, item.CurrentOutfit);
    }

    /// <summary>
    /// The cards show the new outfit as worn at once; the listener dresses the character.
    /// </summary>
    private void Wear(Character character, CharacterDefinition.Outfit outfit)
    {
        character.CurrentOutfitID = outfit.ID;
        if (OutfitChanged != null)
        {
            OutfitChanged(character, outfit);
        }
        UpdateUI(this.character, characterDefinition);
    }

    /// <summary>
    /// A card claimed an outfit the character's rank unlocked; the claim is saved.
    /// </summary>
    private void HandleClaimed(MainMenuOutfitItem item)
    {
        game.SaveUserSettings();
    }
}
