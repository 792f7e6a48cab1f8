/*
 * Runs the characters tab of the main menu. It shows the selected character's name, its ability
 * and price when not owned, or its mission panel when owned. It also shows the play and outfits
 * buttons, and an expiration countdown. Browsing, purchases, outfit changes and character updates
 * from the main menu state all go through UpdateUI, which rebuilds the panel for the main menu's
 * selected character. Outfit changes are animated on the active menu character before its idle
 * loop restarts. The badge combines the outfits button badge with unclaimed missions.
 */
using UnityEngine;
using System;

public class MainMenuCharactersTab : MainMenuTab
{
	public UILabel							specialAbilityLabel;
	public UILabel							specialAbilityLabel2;
	public GameObject 						missionPanel;
	public GameObject						purchasedPivot;
	public GameObject						notPurchasedPivot;
	public UILabel							abilityDescription;
	public GameObject						genericCharacterPivot;
	public GameObject						expirationPivot;
	public UILabel							expirationDaysLabel;
	public UILabel							expirationTimerLabel;
	public UILabel							characterName;
	public GameObject						outfitsButtonPivot;
	public MainMenuOutfitsButton			outfitsButton;
	public BuyButton						buyButtonInstance;
	public MainMenuOutfits					outfits;
	public PlayButton						playButton;
	public GameObject						panelPivot;
	public GameObject						outfitsPivot;
	
	/// <summary>
	/// The owned entity for the shown character, or null when it is not owned. This null decides
	/// which panel is visible.
	/// </summary>
	private Character						selectedCharacter;
	private CharacterDefinition				currentCharacter;
	/// <summary>
	/// Countdown fiber for characters that can expire. At most one runs, because UpdateExpiration
	/// and TabHidden end the old one first.
	/// </summary>
	private Fibers.Fiber					timerFiber;
	private GameStateMainMenu				mainMenu;
	private Game							game;
	/// <summary>
	/// One-shot flag. It stops the next TabShown from snapping the selection back to the current
	/// character.
	/// </summary>
	private bool							disableFocusCharacterOnNextTabShown;
	private Vector3							rightLocalPosition;

	private System.Collections.IEnumerator AnimateChangingOfOutfit(Character character, CharacterDefinition.Outfit selectedOutfit)
	{
		yield return new Fibers.Fiber.OnExit(() => { });
		mainMenu.ActiveCharacter.StartIdleAnim();
		// The outfit is saved before the particle effect plays, and after a 0.3 s pause the idle
		// loop restarts with the new look.
		character.CurrentOutfitID = selectedOutfit.ID;
		character.ApplyOutfit();
		game.SaveUserSettings();
		mainMenu.ActiveCharacter.changeOutfitParticleEffect.Play();
		yield return FiberHelper.Wait(0.3f);
		mainMenu.ActiveCharacter.OutfitChanged();
	}
	
	protected override bool BadgeShouldBeShown()
	{
		return outfitsButton.badge.activeSelf || game.Director.UserSettings.Missions.AnyUnclaimedMissions();
	}
	
	private void CheatUnlockClicked(UIEvent e)
	{
	}

	public void DisableFocusCharacterOnNextTabShown()
	{
		disableFocusCharacterOnNextTabShown = true;
	}
	
	private void HandleMissionComplete(MissionManager manager, Mission mission)
	{
		UpdateBadge();
	}
	
	private void HandleOutfitChanged(Character character, CharacterDefinition.Outfit selectedOutfit)
	{
		FiberCtrl.Pool.Run(AnimateChangingOfOutfit(character, selectedOutfit));
	}
	
	private void HandleOutfitsButtonBadgeChanged(bool obj)
	{
		UpdateBadge();
	}
	
	protected override void MainMenuEnter()
	{
		outfitsButton.BadgeChanged += HandleOutfitsButtonBadgeChanged;
		// Subscribed on menu enter and removed on menu exit, so the handlers never stack across
		// visits.
		game.Director.UserSettings.Missions.MissionComplete += HandleMissionComplete;
	}
	
