/*
 * Shows the details panel for one board on the main menu boards screen. The panel holds the
 * board's name, category bonus, level and upgrade price, the buttons to equip, upgrade or buy it,
 * and a 3D preview of its prefab. UpdateUI(definition, category) is the entry point; it stores
 * both values so the parameterless UpdateUI can redraw after an equip, upgrade or purchase.
 * Initialize must run first, because every other method reads the game and database it sets, and
 * it hooks the buy button's purchase callback. Each UpdateUI rebuilds the preview and gives it a
 * material that uses either the owned or the not-owned shader.
 */
using UnityEngine;

public class MainMenuBoardsInfoBox : MonoBehaviour
{
	#region Constants

	private const string LoginBoard = "Social Blast";

	#endregion

	/// <summary>
	/// Raised with no arguments after EquipButtonClicked has made the shown board current and
	/// redrawn this panel.
	/// </summary>
	public event System.Action BoardEquipped;

	#region Variables

	public UILabel nameLabel        = null;
	public UILabel bonusTextLabel   = null;
	public UILabel bonusLabel       = null;

	public GameObject boardPivot    = null;
	public GameObject scooterPivot  = null;

	public Transform boardLocation   = null;
	public Transform scooterLocation = null;

	public GameObject levelPivot    = null;
	public UILabel levelLabel       = null;

	public Shader notOwnedShader    = null;

	public UILabel coinUpgradePriceLabel  = null;
	public UILabel bucksUpgradePriceLabel = null;

	public GameObject upgradeButton = null;
	public GameObject equipButton   = null;

	public UILabel bonusToGetLabel  = null;
	public GameObject bonusBox      = null;

	public MainMenuBoardsSpinButton spinButton = null;

	public GameObject selectedIcon   = null;

    public GameObject bonusBoxNotOwned = null;
    public UILabel bonusToGetLabelNotOwned = null;

	public GameObject buyButtonPivot = null;
	public BuyButton buyButton       = null;

	public GameObject loginButtonPivot = null;

	public GameObject abilityPivot = null;
	public UILabel abilityDescription = null;

	/// <summary>
	/// Shader of the first mesh renderer in the latest preview, captured by UpdateVisualBoard and
	/// used by SetOwned for owned boards.
	/// </summary>
	private Shader originalShader;

    private BoardDatabase database      = null;
    /// <summary>
    /// Set while an upgrade request is pending and cleared in its result callback, so repeated
    /// clicks in that time send no second request.
    /// </summary>
    private bool isUpgrading            = false;
    private Game game                   = null;
    private string categoryID           = null;
    private GameObject boardObject      = null;
    private BoardDefinition boardDefinition = null;

    /// <summary>
    /// The per-instance material made by SetOwned, kept so the next call can destroy it, since
    /// Unity does not release a material made with new Material by itself.
    /// </summary>
    private Material material = null;

	#endregion

	#region Callbacks

    /// <summary>
    /// On success, creates the owned board from the shown definition and makes it current before
    /// saving, so the save and the read of Current.Definition for analytics below both see the new
    /// board; a failed purchase changes nothing.
    /// </summary>
    void BuyButtonOnPurchase (bool succes)
    {
        if(succes)
        {
            game.Director.UserSettings.Boards.Current = game.Director.UserSettings.Boards.Create(boardDefinition);
            game.SaveUserSettings();                        
            
            BoardDefinition definition = game.Director.UserSettings.Boards.Current.Definition;
            game.Director.Analytics.LogBoardPurchased(definition.Name, definition.boardType.Name, definition.boardClass.ToString()); 
			game.Director.GameEventManager.FireEvent(GameEventType.LevelUpBoard);
            game.Director.GameEventManager.FireEvent(GameEventType.BuyBoard);
            FiberCtrl.Pool.Run(AdProviderKiip.ShowBoardBoughtView(game, game.Director.UserSettings.Boards.Current));
        }
    }

	#endregion
	
    #region Public Methods
    /// <summary>
    /// Makes the owned board for the shown definition current, then redraws, which shows the
    /// selected icon and hides the equip button because the board now equals Current.
    /// </summary>
    public void EquipButtonClicked()
    {
        Board board = game.Director.UserSettings.Boards.GetEntityFromDefinition(boardDefinition);
        game.Director.UserSettings.Boards.Current = board;
        UpdateUI();
        if(BoardEquipped != null)
        {
            BoardEquipped();
        }
    }    

