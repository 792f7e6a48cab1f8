using System;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using UnityEngine;

/// <summary>
/// Mission panel.
/// </summary>
public class MissionPanel : MonoBehaviour
{
	/// <summary>
	/// Occurs when claiming needed changed.
	/// </summary>
	public event Action<MissionPanel> ClaimingNeededChanged;

	/// <summary>
	/// Occurs when ranked up.
	/// </summary>
	public event Action RankedUp;

	/// <summary>
	/// The rank bar.
	/// </summary>
	public RankBar rankBar;

	/// <summary>
	/// The missions.
	/// </summary>
	public GameObject[] missions;

	/// <summary>
	/// The character maxed out pivot.
	/// </summary>
	public GameObject characterMaxedOutPivot;

	/// <summary>
	/// The character not maxed out pivot.
	/// </summary>
	public GameObject characterNotMaxedOutPivot;

	/// <summary>
	/// The rank not maxed out.
	/// </summary>
	public GameObject rankNotMaxedOut;

	/// <summary>
	/// The rank maxed out.
	/// </summary>
	public GameObject rankMaxedOut;

	/// <summary>
	/// The rank maxed out description.
	/// </summary>
	public UILabel rankMaxedOutDescription;

	/// <summary>
	/// The rank maxed out coin price.
	/// </summary>
	public UILabel rankMaxedOutCoinPrice;

	/// <summary>
	/// The rank maxed out bucks price.
	/// </summary>
	public UILabel rankMaxedOutBucksPrice;

	/// <summary>
	/// The rank next rank count.
	/// </summary>
	public UILabel rankNextRankCount;

	/// <summary>
	/// The unlock button.
	/// </summary>
	public GameObject unlockButton;

	/// <summary>
	/// The unlock button bucks.
	/// </summary>
	public GameObject unlockButtonBucks;

	public GameObject orWord;

	/// <summary>
	/// The medal destinations, used for FTUE
	/// </summary>
	public Transform[] medalDestinations;

	/// <summary>
	/// The unlock rank shop item.
	/// </summary>
	private ShopItem unlockRankShopItem;

	/// <summary>
	/// The mission shop item.
	/// </summary>
	private ShopItem missionShopItem;

	/// <summary>
	/// The maxed out button clicked.
	/// </summary>
	private bool maxedOutButtonClicked = false;

	/// <summary>
	/// The is skipping.
	/// </summary>
	private bool isSkipping;

	/// <summary>
	/// The is from pause menu.
	/// </summary>
	private bool isFromPauseMenu;

	/// <summary>
	/// The hand fiber.
	/// </summary>
	private Fiber handFiber;

	/// <summary>
	/// The game.
	/// </summary>
	private Game game;

	/// <summary>
	/// The claiming needed.
	/// </summary>
	private bool claimingNeeded;

	/// <summary>
	/// The claiming enabled.
	/// </summary>
	private bool claimingEnabled;

	/// <summary>
	/// The animate fiber.
	/// </summary>
	private Fiber animateFiber;

	/// <summary>
	/// Amount of missions we still need to claim
	/// </summary>
	int missionsToClaim;

