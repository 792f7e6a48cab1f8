/*
 * Tracks the boards the player owns, as Board entities built from BoardDefinition entries, and
 * answers progress questions by comparing them with a BoardDatabase. A board counts as maxed out
 * when the database gives no positive upgrade price for its rarity and level. Ownership and maxing
 * in "unlocked themes" always cover the "Newbie" category plus each theme in
 * TravelManager.ThemesOwned. Purchase suggestions, weighted random rewards, in-app purchase
 * handling and the bulk helpers all add boards through Create and look them up through
 * GetEntityFromDefinition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoardManager : EntityManager<BoardDefinition, Board>
{
    /// <summary>
    /// The owned list is serialized under the "entities" key as a container of Board, so this list
    /// is what gets saved and restored.
    /// </summary>
    [JsonSerializable("entities", JsonOption.Container, typeof(Board))]
    public override List<Board> Entities
    {
        get { return this.entities; }
        set { this.entities = value; }
    }

    public bool AreAllBoardsMaxedOutInUnlockedCategories(
        BoardDatabase boardDatabase, TravelManager travelManager
    )
    {
        // The database's board count for unlocked themes is compared with the maxed count from
        // NumberOfMaxedOutBoardsInUnlockedThemes, and only exact equality returns true.
        int boardCount =
            boardDatabase.CountTotalNumberOfBoardsInUnlockedThemes (	travelManager);

        return this.NumberOfMaxedOutBoardsInUnlockedThemes (boardDatabase, travelManager) == boardCount;
    }

    public bool AreAllBoardsOwnedInUnlockedCategories(
        BoardDatabase boardDatabase, TravelManager travelManager
    )
    {
        // Same test as the maxed-out check, but comparing with the count of owned boards per
        // category.
        int boardCount =
            boardDatabase.CountTotalNumberOfBoardsInUnlockedThemes (	travelManager);

        return this.CountTotalNumberOfOwnedBoardsInUnlockedThemes (travelManager) == boardCount;
    }

    public int BoardsMaxedOutInCategory(string categoryID, BoardDatabase boardDatabase)
    {
        int count = 0;

        for (int i = 0; i < this.entities.Count; i++) {
            // A board counts only if its CategoryID matches exactly and its upgrade price is zero
            // or less.
            if (this.entities [i].Definition.CategoryID == categoryID && this.IsBoardMaxedOut (this.entities [i], boardDatabase)) {
                count++;
            }
        }

        return count;
    }

    public int BoardsOwnedInCategory(string categoryID)
    {
        int count = 0;

        for (int i = 0; i < this.entities.Count; i++) {
            // Every owned board in the category counts, whatever its level.
            if (this.entities [i].Definition.CategoryID == categoryID) {
                count++;
            }
        }

        return count;
    }

    public int CountBoardsOfType(BoardDefinition boardDefinition)
    {
        int count = 0;

        for (int i = 0; i < this.entities.Count; i++) {
            // Boards match by type name, not by definition, so several definitions that share a
            // type are all counted.
            if (this.entities [i].Definition.boardType.Name == boardDefinition.boardType.Name) {
                count++;
            }
        }

        return count;
    }

    public int CountTotalNumberOfOwnedBoardsInUnlockedThemes(TravelManager travelManager)
    {
        // "Newbie" is counted before and apart from ThemesOwned, so if ThemesOwned also listed it,
        // those boards would be counted twice.
        int count = this.BoardsOwnedInCategory ("Newbie");

        for (int i = 0; i < travelManager.ThemesOwned.Count; i++) {
            count += this.BoardsOwnedInCategory (travelManager.ThemesOwned [i]);
        }

        return count;
    }

    public BoardDefinition FindNextPurchasableBoard(
        Board currentBoard, BoardDatabase boardDatabase
    )
    {
        // Candidates are the database definitions that have no owned board yet.
        var candidates = new List<BoardDefinition> ();

        for (var i = 0; i < boardDatabase.entities.Count; i++) {
            if (this.GetEntityFromDefinition (boardDatabase.entities [i]) == null)
                candidates.Add (boardDatabase.entities [i]);
        }

        // Returns null when every definition in the database is already owned.
        if (candidates.Count == 0)
            return null;

        // Definitions of the current board's type sort ahead of all others. When both or neither
        // match that type, x.ComparePurchasePrices(y) decides. A same-type candidate therefore
        // always wins over a different-type one, whatever their prices.
        candidates.Sort ((x, y) => {
            // First compare by if its the same class
            if (!x.boardType.Name.Equals (currentBoard.Definition.boardType.Name)
				|| !y.boardType.Name.Equals (currentBoard.Definition.boardType.Name))
            {
                if (x.boardType.Name.Equals (currentBoard.Definition.boardType.Name))
                    return -1;
                if (y.boardType.Name.Equals (currentBoard.Definition.boardType.Name))
                    return 1;
            }

            return x.ComparePurchasePrices (y);
        });

        return candidates [0];
    }

    public Board FindNextUpgradableBoard(
        Board currentBoard, BoardDatabase boardDatabase
    )
    {
        // Candidates are owned boards whose upgrade price is still positive, meaning they are not
        // maxed out.
        var candidates = new List<Board> ();

        for (var i = 0; i < this.entities.Count; i++) {
            Board entity = this.entities [i];
            if (boardDatabase.GetUpgradePrice (entity.Definition.rarity, entity.Level) > 0)
                candidates.Add (entity);
        }

        if (candidates.Count == 0)
            return null;

        // Uses the same type-first ordering as FindNextPurchasableBoard, then the lowest Level
        // first. For example, with the current type at levels 5 and 2, the level 2 board is
        // returned.
        candidates.Sort ((x, y) => {
            // First compare by if its the same class
            if (!x.Definition.boardType.Name.Equals (currentBoard.Definition.boardType.Name)
				|| !y.Definition.boardType.Name.Equals (currentBoard.Definition.boardType.Name))
            {
                if (x.Definition.boardType.Name.Equals (currentBoard.Definition.boardType.Name))
                    return -1;
                if (y.Definition.boardType.Name.Equals (currentBoard.Definition.boardType.Name))
                    return 1;
            }

            return x.Level.CompareTo (y.Level);
        });

        return candidates [0];
    }

    private BoardDefinition FindRandomBoard(BoardDatabase database)
    {
        var candidates = new List<BoardDefinition> ();

        foreach (BoardDefinition boardDefinition in database.entities) {
            // A board can be drawn only if it has a coin or bucks price, no in-app identifier, and
            // is not owned yet.
            bool hasPrice = boardDefinition.Price.CoinPrice > 0 || boardDefinition.Price.BucksPrice > 0;

            if (hasPrice && string.IsNullOrEmpty (boardDefinition.PartialIAPIdentifier) && this.GetEntityFromDefinition (boardDefinition) == null) {
                candidates.Add (boardDefinition);
            }
        }

        if (candidates.Count == 0) {
            return null;
        }

        // With exactly one candidate the roll is skipped and that candidate is returned below.
        if (candidates.Count != 1) {
            float totalWeight = 0.0f;

            for (int i = 0; i < candidates.Count; i++) {
                totalWeight += candidates [i].ProbabilityWeight;
            }

            // Rolls in the range 0 to totalWeight and returns the first candidate whose running
            // weight sum reaches the roll. For example, weights 1 and 3 give a total of 4; a roll
            // of 2.5 passes 1 and is reached at 4, so the second candidate is picked, about three
            // times in four.
            float roll = UnityEngine.Random.Range (0f, totalWeight);
            float cumulativeWeight = 0.0f;

            for (int j = 0; j < candidates.Count; j++) {
                cumulativeWeight += candidates [j].ProbabilityWeight;

                if (roll <= cumulativeWeight) {
                    return candidates [j];
                }
            }
        }

        // Reached with a single candidate, or if no running sum reached the roll.
        return candidates [0];
    }

    public float GetModifierValueOfType(Game game, BoardDefinition boardDefinition)
    {
        float total = 0.0f;

        // Adds up the modifier of every owned board whose type name matches, so owning several
        // boards of one type stacks their values.
        for (int i = 0; i < this.entities.Count; i++) {
            if (this.entities [i].Definition.boardType.Name == boardDefinition.boardType.Name) {
                total += this.entities [i].GetModifierValue (game);
            }
        }

        return total;
    }

    public float GetModifierValueOfType(
        Game game, BoardDefinition boardDefinition, int boardLevel
    )
    {
        float total = 0.0f;

        for (int i = 0; i < this.entities.Count; i++) {
            if (this.entities [i].Definition.boardType.Name == boardDefinition.boardType.Name) {
                // The owned board whose definition is the one passed in is valued at boardLevel
                // instead of its current level. Other boards of the same type add their current
                // value.
                if (this.entities [i].Definition == boardDefinition) {
                    total += this.entities [i].Definition.GetModifierValue (game, boardLevel);
                } else {
                    total += this.entities [i].GetModifierValue (game);
                }
            }
        }

        return total;
    }

    public Board GiveRandomBoard(BoardDatabase database)
    {
        // Returns null and changes nothing when FindRandomBoard finds no candidate. Otherwise the
        // new board is created and also made Current.
        BoardDefinition definition = this.FindRandomBoard (database);

        if (definition == null) {
            return null;
        }

        Board board = this.Create (definition);
        this.Current = board;

        return board;
    }

    public bool IsAnyBoardMaxedOut(BoardDatabase boardDatabase)
    {
        for (int i = 0; i < this.entities.Count; i++) {
            if (this.IsBoardMaxedOut (this.entities [i], boardDatabase)) {
                return true;
            }
        }

        return false;
    }

    public bool IsBoardMaxedOut(Board board, BoardDatabase boardDatabase)
    {
        // An upgrade price of zero or less marks the board as being at the last level for its
        // rarity.
        return boardDatabase.GetUpgradePrice (board.Definition.rarity, board.Level) <= 0;
    }

    public bool IsEveryThingUpgraded(BoardDatabase boardDatabase)
    {
        // The owned count must equal the database count before any level is checked. After that,
        // every board must have no positive upgrade price.
        if (this.entities.Count != boardDatabase.entities.Count) {
            return false;
        }

        for (int i = 0; i < this.entities.Count; i++) {
            if (boardDatabase.GetUpgradePrice (this.entities [i].Definition.rarity, this.entities [i].Level) > 0) {
                return false;
            }
        }

        return true;
    }

    public bool IsNothingUpgraded()
    {
        // Returns true on an empty list, and false as soon as any board is above level 0.
        for (int i = 0; i < this.entities.Count; i++) {
            if (this.entities [i].Level > 0) {
                return false;
            }
        }

        return true;
    }

    public int NumberOfMaxedOutBoardsInUnlockedThemes(
        BoardDatabase boardDatabase, TravelManager travelManager
    )
    {
        int count = 0;

        // Covers the same category scope as CountTotalNumberOfOwnedBoardsInUnlockedThemes.
        count += this.BoardsMaxedOutInCategory ("Newbie", boardDatabase);

        for (int i = 0; i < travelManager.ThemesOwned.Count; i++) {
            count += this.BoardsMaxedOutInCategory (
				travelManager.ThemesOwned [i],
				boardDatabase
			);
        }

        return count;
    }

    public void PurchaseAll(BoardDatabase boardDatabase)
    {
        for (int i = 0; i < boardDatabase.entities.Count; i++) {
            // Only definitions with no owned board get a new one, so existing boards keep their
            // levels.
            if (this.GetEntityFromDefinition (boardDatabase.entities [i]) == null) {
                this.Create (boardDatabase.entities [i]);
            }
        }
    }

    public bool TryFindNextBuyableBoard(
        Board currentBoard, BoardDatabase boardDatabase,
        out Board upgradableBoard, out int upgradePrice, out BoardDefinition boardToBuy
    )
    {
        // Defaults for the out values: the current board, its own upgrade price, and no board to
        // buy.
        upgradableBoard = currentBoard;
        boardToBuy = null;

        upgradePrice = boardDatabase.GetUpgradePrice (
			upgradableBoard.Definition.rarity, upgradableBoard.Level
		);

        // First check if a upgrade to this board is even available
        if (upgradePrice > 0) {
            // The current board can still be upgraded, so the method returns false with that board
            // and its price.
            return false;
        }

        // Find the next board that we own that needs upgrading
        upgradableBoard = this.FindNextUpgradableBoard (currentBoard, boardDatabase);

        // Another owned board can be upgraded, so the method returns false with that board and its
        // price.
        if (upgradableBoard != null) {
            upgradePrice = boardDatabase.GetUpgradePrice (
				upgradableBoard.Definition.rarity, upgradableBoard.Level
			);

            return false;
        }

        // Reached only when every owned board is maxed. boardToBuy is null if everything is owned;
        // upgradableBoard is then null and upgradePrice keeps the current board's non-positive
        // price.
        boardToBuy = this.FindNextPurchasableBoard (currentBoard, boardDatabase);

        return true;
    }

    public bool TryHandleIAPPurchase(GameDirector director, InAppProduct product)
    {
        foreach (BoardDefinition boardDefinition in director.boardDatabase.entities) {
            // Matches by partial identifier and acts on director.UserSettings.Boards, not on this
            // instance. A board that is already owned is neither re-created nor logged, yet the
            // method still returns true.
            if (boardDefinition.PartialIAPIdentifier == product.TactileInfo.PartialIdentifier) {
                if (director.UserSettings.Boards.GetEntityFromDefinition (boardDefinition) == null) {
                    director.Analytics.LogBoardPurchased (
						boardDefinition.Name,
						boardDefinition.boardType.Name,
						boardDefinition.boardClass.ToString ()
					);
                    director.UserSettings.Boards.Current = director.UserSettings.Boards.Create (boardDefinition);
                    // Saves only after the new board is created and set as Current.
                    director.UserSettings.Save ();
                }
                return true;
            }
        }
        return false;
    }

    public void UpgradeAll(BoardDatabase boardDatabase)
    {
        for (int i = 0; i < boardDatabase.entities.Count; i++) {
            Board board = this.GetEntityFromDefinition (boardDatabase.entities [i]);

            if (board == null) {
                board = this.Create (boardDatabase.entities [i]);
            }

            // Sets the level straight to 24 without checking prices; boards not yet owned are
            // created first.
            board.Level = 24;
        }
    }

    public void UpgradeAllInCategory(BoardDatabase boardDatabase, string category)
    {
        for (int i = 0; i < boardDatabase.entities.Count; i++) {
            // Works like UpgradeAll, but only for definitions whose CategoryID matches the given
            // category.
            if (boardDatabase.entities [i].CategoryID == category) {
                Board board = this.GetEntityFromDefinition (boardDatabase.entities [i]);

                if (board == null) {
                    board = this.Create (boardDatabase.entities [i]);
                }

                board.Level = 24;
            }
        }
    }
}