	public void FacebookLoginClicked()
	{
	    // The login and registration fiber starts only when no login is already running, so
	    // repeated taps do not start parallel logins.
	    if (!game.Director.FacebookClient.LoginInProgress)
	    {
	        FiberCtrl.Pool.Run(
	            FacebookUtils.EnsureLoggedInAndUserRegistered(game, game.Director.FacebookClient, game.Director.CloudClient));
	    }
	}

    public void UpgradeButtonClicked()
    {
        if(!isUpgrading)
        {
            isUpgrading = true;
            Board board = game.Director.UserSettings.Boards.GetEntityFromDefinition(boardDefinition);

            if (board != null)
            {
               
                // The result callback can run later; it clears the guard either way, and only on
                // success does it redraw the panel and log the upgrade with board.Level as read at
                // that time.
                game.Director.boardDatabase.UpgradeBoard(game, board,
                                                        (bool succed) =>
                                                        {
                                                            isUpgrading = false;
                                                            if(succed)
                                                            {
                                                                UpdateUI();
                                                                game.Director.Analytics.LogBoardUpgrade(board.Definition.Name, board.Definition.boardType.Name, board.Definition.boardClass.ToString(), board.Level);                                                                
                                                            }
                                                        });
            }
        }
    }
	#endregion

    #region Private Methods
    /// <summary>
    /// Must be called before any UpdateUI: it stores the game and board database and wires the spin
    /// button and the purchase callback.
    /// </summary>
    public void Initialize(Game game)
    {
        this.game = game;
        database = game.Director.boardDatabase;

		spinButton.Initialize(game);
		buyButton.OnPurchase(BuyButtonOnPurchase);
    }
    private void SetOwned(bool isOwned)
    {
        // A new material is made on every call; the previous one went with the board that
        // UpdateVisualBoard replaced, so it is destroyed here.
        if (material != null)
        {
            Destroy(material);
        }
        material = new Material(isOwned
                                ? originalShader
                                : notOwnedShader);

        NGUITools.SetLayer(boardObject, gameObject.layer);
        // Properties and texture come from the first renderer only; that one material is then
        // shared by every renderer, so the whole board switches shader together.
        MeshRenderer[] renderers = boardObject.GetComponentsInChildren<MeshRenderer>(true);
        for(int index = 0; index < renderers.Length; index++)
        {
            material.CopyPropertiesFromMaterial(renderers[index].sharedMaterial);
            material.mainTexture = renderers[index].sharedMaterial.mainTexture;
            break;
        }
        for(int index = 0; index < renderers.Length; index++)
        {
            renderers[index].sharedMaterial = material;
        }
    }

    public void UpdateUI()
    {
        UpdateUI(boardDefinition, categoryID);
    }