	protected override void MainMenuExit()
	{
		outfitsButton.BadgeChanged -= HandleOutfitsButtonBadgeChanged;
		game.Director.UserSettings.Missions.MissionComplete -= HandleMissionComplete;
	}

	public void PrevClicked()
	{
		// true steps to the previous character and false to the next one.
		mainMenu.Move(true);
		UpdateUI();
		game.Director.Sounds.characterMenuRun.Play();
	}
	
	public void NextClicked()
	{
		mainMenu.Move(false);
		UpdateUI();
		game.Director.Sounds.characterMenuRun.Play();
	}
	
	public void OutfitsButtonClicked()
	{
		Character character = game.Director.UserSettings.Characters.GetEntityFromDefinition(mainMenu.SelectedCharacter);
		outfits.UpdateUI(character, mainMenu.SelectedCharacter);
		ShowOutfits();
	}
	
	protected override void OnInitialize(Game game)
	{
		this.game = game;

		missionPanel.GetComponent<MissionPanel>().RankedUp += UpdateOutfitsButton;
		buyButtonInstance.OnPurchase(PurchaseCharacter);
		timerFiber = null;
		mainMenu = game.GetGameState<GameStateMainMenu>(Game.State.MainMenu);
		mainMenu.CharactersUpdated += UpdateUI;
		outfits.Initialize(game);
		outfits.OnCloseClicked += ShowNormal;
		outfits.OutfitChanged += HandleOutfitChanged;
		UpdateUI();
		disableFocusCharacterOnNextTabShown = false;
	}
	
	private void PurchaseCharacter(bool succeed)
	{
		if (succeed)
		{
			// A character without an IAP product is created and made current right here. In both
			// cases the level-up event and the bought view follow.
			if (string.IsNullOrEmpty(currentCharacter.Price.IAP))
			{
				game.Director.Analytics.LogCharacterPurchased(currentCharacter.Name);
				game.Director.UserSettings.Characters.Current = game.Director.UserSettings.Characters.Create(currentCharacter);
				game.SaveUserSettings();
			}
			game.Director.GameEventManager.FireEvent(GameEventType.LevelUpCharacter);
			FiberCtrl.Pool.Run(AdProviderKiip.ShowCharacterBoughtView(game, game.Director.UserSettings.Characters.Current));
			UpdateUI();
		}
	}
	
	private void RankCheatButtonClicked(UIEvent e)
	{
	}

	public void ShowNormal()
	{
		outfits.DeleteItems();
		panelPivot.SetActive(true);
		outfitsPivot.SetActive(false);
		// The outfits button appears only for a definition with at least one outfit.
		outfitsButtonPivot.SetActive(currentCharacter.Outfits != null && currentCharacter.Outfits.Count > 0);
	}
	
    void ShowOutfits()
	{
		panelPivot.SetActive(false);
		outfitsPivot.SetActive(true);
		outfitsButtonPivot.SetActive(false);
	}
	
    void TabHidden()
	{
		missionPanel.GetComponent<MissionPanel>().StopHand();
		if (timerFiber != null)
		{
			timerFiber.Terminate();
			timerFiber = null;
		}
		// Refreshing the badge here lets missions finished while the tab was open show up.
		UpdateBadge();
	}
	
	void TabShown()
	{
		if (!disableFocusCharacterOnNextTabShown)
		{
			GameStateMainMenu gameState = game.GetGameState<GameStateMainMenu>(Game.State.MainMenu);
			// Returning to the tab refocuses the current character unless the flag was set.
			if (gameState.SelectedCharacter != game.Director.UserSettings.Characters.Current.Definition)
			{
				gameState.FocusCharacter(game.Director.UserSettings.Characters.Current.Definition);
			}
		}
		// The flag is cleared every time, so it only affects a single showing.
		disableFocusCharacterOnNextTabShown = false;
		UpdateUI();
	}