	/// <summary>
	/// Initializes the panel.
	/// </summary>
	/// <param name='game'>
	/// The game object.
	/// </param>
	/// <param name='claimingEnabled'>
	/// If set to <c>true</c> claiming is enabled.
	/// </param>
	/// <param name='isFromPauseMenu'>
	/// If set to <c>true</c> uninitialized is from pause menu.
	/// </param>
	public void Initialize(Game game, bool claimingEnabled, bool isFromPauseMenu = false)
	{
		// The pause-menu flag hides all three unlock controls, so a rank cap can only be bought
		// from the non-pause entry point.
		this.game = game;
		this.claimingEnabled = claimingEnabled;
		this.isFromPauseMenu = isFromPauseMenu;
		this.unlockButton.SetActive(!this.isFromPauseMenu);
		this.unlockButtonBucks.SetActive(!this.isFromPauseMenu);
		this.orWord.SetActive(!this.isFromPauseMenu);

		// Sort missions from normal to LevelUp
		List<Mission> sortedList = this.SortActiveMissions();

		// Update the rank bar.
		this.rankBar.UpdateBar(game);

		// Find the mission shop item.
		this.missionShopItem = game.Director.ConfigurationManager.Config.MissionItems.Count > 0 ? game.Director.ConfigurationManager.Config.MissionItems[0] : null;

		// Format the mission price.
		string formattedPrice = this.missionShopItem != null ? this.missionShopItem.GetFormattedPrice(game.Director.InAppPurchaseManager, game) : string.Empty;

		// Check if the ranks are complete.
		if (game.Director.UserSettings.Travel.IsRankComplete)
		{
			// Remove old and create new missions.
			this.RemoveOldAndCreateNewMissions();
			// Saved right away so the freshly created missions survive even if the panel closes
			// before anything is claimed.
			game.SaveUserSettings();
		}

		// Reset to zero
		this.missionsToClaim = 0;

		// Loop through each player mission.
		for (int i = 0; i < this.missions.Length; i++)
		{
			// Check if there is another mission.
			if (i < sortedList.Count)
			{
				// Check to see if the condition is there to complete the mission
				this.EvaluateActiveMission(sortedList[i]);

				// Initialize the mission.
				MissionItem missionItem = this.missions[i].GetComponent<MissionItem>();
								
				// Only the third slot gets the last flag set; with fewer than three missions no
				// item receives it.
				missionItem.Initialize(game, i, sortedList[i], this.rankBar, this.claimingEnabled, this.isFromPauseMenu, formattedPrice, i == 2);
				
				// Reset the position of the item with 0 offset horizontally
				Vector3 localPos = missionItem.transform.localPosition;
				// Clears any horizontal offset left behind by an interrupted move-out or move-in
				// animation.
				localPos.x = 0f;
				missionItem.transform.localPosition = localPos;

				if (game.Director.UserSettings.TutorialActive)
				{
					if (this.isFromPauseMenu)
					{
						// In the tutorial, opening from the pause menu leaves the items visible
						// but not clickable.
						missionItem.DisableButtons();
					}
				}

				// Claiming and skipping
				missionItem.ClaimClicked -= HandleMissionItemClaimClicked;
				// Unsubscribing first keeps repeated Initialize calls, such as after a rank-up or
				// an unlock, from attaching the handler twice and firing one click several times.
				missionItem.ClaimClicked += HandleMissionItemClaimClicked;
				missionItem.SkipClicked -= HandleMissionItemSkipClicked;
				missionItem.SkipClicked += HandleMissionItemSkipClicked;

				// Increment the counter if it's complete but hasn't been claimed yet
				if (!sortedList[i].IsClaimed && sortedList[i].IsComplete)
				{
					// Evaluation runs first, so a mission that was completed silently because its
					// goal is impossible is counted here too.
					this.missionsToClaim++;
				}
			}
			else
			{
				// Deactivate the mission panel.
				this.missions[i].SetActive(false);
			}
		}

		// Start the animate fiber.
		this.animateFiber = new Fiber(FiberBucket.Manual);

		// Check to see if the character is maxed out.
		int characterRank = game.Director.UserSettings.Characters.Current.GetRank(game.Director.rankDatabase);
		// Overall max-out hides the whole rank area; a per-rank cap instead swaps in the unlock
		// offer. Either one turns off claiming needed.
		bool isCharacterMaxedOut = game.Director.UserSettings.Characters.Current.IsCharacterRankMaxedOutOverall(characterRank);
		bool isCharacterRankMaxedOut = game.Director.UserSettings.Characters.Current.IsCharacterRankMaxedOut(characterRank);

		// Update character maxed out pivot.
		this.characterMaxedOutPivot.SetActive(isCharacterMaxedOut);
		this.characterNotMaxedOutPivot.SetActive(!isCharacterMaxedOut);

		// Set claiming needed...
		this.ClaimingNeeded = (missionsToClaim > 0 && !isCharacterMaxedOut && !isCharacterRankMaxedOut);

		// Check to see if rank is maxed out.
		if (!isCharacterMaxedOut)
		{
			this.rankNotMaxedOut.SetActive(!isCharacterRankMaxedOut);
			this.rankMaxedOut.SetActive(isCharacterRankMaxedOut);

			// Check to see if the rank is maxed out.
			if (isCharacterRankMaxedOut)
			{
				// Update rank maxed out UI.
				this.rankMaxedOutDescription.text = string.Format(Language.Get("CHARACTER_RANK_LOCKED"), 25);
				// The rank count is fixed at 25 in both labels and does not come from the rank
				// database.
				this.rankNextRankCount.text = string.Format("+{0}", 25);

				// Find the shop item.
				unlockRankShopItem = CreateUnlockRankShopItem(false, true);
				// Both prices are filled in so the coin and bucks buttons can be shown together.
				this.rankMaxedOutCoinPrice.text = unlockRankShopItem.CoinPrice.FormatNumber(true);
				this.rankMaxedOutBucksPrice.text = Language.FormatNumber(unlockRankShopItem.DiamondPrice);
			}
		}
	}

