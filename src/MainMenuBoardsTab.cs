/*
 * Runs the boards tab of the main menu by linking three child widgets: picking a category refills
 * the board list, and picking a board fills the info box. While the tab is shown it listens for
 * changes to the current board and moves both selections to match it. It also records which board
 * was current when the tab opened, so leaving the tab can rebuild the menu characters' boards only
 * if that board changed. Two attention flags drive the tab badge; showing the tab clears them and
 * records that the player has seen them.
 */
using UnityEngine;

public class MainMenuBoardsTab : MainMenuTab
{
	public	MainMenuBoardsCategoryList		catergoryList;
	public	MainMenuBoardsList				boardList;
	public	MainMenuBoardsInfoBox			infoBox;
	/// <summary>
	/// The current board captured in TabShown. CheckForBoardReload compares against it by
	/// reference.
	/// </summary>
	private	Board							boardCharactersHaveLoaded;
	/// <summary>
	/// One-shot category override set through SetFocusCategory. The next CurrentBoardChanged uses
	/// and clears it.
	/// </summary>
	private string							focusThisCategory;
	private Game							game;
	
	private bool							noneBoardsPurchasedAttention;
	private bool							noneBoardsUpgradedAttention;
	
	protected override bool BadgeShouldBeShown()
	{
		// Counts at most one owned board as none purchased. For example, owning only one board
		// still lights the badge while the group needs attention.
		noneBoardsPurchasedAttention = (game.Director.UserSettings.Attention.GroupNeedsAttention(game, "BoardsNonePurchased") && game.Director.UserSettings.Boards.Entities.Count <= 1);
		noneBoardsUpgradedAttention  = (game.Director.UserSettings.Attention.GroupNeedsAttention(game, "BoardsNoneUpgraded" ) && game.Director.UserSettings.Boards.IsNothingUpgraded());
		// The flags are kept so TabShown can clear exactly the groups that lit the badge.
		return noneBoardsPurchasedAttention || noneBoardsUpgradedAttention;
	}

	public void CheckForBoardReload()
	{
		// The board reload only runs when the current board differs from the one held when the tab
		// opened, which avoids needless character rebuilds.
		if (boardCharactersHaveLoaded != game.Director.UserSettings.Boards.Current)
		{
			UpdateCharacterBoards();
		}
	}

	private void CurrentBoardChanged()
	{
		Board board = game.Director.UserSettings.Boards.Current;
		
		// A category from SetFocusCategory wins over the board's own category, but only for this
		// one change.
		catergoryList.SelectFromCategory(focusThisCategory == null ? board.Definition.CategoryID : focusThisCategory);
		boardList	 .SelectFromBoardDefinition(board.Definition);
		focusThisCategory = null;
	}

	private void HandleBoardEquipped()
	{
		boardList.UpdateUI();
	}

	private void HandleSelectedCategoryChanged(MainMenuBoardsCategoryList obj)
	{
		// A missing selection becomes an empty category ID rather than null.
		boardList.UpdateCategory(obj.SelectedCategory != null ? obj.SelectedCategory.boardCategory : string.Empty);
		boardList.UpdateUI();
	}
	
	private void HandleSelectedItemChanged(MainMenuBoardsList obj)
	{
		// A cleared selection leaves the info box showing the last board.
		if (obj.SelectedItem != null)
		{
			infoBox.UpdateUI(obj.SelectedItem.BoardDefinition, boardList.CategoryID);
		}
	}
	
	private void OnBoardPurchased(EntityManager<BoardDefinition, Board> arg1, Board arg2)
	{
		catergoryList.UpdateUI();
	}
	
	protected override void OnInitialize(Game game)
	{
		this.game = game;
		
		catergoryList.Initialize(game);
		catergoryList.SelectedCategoryChanged += HandleSelectedCategoryChanged;
		
		boardList.Initialize(game);
		boardList.SelectedItemChanged += HandleSelectedItemChanged;
		
		infoBox.Initialize(game);
		infoBox.BoardEquipped += HandleBoardEquipped;
		infoBox.spinButton.BoardsWereChanged += UpdateInfoBox;
		// Any newly created board entity refreshes the category list, so purchases made anywhere
		// update this tab.
		game.Director.UserSettings.Boards.OnEntityCreated += OnBoardPurchased;
		
		noneBoardsPurchasedAttention = false;
		noneBoardsUpgradedAttention = false;
		focusThisCategory = null;
	}

	public void SetFocusCategory(string category)
	{
		focusThisCategory = category;
	}
	
	private void TabHidden()
	{
		// Checking before unsubscribing lets a board equipped while the tab was open reach the
		// menu characters.
		CheckForBoardReload();
		game.Director.UserSettings.Boards.OnCurrentChanged -= CurrentBoardChanged;
	}
	
	private void TabShown()
	{
		catergoryList.TabShown();
		boardCharactersHaveLoaded = game.Director.UserSettings.Boards.Current;
		// Removing the handler before adding it keeps a single subscription even if TabShown runs
		// twice without TabHidden.
		game.Director.UserSettings.Boards.OnCurrentChanged -= CurrentBoardChanged;
		game.Director.UserSettings.Boards.OnCurrentChanged += CurrentBoardChanged;
		
		// Captured before the flags are cleared, so the badge is refreshed only when one of them
		// was set.
		bool badgeChanged = (noneBoardsPurchasedAttention || noneBoardsUpgradedAttention);
		if (noneBoardsPurchasedAttention)
		{
			noneBoardsPurchasedAttention = false;
			game.Director.UserSettings.Attention.MarkAttention(game, "BoardsNonePurchased");
		}
		if (noneBoardsUpgradedAttention)
		{
			noneBoardsUpgradedAttention = false;
			game.Director.UserSettings.Attention.MarkAttention(game, "BoardsNoneUpgraded");
		}
		if (badgeChanged)
		{
			UpdateBadge();
		}
	}

	private void UpdateCharacterBoards()
	{
		game.GetGameState<GameStateMainMenu>(Game.State.MainMenu).UpdateCharacterBoards();
	}
	
	private void UpdateInfoBox()
	{
		infoBox.UpdateUI();
	}
}