	private void UpdateCharacter(CharacterDefinition characterDefinition)
	{
		currentCharacter = characterDefinition;
		selectedCharacter = game.Director.UserSettings.Characters.GetEntityFromDefinition(characterDefinition);
		purchasedPivot.SetActive(selectedCharacter != null);
		notPurchasedPivot.SetActive(selectedCharacter == null);
		if (selectedCharacter == null)
		{
			specialAbilityLabel.text = Language.Get(characterDefinition.Ability.ToString().ToUpperInvariant());
			specialAbilityLabel2.text = specialAbilityLabel.text;
			// The description key is the ability name followed by _description.
			abilityDescription.text = Language.Get(characterDefinition.Ability + "_description");
			genericCharacterPivot.SetActive(true);
			UpdateExpiration(characterDefinition);
			buyButtonInstance.UpdateUI(game, characterDefinition.Price);
		}
		else
		{
			missionPanel.GetComponent<MissionPanel>().Initialize(game, true, false);
			// Re-enables every collider under the panel, including inactive children, so the owned
			// character's missions respond to input.
			foreach (var collider in missionPanel.GetComponent<MissionPanel>().gameObject.GetComponentsInChildren<Collider>(true))
			{
				collider.enabled = true;
			}
		}
		characterName.text = characterDefinition.Name.ToUpperInvariant();
		UpdateOutfitsButton();
		UpdatePlayButton();
		// Menu music follows the selected character.
		game.MusicPlayer.StartMenu(game.Music, mainMenu.SelectedCharacter.Name);
		ShowNormal();
	}
	
	private void UpdateExpiration(CharacterDefinition characterDefinition)
	{
		bool expires = characterDefinition.CanExpire(game.Director.ConfigurationManager.Config);
		expirationPivot.SetActive(expires);
		if (timerFiber != null)
		{
			timerFiber.Terminate();
			timerFiber = null;
		}
		if (expires)
		{
			timerFiber = new Fibers.Fiber(UpdateTimer(characterDefinition), Fibers.FiberBucket.Update);
		}
	}
	
	private void UpdateOutfitsButton()
	{
		outfitsButton.gameObject.SetActive(true);
		outfitsButton.UpdateUI(game, selectedCharacter, currentCharacter);
	}
	
	private void UpdatePlayButton()
	{
		Character character = game.Director.UserSettings.Characters.GetEntityFromDefinition(mainMenu.SelectedCharacter);
		playButton.gameObject.SetActive(character != null);
	}

	private System.Collections.IEnumerator UpdateTimer(CharacterDefinition characterDefinition)
	{
		int lastDays = 0;
		while (true)
		{
			TimeSpan timeToExpiration = characterDefinition.GetTimeToExpire(game.Director.ConfigurationManager.Config);
			// Ends the countdown once the remaining time is negative.
			if (timeToExpiration.Seconds < 0)
			{
				yield break;
			}
			int days = timeToExpiration.Days;
			if (days < 1)
			{
				expirationDaysLabel.gameObject.SetActive(false);
				expirationTimerLabel.gameObject.SetActive(true);
				expirationTimerLabel.text = string.Format(Language.Get("END_TIMER"), timeToExpiration.Hours, timeToExpiration.Minutes, timeToExpiration.Seconds);
			}
			else
			{
				expirationDaysLabel.gameObject.SetActive(true);
				expirationTimerLabel.gameObject.SetActive(false);
				if (days != lastDays)
				{
					lastDays = days;
					// Rewritten only when the day count changes. lastDays starts at 0 and days is
					// at least 1 here, so the first pass always writes. Shows days + 1, so 2 days
					// and 5 hours reads as 3.
					expirationDaysLabel.text = string.Format(Language.Get("END_TIMER_DAYS"), days + 1);
				}
			}
			// Waits about one second by subtracting each frame's time before refreshing.
			float timer = 1;
			while (timer > 0)
			{
				timer -= Time.deltaTime;
				yield return null;
			}
		}
	}
	
	private void UpdateUI()
	{
		// Always rebuilds for the main menu's selected character, which may not be the current
		// one.
		UpdateCharacter(mainMenu.SelectedCharacter);
	}
}