	/// <summary>
	/// Removes the old and create new missions.
	/// </summary>
	private void RemoveOldAndCreateNewMissions()
	{
		// Replace all missions.
		List<Mission> activeMissions = new List<Mission>(game.Director.UserSettings.Missions.ActiveMissions);

		// Loop through each active mission.
		for (int i = 0; i < activeMissions.Count; i++)
		{
			// Resolve the mission silently.
			game.Director.UserSettings.Missions.ResolveMission(activeMissions[i]);
		}

		// Add the mission evaluator.
		game.Director.UserSettings.Missions.MissionEvaluator = MissionEvaluator;

		// Create the mission indexes.
		for (int i = 0; i < 3; i++)
		{
			// Add the active mission.
			game.Director.UserSettings.Missions.CreateMission();
		}

		// Sort the new missions.
		this.SortActiveMissions();

		// Remove the mission evaluator.
		game.Director.UserSettings.Missions.MissionEvaluator = null;
	}

	/// <summary>
	/// Mission evaluator.
	/// </summary>
	/// <returns>
	/// The evaluator.
	/// </returns>
	/// <param name='mission'>
	/// The mission.
	/// </param>
	private bool MissionEvaluator(MissionDefinition mission)
	{
		// Check the objective
		switch (mission.Objective)
		{
		case GameEventType.PickupCloud:
			// Pickup missions are offered only when that powerup has a level other than zero.
			return game.Director.UserSettings.Powerups.GetPowerupLevel(PowerupType.Cloud) != 0;
		case GameEventType.LevelUpBoard:
			return this.IsLevelUpBoardMissionAllowed();
		case GameEventType.BuyBoard:
			return !game.Director.UserSettings.Boards.AreAllBoardsOwnedInUnlockedCategories(game.Director.boardDatabase, game.Director.UserSettings.Travel);
		case GameEventType.LevelUpPowerup:
			PowerupType upPowerupType;
			int upPowerupLevel;
			return game.Director.UserSettings.Powerups.TryFindUpgradablePowerup(out upPowerupType, out upPowerupLevel);
		case GameEventType.PickupRocket:
			return game.Director.UserSettings.Powerups.GetPowerupLevel(PowerupType.Rocket) != 0;
		case GameEventType.PickupShield:
			return game.Director.UserSettings.Powerups.GetPowerupLevel(PowerupType.Shield) != 0;
		case GameEventType.PickupScoreDoubler:
			return game.Director.UserSettings.Powerups.GetPowerupLevel(PowerupType.Score2x) != 0;
		case GameEventType.PickupMagnet:
			return game.Director.UserSettings.Powerups.GetPowerupLevel(PowerupType.Magnet) != 0;
		case GameEventType.BuyTheme:
			ThemeTypes themeType;
			// When the mission data names no known theme the mission is rejected, so it is never
			// handed out or kept.
			if (!ThemeLocalizations.TryGetThemeFromID(mission.Data, out themeType))
			{
				// No theme to buy...
				return false;
			}

			return !game.Director.UserSettings.Travel.IsThemeOwned(themeType);
		case GameEventType.BuyCharacter:
			// Find the character.
			CharacterType characterType;
			if (!CharacterTypeHelper.TryGetFromID(mission.Data, out characterType))
			{
				// No character to buy...
				return false;
			}

			CharacterDefinition characterDefinition = game.Director.characterDatabase.GetCharacterFromType(characterType);
			// A character mission is valid only while the player does not own that character yet.
			return game.Director.UserSettings.Characters.GetEntityFromDefinition(characterDefinition) == null;
		case GameEventType.LevelUpSpecificPowerup:
			// Search the powerup
			PowerupType levelUpPowerupType;
			if (!PowerupTypeHelper.TryGetFromString(mission.Data, out levelUpPowerupType))
			{
				// Cannot find the powerup.
				return false;
			}

			return game.Director.UserSettings.Powerups.CanUpgradePowerup(levelUpPowerupType);
		case GameEventType.BeatOwnHighScore:
			// Beating your own high score needs a valid Facebook session.
			if (game.Director.FacebookClient.IsSessionValid)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		// Any objective not listed is always allowed.
		return true;
	}


	/// <summary>
	/// Resets the mission items positions to their current missions. Used to reset a potential displayed offset.
	/// </summary>
	void ResetMissionItemsPositions()
	{
		for (int i = 0; i < missions.Length; i++)
		{
			missions[i].GetComponent<MissionItem>().ResetMovement();
		}
	}

	/// <summary>
	/// Handles the unlock clicked event.
	/// </summary>
	/// <param name="e">The event data.</param>
	private void CoinUnlockClicked(UIEvent e)
	{
		this.UnlockRank(true);
	}

	/// <summary>
	/// Handles the unlock clicked event.
	/// </summary>
	/// <param name="e">The event data.</param>
	private void BucksUnlockClicked(UIEvent e)
	{
		this.UnlockRank(false);
	}

	/// <summary>
	/// Creates the unlock rank shop item.
	/// </summary>
	/// <returns>
	/// The unlock rank shop item.
	/// </returns>
	/// <param name='isCoinPrice'>
	/// If set to <c>true</c> is coins price.
	/// </param>
	/// <param name='setBoth'>
	/// If set to <c>true</c> set both.
	/// </param>
	private ShopItem CreateUnlockRankShopItem(bool isCoinPrice, bool setBoth)
	{
		// Setup the shop item.
		ShopItem result = new ShopItem();
		result.Type = ShopItemType.LabelSplitter;

		// Find the gate price
		CharacterRankGatePrice gatePrice = FindUnlockGatePrice(game.Director.UserSettings.Characters.Current);
		int coinPrice;
		int diamondPrice;
		if (gatePrice != null)
		{
			coinPrice = gatePrice.CoinPrice;
			diamondPrice = gatePrice.BucksPrice;
		}
		else
		{
			// With no matching gate price, the costs fall back to 100000 coins and to the
			// configured default bucks price, or 5 if no config is loaded.
			coinPrice = 100000;
			
			diamondPrice = (
				game.Director.ConfigurationManager.Config != null ?
			    game.Director.ConfigurationManager.Config.CharacterRankDefaultBucksPrice :
			    5
			);
		}

		// Decide what we should set.
		if (setBoth)
		{
			// The result is a fresh item, so a price that is not set keeps its default from
			// ShopItem.
			result.DiamondPrice = diamondPrice;
			result.CoinPrice = coinPrice;
			return result;
		}
		if (isCoinPrice)
		{
			result.CoinPrice = coinPrice;
			return result;
		}
		// else
		result.DiamondPrice = diamondPrice;
		return result;
	}

	/// <summary>
	/// Finds the unlock gate price.
	/// </summary>
	/// <returns>The unlock gate price.</returns>
	/// <param name="character">The character.</param>
	private CharacterRankGatePrice FindUnlockGatePrice(Character character)
	{
		Configuration configuration = game.Director.ConfigurationManager.Config;
		if (configuration == null)
		{
			return null;
		}
		if (configuration.CharacterRankGatePrices == null)
		{
			return null;
		}
		if (configuration.CharacterRankGatePrices.Count == 0)
		{
			return null;
		}

		// Find search character name.
		string characterName = character.Definition.Name.ToLowerInvariant();

		// Find the price configuration with given name and max rank.
		for (int i = 0; i < configuration.CharacterRankGatePrices.Count; i++)
		{
			// A character-specific entry always wins over an "all" entry for the same max rank.
			// Names match case-insensitively.
			CharacterRankGatePrice item = configuration.CharacterRankGatePrices[i];

			// Check to see if the search conditions are there.
			if (item.Rank == character.MaxRank && item.Character.ToLowerInvariant() == characterName)
			{
				// Found configuration item.
				return item;
			}
		}
		// Find configuration for "all" with given max rank.
		for (int i = 0; i < configuration.CharacterRankGatePrices.Count; i++)
		{
			CharacterRankGatePrice item = configuration.CharacterRankGatePrices[i];
			
			// Check to see if the search conditions are there.
			if (item.Rank == character.MaxRank && item.Character.ToLowerInvariant() == "all")
			{
				// Found configuration item.
				return item;
			}
		}

		// Did not found the configuration item.
		return null;
	}
	
	/// <summary>
	/// Evaluates active mission.
	/// </summary>
	/// <param name='mission'>
	/// The mission.
	/// </param>
	private void EvaluateActiveMission(Mission mission)
	{
		if (!this.MissionEvaluator(mission.Definition))
		{
			// A mission whose goal can no longer be reached is completed without fanfare, so the
			// player can claim it instead of getting stuck.
			mission.CompleteSilently();
		}
	}

	/// <summary>
	/// Determines whether this instance is level up board mission allowed.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is level up board mission allowed; otherwise, <c>false</c>.
	/// </returns>
	private bool IsLevelUpBoardMissionAllowed()
	{
		// Check to see if all boards are maxed out.
		if (game.Director.UserSettings.Boards.AreAllBoardsMaxedOutInUnlockedCategories(
						game.Director.boardDatabase, game.Director.UserSettings.Travel))
		{
			// Levelling up a board is only offered when boards are not all maxed and no next board
			// can be bought. A buyable board steers the player to purchase instead.
			return false;
		}

		// Allowed only when there is no next buyable board.
		Board nextBoard;
		BoardDefinition nextBoardDefinition;
		int nextBoardCoinPrice;
		return !game.Director.UserSettings.Boards.TryFindNextBuyableBoard(
			game.Director.UserSettings.Boards.Current, game.Director.boardDatabase, out nextBoard, out nextBoardCoinPrice, out nextBoardDefinition);
	}

	/// <summary>
	/// Resolves the mission.
	/// </summary>
	/// <returns>
	/// The mission.
	/// </returns>
	/// <param name='missionItem'>
	/// Mission item.
	/// </param>
	/// <param name='skipped'>
	/// If set to <c>true</c> skipped.
	/// </param>
	private IEnumerator ResolveMission(MissionItem missionItem, bool skipped = false)
	{
		// Start the claim.
		missionItem.StartClaim();

		// Any claim stops the attention hand; ClaimingNeeded may restart it at the end.
		if (this.handFiber != null)
		{
			// Stop the hand.
			this.handFiber.Terminate();
		}

		// Complete and claim.
		missionItem.CompleteAndClaim(skipped);

		int rankProgress = game.Director.UserSettings.Travel.RankProgress;

		// Medals fly to the slot for the current rank progress, counted from 1. Zero or
		// out-of-range progress falls back to the first slot. Example: progress 2 uses
		// medalDestinations[1].
		Transform destSlot = rankProgress > 0 && rankProgress<=medalDestinations.Length ? medalDestinations[rankProgress -1] : medalDestinations[0];

		// Each empty OnExit clears the exit handler set before it, so a handler from one stage
		// cannot run during a later stage.
		yield return new Fiber.OnExit(delegate { });

		// Move the medal to medal bar.
		yield return missionItem.MoveMedal(destSlot.transform);

		yield return new Fiber.OnExit(delegate { });

		// Sound + FX
		game.Director.Sounds.medalHit.Play();

		// Update mission
		missionItem.RefreshUI();

		// Update the rank bar.
		this.rankBar.UpdateBar(game);

		// Check to see if the rank is complete.
		bool isRankComplete = game.Director.UserSettings.Travel.IsRankComplete;
		if (!isRankComplete)
		{
			// Save the game.
			game.SaveUserSettings();
		}
		else
		{
			// Character Ranked Up!
			Character currentCharacter = game.Director.UserSettings.Characters.Current;
			// The rank goes up before the max-out check and the progress update so both see the
			// new rank.
			currentCharacter.Rank += 1;

			if (game.Director.UserSettings.Characters.IsAnyCharacterMaxedOut(game.Director.rankDatabase))
			{
				game.Director.GameEventManager.FireEvent(GameEventType.MaxOutAnyCharacter);
			}

			// Update progress and rank.
			game.Director.UserSettings.Travel.InvokeProgress(game.Director.travelWorld.GetMaxProgress());

			// Remove old and create new missions.
			this.RemoveOldAndCreateNewMissions();
			// New missions are created and saved before the ad and the events, so a terminated
			// fiber cannot lose the rank-up.
			game.SaveUserSettings();

			// Log the rank up.
			game.Director.Analytics.LogCharacterRankUp(game.Director.UserSettings.Characters.Current.Definition.Name, game.Director.UserSettings.Characters.Current.Rank);

			// Show Kiip
			yield return AdProviderKiip.ShowCharacterRankUpView(game, game.Director.UserSettings.Characters.Current);

			if (RankedUp != null)
			{
				RankedUp();
			}

			// Invoke the new rank of the player.
			game.Director.UserSettings.Characters.InvokeCharacterRankedUp(game.Director.UserSettings.Characters.Current, game.Director.UserSettings.Characters.Current.Rank);

			// Update the rank bar.
			rankBar.UpdateBar(game);

			// The array is reused later for the move-in animations.
			IEnumerator[] moveMethods = new IEnumerator[missions.Length];
			for (int i = 0; i < missions.Length; i++)
			{
				MissionItem item = missions[i].GetComponent<MissionItem>();
				
				moveMethods[i] = item.MoveOut();
			}
			// If the panel is disabled mid-animation, the items are snapped back instead of being
			// left off-screen.
			yield return new Fiber.OnExit(delegate
			{
				ResetMissionItemsPositions();
			});
			// Wait for move out.
			yield return FiberHelper.RunParallel(moveMethods);

			yield return new Fiber.OnExit(delegate { });

			// Check to see if the character is now maxed out.
			game.Director.UserSettings.Characters.Current.CheckForMaxedOut(game.Director.rankDatabase);
			bool isMaxedOut = game.Director.UserSettings.Characters.Current.IsRankMaxedOut;

			// Check if character is maxed out.
			if (isMaxedOut)
			{
				// Re-open the mission panel... it will finish the opening.
				Initialize(game, this.claimingEnabled, this.isFromPauseMenu);
			}
			else
			{
				// Setup display and slide in missions.
				string price = missionShopItem != null ? missionShopItem.GetFormattedPrice(game.Director.InAppPurchaseManager, game) : string.Empty;

				for (int i = 0; i < missions.Length; i++)
				{
					MissionItem item = missions[i].GetComponent<MissionItem>();
					
					// Slots past the number of active missions are hidden but still animate in.
					if (i < game.Director.UserSettings.Missions.ActiveMissions.Count)
					{
						item.UpdateUI(game.Director.UserSettings.Missions.ActiveMissions[i], price);
					}
					else
					{
						item.gameObject.SetActive(false);
					}

					moveMethods[i] = item.MoveIn();
				}

				// Reset the item positions if the fiber exits.
				yield return new Fiber.OnExit(delegate {
					ResetMissionItemsPositions();
				});

				// Move in the mission items.
				yield return FiberHelper.RunParallel(moveMethods);
				
				yield return new Fiber.OnExit(delegate { });
			}
		}

		// Update missions to claim
		missionsToClaim--;
		// The counter can drop below zero when a skipped mission was not in the count. The check
		// is greater than zero, so claiming needed then just stays off.
		this.ClaimingNeeded = (missionsToClaim > 0 && !game.Director.UserSettings.Characters.Current.IsRankMaxedOut);
	}

	/// <summary>
	/// Sorts the active missions.
	/// </summary>
	/// <returns>
	/// The active missions.
	/// </returns>
	private List<Mission> SortActiveMissions()
	{
		List<Mission> sortedList = game.Director.UserSettings.Missions.ActiveMissions;
		// This sorts the settings list in place, not a copy, so the stored mission order changes
		// too.
		sortedList.Sort((Mission x, Mission y) => {
			// Level up missions go to the bottom of the list, sorted by objective.
			if (x.Definition.IsLevelUpMission && y.Definition.IsLevelUpMission)
			{
				return x.Definition.Objective.CompareTo(y.Definition.Objective);
			}
			else if (x.Definition.IsLevelUpMission)
			{
				// Level-up missions always go after normal ones. Normal missions are ordered by
				// ID, level-up ones by objective.
				return 1;
			}
			else if (y.Definition.IsLevelUpMission)
			{
				return -1;
			}
			else
			{
				// Lastly sort by ID since all else is equal.
				return x.Definition.ID.CompareTo(y.Definition.ID);
			}
		});

		return sortedList;
	}

	/// <summary>
	/// Performs the claiming.
	/// </summary>
	/// <param name='missionItem'>
	/// Mission item.
	/// </param>
	private IEnumerator Claiming(MissionItem missionItem)
	{
		if (missionShopItem != null)
		{
			// Purchase the shop item.
			bool  skippedMission;
			bool succes = false;
			// The purchase reports its result through the callback, which finishes before the
			// yield resumes.
			yield return missionShopItem.Purchase(game, (bool succeded) => succes = succeded);

			// Reset the skipping.
			this.isSkipping = false;

			// Check to see if the purchase succeeded.
			if (succes)
			{
				skippedMission = true;
				// Resolve the mission.
				yield return ResolveMission(missionItem, skippedMission);
			}
		}

		// Reset the skipping.
		this.isSkipping = false;
	}

	/// <summary>
	/// Proceed with the unlocking rank.
	/// </summary>
	/// <param name="isCoinPrice">If set to <c>true</c> is coin price.</param>
	private void UnlockRank(bool isCoinPrice)
	{
		// The flag is cleared only in the purchase callback, which blocks a double purchase while
		// one is still pending.
		if (maxedOutButtonClicked)
		{
			// Do not spamme this call...
			return;
		}
		maxedOutButtonClicked = true;
		unlockRankShopItem = CreateUnlockRankShopItem(isCoinPrice, false);
		FiberCtrl.Pool.Run(unlockRankShopItem.Purchase(game, (bool succes) => {
			maxedOutButtonClicked = false;
			if (succes)
			{
				// Upgrade the rank.
				game.Director.UserSettings.Characters.Current.UpgradeMaxRank(game.Director.rankDatabase);
				game.SaveUserSettings();
				
				// Update UI to ensure new missions are there
				Initialize(game, true);
			}
		}), false);
	}

	/// <summary>
	/// Handles the mission item claim clicked event.
	/// </summary>
	/// <param name='missionItem'>
	/// Mission item.
	/// </param>
	private void HandleMissionItemClaimClicked(MissionItem missionItem)
	{
		// In this game we only allow ONE claim per click lets prevent abuse here
		if (!this.IsAnimating)
		{
			game.Director.Sounds.claimClicked.Play();
			// The claim fiber is started only while none is running, so at most one claim animates
			// at a time.
			animateFiber.Start(ResolveMission(missionItem));
		}
	}

	/// <summary>
	/// Handles the mission item skip clicked event.
	/// </summary>
	/// <param name='missionItem'>
	/// Mission item.
	/// </param>
	private void HandleMissionItemSkipClicked(MissionItem missionItem)
	{
		// Skipping is blocked while claims are outstanding, so completed missions must be claimed
		// first.
		if (!this.IsAnimating && !isSkipping && !ClaimingNeeded)
		{
			isSkipping = true;
			FiberCtrl.Pool.Run(this.Claiming(missionItem), false);
		}
	}

	/// <summary>
	/// Stops the hand.
	/// </summary>
	public void StopHand()
	{
		if (handFiber != null)
		{
			handFiber.Terminate();
		}
	}

	void OnDestroy()
	{
		if (handFiber != null)
		{
			handFiber.Terminate();
		}
		handFiber = null;
	}

	/// <summary>
	/// Stops the animation when disabled.
	/// </summary>
	void OnDisable()
	{
		if (animateFiber != null)
		{
			animateFiber.Terminate();
		}
	}

	/// <summary>
	/// Obtains a value indicating whether this instance is animating.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is animating; otherwise, <c>false</c>.
	/// </value>
	private bool IsAnimating
	{
		// Initialize creates animateFiber, so reading this before then throws.
		get { return !animateFiber.IsTerminated; }
	}

	/// <summary>
	/// Gets or sets a value indicating whether this instance is claiming needed.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is claiming needed; otherwise, <c>false</c>.
	/// </value>
	public bool ClaimingNeeded
	{
		get { return this.claimingNeeded; }
		set
		{
			bool wasClaimingNeeded = claimingNeeded;
			claimingNeeded = value;

			// If claiming, enable claiming on slots
			for ( int i = 0; i < missions.Length; i++ )
			{
				// Every slot is updated, including hidden ones, so their state stays right if they
				// reappear.
				missions[i].GetComponent<MissionItem>().SetClaimingNeeded(claimingNeeded);
			}

			// The hand is always restarted when the value is set, even if it did not change, so
			// its 5-second delay starts over.
			if (handFiber != null)
			{
				// Stop any hand logic.
				handFiber.Terminate();
			}

			// If claiming we start the hand logic.
			if (claimingNeeded && !ControllerInputManager.Instance.IsJoystickPresent)
			{
				handFiber = new Fiber(HandLogic(), FiberBucket.Manual);
			}

			// Invoke the claming enabled event.
			if (claimingNeeded != wasClaimingNeeded)
			{
				// Listeners are told only on an actual change.
				if (ClaimingNeededChanged != null)
				{
					ClaimingNeededChanged(this);
				}
			}
		}
	}

	/// <summary>
	/// Updates this instance.
	/// </summary>
	private void Update()
	{
		if (animateFiber != null)
		{
			animateFiber.Step();
		}
		if (handFiber != null)
		{
			handFiber.Step();
		}
	}

	/// <summary>
	/// Logic to display the claim arrow
	/// </summary>
	private IEnumerator HandLogic()
	{
		// Wait before showing the hand
		yield return FiberHelper.Wait(5f);
		
		// The button is looked up after the delay, so the hand points at whatever is claimable at
		// that moment.
		Transform claimButton = FindClaimButton();


		// Check to see if there is a button.
		if (claimButton != null)
		{
			// Show the hand right on top.
			AttentionHand hand = game.GameMenu.CreateHand(
 				gameObject,
				claimButton.position + new Vector3(1.3f, 0.3f, -1),
				claimButton.position + new Vector3(0.1f, 0, -1),
				false
			);

			// Destroy the hand on exit.
			yield return new Fiber.OnExit(() => {
				// The hand stays until the game state becomes Playing or the fiber ends; the exit
				// handler then destroys it.
				if (hand != null && hand.gameObject != null)
				{
					GameObject.Destroy(hand.gameObject);
				}
			});
			
			// Wait until the game is playing.
			while (game.CurrentState != Game.State.Playing)
			{
				// Yielding null waits one Update step, since the fiber is stepped manually.
				yield return null;
			}
		}
	}

	/// <summary>
	/// Finds the claim button.
	/// </summary>
	/// <returns>
	/// The claim button.
	/// </returns>
	private Transform FindClaimButton()
	{
		// Find a mission that's complete
		for (int i = 0; i < missions.Length; i++)
		{
			MissionItem missionItem = missions[i].GetComponent<MissionItem>();
			// CurrentMission can be null
			if (missionItem.CurrentMission != null && missionItem.CurrentMission.IsComplete)
			{
				// Make sure claim button is available
				if (missionItem.ClaimButton.gameObject.activeSelf)
				{
					return missionItem.ClaimButton;
				}
			}
		}
		return null;
	}

}
