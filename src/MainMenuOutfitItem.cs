/*
 * Drives one outfit card in a menu, with UpdateUI as the entry point; it takes the game, the
 * owning character (which may be null), that character's definition and an outfit. UpdateUI spawns
 * a preview model through SetCharacter and attaches the outfit's prop prefabs to bones through
 * SetOutfit. It then retextures the model's materials and chooses which of the rank badge, buy
 * button, equip button and equipped marker to show. SetCharacter must run before SetOutfit,
 * because SetOutfit hangs props under rootTransform, which SetCharacter sets. Clicks and purchase
 * results are passed outward as events.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuOutfitItem : MonoBehaviour {
	public UILabel nameLabel;
	public UILabel abilityLabel;
	public Instantiator2 BuyButton;
	public GameObject equipButton;
	public GameObject background;
	public UILabel levelLabel;
	public GameObject characterPivot;
	public GameObject rankPivot;
	
	public GameObject characterSkin;
	public Material normalMaterial;
	public Material greyedOutMaterial;
	public GameObject equippedPivot;
	public Camera playercamera3d;
	public GameObject playershadow;
	
	/// <summary>
	/// Root pivot taken from the spawned model's AnimationAligner; prop bones are searched from its
	/// parent.
	/// </summary>
	private Transform rootTransform;
	private MaterialCollection materialCollection;
	
	private Game game;

	/// <summary>
	/// Last definition and outfit applied. SetCharacter and SetOutfit rebuild only when the new
	/// value differs, so repeated UpdateUI calls with the same inputs reuse the model and props.
	/// </summary>
	private CharacterDefinition lastCharacter;
	private List<GameObject> currentOutfitProps;
	private CharacterDefinition.Outfit currentOutfit;
	private CharacterDefinition currentCharacterDefinition;
	private Character currentCharacter;
	
	private BuyButton buyButton;
	private AnimationPlayer animPlayer;
	private CharacterDefinition.Outfit lastOutfit;

	
	public event System.Action<MainMenuOutfitItem> EquipClicked;
	public event System.Action<MainMenuOutfitItem> Claimed;
	
	public delegate void BuyEventDelegate(Character character, CharacterDefinition.Outfit outfit);
	
	public event BuyEventDelegate OutfitPurchased;

	private void EquipButtonClicked(UIEvent e) {
		if (EquipClicked != null) {
			EquipClicked(this);
		}
	}

	/// <summary>
	/// Hides the equip button only when a listener exists, then raises EquipClicked; with no
	/// subscriber nothing changes.
	/// </summary>
	public void EquipButtonClicked2() {
		if (EquipClicked != null) {
			equipButton.SetActive(false);
			EquipClicked(this);
		}
	}

	/// <summary>
	/// Reports lastOutfit, the outfit whose props were last built, to the nearest MainMenuOutfits
	/// above this object instead of raising OutfitPurchased.
	/// </summary>
	public void OutfitPurchased2() {
		transform.GetComponentInParent<MainMenuOutfits>().OutfitPurchased(currentCharacter, lastOutfit);
	}

	public void equked() {
		print ("awc");
	}

	
	/// <summary>
	/// Depth-first search below t: each child is compared before its own subtree is searched, and
	/// the first match wins. Returns null when nothing matches; t itself is never compared.
	/// </summary>
	private Transform FindTransform(Transform t, string name) {
		foreach (Transform child in t) {
			if (child.name == name) {
				return child;
			}
			Transform result = FindTransform(child, name);
			if(result != null) {
				return result;
			}
		}
		return null;
	}

	
	/// <summary>
	/// Registered on the buy button by UpdateUI. A failure shows the rank-too-low message only when
	/// there is no character or the outfit is still locked. A success raises OutfitPurchased.
	/// Nothing happens until UpdateUI has stored a game.
	/// </summary>
	private void OnPurchase(bool succces) {
		if (game != null) {
			if (!succces) {
				if (currentCharacter == null || !currentOutfit.IsUnlocked(currentCharacter, game.Director.rankDatabase, game.Director.ConfigurationManager.Config)) {
					game.GameMenu.OverlayViews.PushView<MessageBoxView>().ShowMessage(string.Format(Language.Get("BUY_OUTFIT_RANK_TOO_LOW"), currentOutfit.MinimumRank), Language.Get("OK_BTN"), null);
				}
			} else {
				if (OutfitPurchased != null) {
					OutfitPurchased(currentCharacter, currentOutfit);
				}
			}
			
		}
	}
	public Character CurrentCharacter { get { return currentCharacter; } }
	public CharacterDefinition CurrentCharacterDefinition { get { return currentCharacterDefinition; } }
	public CharacterDefinition.Outfit CurrentOutfit { get { return currentOutfit; } }

	/// <summary>
	/// On a new definition, destroys the old skin and spawns OutfitSkin under characterPivot at
	/// 300x scale, looping LevelUpIdle. It moves the model and shadow onto layer "MenuChar" + index
	/// and sets the camera's culling mask to that single layer. For example, index 2 uses
	/// MenuChar2.
	/// </summary>
	private void SetCharacter(CharacterDefinition character, int index) {
		if (character != lastCharacter) {
			lastCharacter = character;
			
			if (characterSkin != null) {
				Destroy (characterSkin);
				characterSkin = null;
			}

			characterSkin = (GameObject) Instantiate (character.OutfitSkin);
			characterSkin.transform.parent = characterPivot.transform;
			characterSkin.transform.localScale = Vector3.one * 300f;
			characterSkin.transform.localPosition = new Vector3 (1000f, -118, 208);
			characterSkin.transform.localRotation = Quaternion.identity;
			animPlayer = characterSkin.GetComponent<AnimationPlayer>();
			animPlayer.InitializeFromAlreadyLoadedDatabase(characterSkin.GetComponent<AnimationAligner>().gamePivot.parent.animation);
			animPlayer.Play(animPlayer.GetAnimation("LevelUpIdle"), false, 0.0f, false);
			animPlayer.TimeScale = 1.0f;
			
			materialCollection = characterSkin.GetComponent<MaterialCollection>();
			string layerName = "MenuChar" + index;

			playercamera3d.cullingMask = 1 << LayerMask.NameToLayer(layerName);
			NGUITools.SetLayer(characterSkin,LayerMask.NameToLayer(layerName));
			NGUITools.SetLayer(playershadow, LayerMask.NameToLayer(layerName));
			rootTransform = characterSkin.GetComponent<AnimationAligner>().rootPivot;
		}
	}
	
	/// <summary>
	/// On a new outfit, destroys the previous props and loads each prefab listed for outfit.Visual
	/// from Resources/OutfitProps. Each prop is parented to the bone named by its
	/// OutfitProp.BoneAttach, given a zeroed local transform, and put on that bone's layer.
	/// </summary>
	private void SetOutfit(CharacterDefinition.Outfit outfit) {
		if (outfit != lastOutfit) {
			lastOutfit = outfit;
			if (currentOutfitProps == null) {
				currentOutfitProps = new List<GameObject>();
			}
			
			int i;
			//Destroy the old outfit props
			for (i = 0; i < currentOutfitProps.Count; i++) {
				if (currentOutfitProps[i] != null) {
					Destroy(currentOutfitProps[i]);
					currentOutfitProps[i] = null;
				}
			}
			currentOutfitProps.Clear();
			
			//Setup the props (helmet)
			string[] propPrefabNames = OutfitPropDatabase.GetDatabase().GetOutfitProps(outfit.Visual);
			// A null list adds no props, but the old ones have already been removed.
			if (propPrefabNames != null) {
				for (i = 0; i < propPrefabNames.Length; i++) {
					GameObject prop = (GameObject)Instantiate(Resources.Load<GameObject>("OutfitProps/" + propPrefabNames[i]));
					
	             	OutfitProp outfitProp = prop.GetComponent<OutfitProp>();
					prop.transform.parent = FindTransform(rootTransform.parent, outfitProp.BoneAttach);
					prop.transform.localPosition = Vector3.zero;
					prop.transform.localRotation = Quaternion.identity;
					prop.transform.localScale = Vector3.one;
	             	NGUITools.SetLayer(prop, prop.transform.parent.gameObject.layer);
	             	currentOutfitProps.Add(prop);
				}
			}
		}
	}
	
	public void UpdateUI(Game game, Character character, CharacterDefinition characterDefinition, CharacterDefinition.Outfit outfit, bool isNextOutfit, bool showBackground, int index) {
		// Fetches the buy button instance from the instantiator and registers OnPurchase on every
		// call.
		BuyButton.DisableAutomaticInstanceCreation = true;
		buyButton = BuyButton.GetInstanceAs<BuyButton>();
		buyButton.OnPurchase(OnPurchase);
		
		this.game = game;
		currentCharacter = character;
		// Must precede SetOutfit, which needs the rootTransform set here.
		SetCharacter(characterDefinition, index);
		SetOutfit(outfit);
		
		currentCharacterDefinition = characterDefinition;
		currentOutfit = outfit;

		// Only Theo's outfits whose names start with COUNTRY are treated as localization keys;
		// other names are shown as stored.
		nameLabel.text = (characterDefinition.Name == "Theo" && outfit.Name != null && outfit.Name.StartsWith("COUNTRY")) ? Language.Get(outfit.Name) : outfit.Name;
		abilityLabel.text = string.Empty;
		levelLabel.text = outfit.MinimumRank.ToString();
		
		// Always locked when there is no character.
		bool unlocked = character != null && outfit.IsUnlocked(character, game.Director.rankDatabase, game.Director.ConfigurationManager.Config);

		
		//Setup the new outfit materials
		MaterialCollection.DontUseShared = true;
		// Every main material gets the preview texture. Additional groups load
		// Outfits/<Visual>_<ID>_thumb, so Visual knight and ID cape load
		// Outfits/knight_cape_thumb; a missing asset loads null.
		Texture2D texture = outfit.GetPreviewTexture();
		for (int i = 0; i < materialCollection.Materials.Length; i++) {
			materialCollection.Materials[i].mainTexture = texture;
		}
		
		//Setup the additional materials
		if (materialCollection.additionalMaterials != null && materialCollection.additionalMaterials.Length > 0) {
			for (int i = 0; i < materialCollection.additionalMaterials.Length; i++) {
				Texture2D tex = Resources.Load<Texture2D>("Outfits/" + outfit.Visual + "_" + materialCollection.additionalMaterials[i].ID + "_thumb");
				for (int j = 0; j < materialCollection.additionalMaterials[i].Materials.Length; j++) {
					materialCollection.additionalMaterials[i].Materials[j].mainTexture = tex;
				}
			}
		}
		MaterialCollection.DontUseShared = false;
		if (unlocked) {
			// Claimed fires only when ClaimOutfit reports true.
			if (character.ClaimOutfit(outfit.ID)) {
				if (Claimed != null) {
					Claimed(this);
				}
			}
		}
		
		// With a character, owned means it can be equipped; without one, it means the definition
		// may try the outfit on.
		bool isOwned = character != null ? outfit.CanBeEquipped(character, game.Director.rankDatabase, game.Director.ConfigurationManager.Config) : outfit.CanTryOut(characterDefinition, game.Director.ConfigurationManager.Config);
		
		// A rank-0 outfit never shows the badge or the buy button.
		rankPivot.SetActive(outfit.MinimumRank > 0 && !unlocked && !isOwned);
		buyButton.gameObject.SetActive(!isOwned && outfit.MinimumRank > 0);
		buyButton.Disabled = !unlocked;
		if (!isOwned) {
			equipButton.SetActive(false);
			buyButton.UpdateUI(game, outfit.Price);
			equippedPivot.SetActive(false);
		} else {
			// An equipped outfit shows the marker and an owned, unequipped one shows the equip
			// button; with no character, neither shows.
			bool isEquipped = character != null && outfit.ID == character.CurrentOutfitID;
			equippedPivot.SetActive(isEquipped && character != null);
			equipButton.SetActive(!isEquipped && character != null);
			buyButton.gameObject.SetActive(false);
		}
	}
}