    /// <summary>
    /// Draws the panel for a definition; boardDefinition and categoryID are stored so UpdateUI()
    /// can redraw the same board later.
    /// </summary>
    public void UpdateUI(BoardDefinition boardDefinition, string categoryID)
    {        
        this.boardDefinition = boardDefinition;
        this.categoryID = categoryID;

        string category;
        ThemeTypes theme;
        bool isThemeUnlocked;

        Board board = game.Director.UserSettings.Boards.GetEntityFromDefinition(boardDefinition);
        
        float value = game.Director.UserSettings.Boards.GetModifierValueOfType(game, boardDefinition);				

        // For a board not yet owned, its level-0 bonus is added to the category total so the label
        // previews the bonus with it owned; a total of 10 and a level-0 value of 4.3 show 15%
        // after CeilToInt.
        if(board == null)
        {
            value += boardDefinition.GetModifierValue(game, 0);
        }

        bool isCurrent = board == game.Director.UserSettings.Boards.Current;
        selectedIcon.SetActive(isCurrent);
        
        nameLabel.text  = boardDefinition.Name;
        bonusLabel.text = string.Format("{0}% {1}", Mathf.CeilToInt(value), Language.Get(boardDefinition.boardType.ModifierType.ToString().ToUpperInvariant()).ToUpper());
        
        // Known theme ids get their localized theme name; any other category id is shown as it is.
        if(ThemeLocalizations.TryGetThemeFromID(categoryID, out theme))
        {
            category = ThemeLocalizations.GetName(theme);
        }
        else
        {
            category = categoryID;
        }
        
        bonusTextLabel.text = string.Format("{0} {1}", category, "Boards Bonus");

        // UpdateVisualBoard has to run before SetOwned, which recolors boardObject and uses the
        // originalShader this call sets.
        UpdateVisualBoard(boardDefinition);

        levelPivot.SetActive(board != null);
        if(board != null)
        {
            // Levels are stored from 0, so a level-0 board is shown as 1.
            levelLabel.text = (board.Level + 1).ToString();
        }

        SetOwned(board != null);

        equipButton.SetActive(board != null && board != game.Director.UserSettings.Boards.Current);

        if(board == null)
        {
            bonusToGetLabelNotOwned.text = string.Format("+{0}%", Language.FormatNumber((int)boardDefinition.startingValue));            
            
            bonusBox.SetActive(false);
            bonusBoxNotOwned.SetActive(true);

            upgradeButton.SetActive(false);
        }
        else
        {
            // The bonus box shows the gain of the next upgrade: the modifier at Level+1 minus the
            // one at Level, truncated to an int.
            float valueAfterUpgrade = boardDefinition.GetModifierValue(game, board.Level+1);
            float valueNow = boardDefinition.GetModifierValue(game, board.Level);

            bonusToGetLabel.text = string.Format("+{0}%", Language.FormatNumber((int)(valueAfterUpgrade-valueNow)));             
            
            int coin = database.GetUpgradePrice(boardDefinition.rarity, board.Level);

            // A price of zero or less hides the upgrade button and the bonus box and leaves the
            // price label with its previous text.
            if (coin > 0)
            {
                coinUpgradePriceLabel.text = coin.FormatNumber(coin % 1000 == 0);
            }
            upgradeButton.SetActive(coin > 0);

            bonusBox.SetActive(coin > 0);
            bonusBoxNotOwned.SetActive(false);
        }
		// Must run before hasBuyButton is worked out, since it supplies isThemeUnlocked; the value
		// stays true when the category has no wheel or matches no theme.
		spinButton.UpdateUI(categoryID, out isThemeUnlocked);

        bool hasBuyButton = board == null && isThemeUnlocked;
        
        buyButtonPivot.SetActive(hasBuyButton);

        loginButtonPivot.SetActive(false);

		if(hasBuyButton)
		{            
            // An empty IAP id is filled in on the definition's own Price, so it stays set for
            // later redraws and for any other reader of that definition.
            if(string.IsNullOrEmpty(boardDefinition.Price.IAP))            
                boardDefinition.Price.IAP = boardDefinition.PartialIAPIdentifier;
            
            buyButton.UpdateUI(game, boardDefinition.Price);            
		}

		// The ability text is looked up with the upper-case enum name as the language key.
		bool hasAbility = boardDefinition.ability != SpecialAbility.None;
		abilityPivot.SetActive(hasAbility);
		if(hasAbility)
		{
			abilityDescription.text = Language.Get(boardDefinition.ability.ToString().ToUpperInvariant());
		}
    }

    /// <summary>
    /// Replaces the preview with a fresh instance of the prefab under the skateboard or scooter
    /// location, reset to local identity, and shows only the pivot for that board class.
    /// </summary>
    void UpdateVisualBoard(BoardDefinition boardDefinition)
    {
        if(boardObject != null)
        {
            Destroy(boardObject);
        }

        boardObject = (GameObject)Instantiate(boardDefinition.prefab);        
        boardObject.transform.parent = (boardDefinition.boardClass == BoardDefinition.BoardClass.Skateboard)? boardLocation : scooterLocation;
        boardObject.transform.localScale = Vector3.one;
        boardObject.transform.localPosition = Vector3.zero;
        boardObject.transform.localRotation = Quaternion.identity;
        
        NGUITools.SetLayer(boardObject, gameObject.layer);
        MeshRenderer[] renderers = boardObject.GetComponentsInChildren<MeshRenderer>(true);
        for (int index = 0; index < renderers.Length; index++)
        {
            // Only the first renderer's shader is kept; SetOwned uses it as the owned shader.
            originalShader = renderers[index].sharedMaterial.shader;            
            break;
        }

        boardPivot.SetActive(boardDefinition.boardClass == BoardDefinition.BoardClass.Skateboard);
        scooterPivot.SetActive(boardDefinition.boardClass == BoardDefinition.BoardClass.Scooter);
    }	

    #endregion
}
