/*
 * Each coroutine pushes one view onto the game menu's overlay director, fills it with the bought,
 * upgraded or ranked-up item, and then waits on it through WaitUntilFinished. A caller that runs
 * one of these enumerators resumes only after that view reports Finished, usually when the player
 * closes it. Rank-up and gift-pack results reuse the generic message box with a localized text and
 * an OK button.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows the game's celebration views at reward moments and waits until each is closed.
/// </summary>
public static class AdProviderKiip
{
    public static IEnumerator ShowBoardBoughtView(Game game, Board board)
    {
        BoardBoughtView view = game.GameMenu.OverlayViews.PushView<BoardBoughtView>();
        view.Show(board);
        yield return WaitUntilFinished(view);
    }

    public static IEnumerator ShowBoardLevelUpView(Game game, Board board, int upgradePrice)
    {
        BoardLevelUpView view = game.GameMenu.OverlayViews.PushView<BoardLevelUpView>();
        view.Show(board, upgradePrice);
        yield return WaitUntilFinished(view);
    }

    public static IEnumerator ShowCharacterBoughtView(Game game, Character character)
    {
        CharacterBoughtView view = game.GameMenu.OverlayViews.PushView<CharacterBoughtView>();
        view.Show(character);
        yield return WaitUntilFinished(view);
    }

    /// <summary>
    /// Tells the player the character's new rank (shown counted from 1).
    /// </summary>
    public static IEnumerator ShowCharacterRankUpView(Game game, Character character)
    {
        MessageBoxView view = game.GameMenu.OverlayViews.PushView<MessageBoxView>();
        // Rank is shown plus one, so an internal rank of 0 reads as 1; the name fills {0} of the
        // format and that number fills {1}.
        view.ShowMessage(string.Format(Language.Get("CHARACTER_RANK_UP"), character.Definition.Name, character.Rank + 1), Language.Get("OK_BTN"));
        yield return WaitUntilFinished(view);
    }

    /// <summary>
    /// Lists what the bought pack gave.
    /// </summary>
    public static IEnumerator ShowGiftPackView(Game game, ShopItem shopItem)
    {
        // The pack's title is the first line, followed by one line per prize in its collection,
        // joined with line breaks.
        List<string> lines = new List<string> { shopItem.Title };
        for (int i = 0; i < shopItem.Collection.Count; i++)
        {
            string prize = shopItem.Collection[i].GetPrizeName(shopItem.Collection[i].Amount);
            // Prizes whose name comes back empty are skipped, so a pack holding only such prizes
            // shows just its title.
            if (prize.Length > 0)
            {
                lines.Add(prize);
            }
        }
        MessageBoxView view = game.GameMenu.OverlayViews.PushView<MessageBoxView>();
        view.ShowMessage(string.Join("\n", lines.ToArray()), Language.Get("OK_BTN"));
        yield return WaitUntilFinished(view);
    }

    public static IEnumerator ShowPowerLevelUpView(Game game, ShopItem shopItem)
    {
        PowerLevelUpView view = game.GameMenu.OverlayViews.PushView<PowerLevelUpView>();
        view.Show(shopItem);
        yield return WaitUntilFinished(view);
    }

    private static IEnumerator WaitUntilFinished(IGameView view)
    {
        // Yields null on each step and ends only once the view sets Finished.
        while (!view.Finished)
        {
            yield return null;
        }
    }
}
