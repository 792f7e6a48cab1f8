/*
 * Runs one wheel spin per Show and reports back through onDone. Initialize must run before Show,
 * since it creates the manual fiber and sets up the wheel. Show resets the state, fills the wheel
 * from the definition and starts Spin on the fiber. Update steps that fiber each frame. Spin waits
 * for the wheel animation, grants the winner through GivePrize, saves and reveals the close
 * button. After that, CloseClicked calls onDone once.
 */
using System;
using System.Collections;
using Fibers;
using UnityEngine;

/// <summary>
/// Spins a board category's prize wheel once and grants the winning slot: a board (new, or levels
/// for an owned one) or the slot's prize.
/// </summary>
public class SpinTheWheelView : View, IGameView
{
    public SpinTheWheelWheel wheel;
    public UILabel prizeLabel;
    public GameObject closeButton;

    /// <summary>
    /// Guards against calling onDone a second time.
    /// </summary>
    private bool finished;
    private Fiber fiber;
    private Game game;
    private SpinWheelDefinition wheelDefinition;
    private Action<SpinTheWheelView> onDone;

    /// <summary>
    /// Lets the caller see that a board was created or levelled.
    /// </summary>
    public bool BoardsWereChanged { get; private set; }

    public bool Finished { get { return finished; } }

    /// <summary>
    /// Closing is possible only once the prize has been granted, when the close button shows.
    /// </summary>
    public void CloseClicked()
    {
        // The close button becomes active only at the end of Spin, so clicks made during the spin
        // are ignored.
        if (!finished && closeButton.activeSelf)
        {
            finished = true;
            onDone(this);
        }
    }

    public void Initialize(GameMenu gameMenu)
    {
        game = gameMenu.Game;
        // A manual bucket means the fiber advances only when Update steps it.
        fiber = new Fiber(FiberBucket.Manual);
        wheel.Initialize(game);
    }

    public void Show(Character character, SpinWheelDefinition wheelDefinition, Action<SpinTheWheelView> onDone)
    {
        finished = false;
        BoardsWereChanged = false;
        this.wheelDefinition = wheelDefinition;
        this.onDone = onDone;
        prizeLabel.text = string.Empty;
        closeButton.SetActive(false);
        wheel.UpdateWheel(game, wheelDefinition);
        fiber.Start(Spin());
    }

    private IEnumerator Spin()
    {
        // WinnerItem is read only after the spin animation completes.
        yield return wheel.DoTheSpin();
        prizeLabel.text = GivePrize(wheel.WinnerItem);
        game.SaveUserSettings();
        closeButton.SetActive(true);
        // Called because the close button just became visible.
        ControllerInputManager.Instance.RefreshGroups();
    }

    private string GivePrize(SpinTheWheelItem winner)
    {
        if (winner.Board != null)
        {
            // A new board becomes the current one, as a bought board does; an owned one gains
            // levels, never past its last upgrade.
            BoardManager boards = game.Director.UserSettings.Boards;
            Board board = boards.GetEntityFromDefinition(winner.Board);
            if (board == null)
            {
                boards.Current = boards.Create(winner.Board);
            }
            else
            {
                // The integer Random.Range excludes its upper bound, hence the +1. For example,
                // Min 1 and Max 3 give 1, 2 or 3 levels.
                int levels = UnityEngine.Random.Range(wheelDefinition.MinLevelsToGive, wheelDefinition.MaxLevelsToGive + 1);
                // Stops early at the last upgrade. For example, 3 levels won for a board two
                // levels below its maximum add only 2.
                for (int i = 0; i < levels && !boards.IsBoardMaxedOut(board, game.Director.boardDatabase); i++)
                {
                    board.Level++;
                }
            }
            BoardsWereChanged = true;
            return winner.Board.Name;
        }

        SpinWheelSlotDefinition slot = winner.Slot;
        TokenManager tokens = game.Director.UserSettings.Tokens;
        if (slot.Prize == DailyEventPrize.Token)
        {
            TokenDefinition token = slot.GetTokenFromID(game.Director.ConfigurationManager.Config.Tokens, slot.PrizeData);
            if (token != null)
            {
                // An unknown token ID grants nothing, but a description is still returned.
                tokens.AddTokens(token, slot.CurrentAmount);
            }
        }
        else
        {
            // Other prizes are granted as if bought, through a temporary shop item carrying the
            // slot's amount.
            ShopItem item = new ShopItem();
            item.Type = GetShopItemType(slot.Prize);
            item.Amount = slot.CurrentAmount;
            item.PurchaseSucceded(game);
        }
        return slot.GetPrizeDescription(game.Director.ConfigurationManager.Config.Tokens, tokens);
    }

    private static ShopItemType GetShopItemType(DailyEventPrize prize)
    {
        switch (prize)
        {
            case DailyEventPrize.Coins:
                return ShopItemType.BuyCoins;
            case DailyEventPrize.Bucks:
                return ShopItemType.BuyDiamonds;
            case DailyEventPrize.GearBox:
                return ShopItemType.Gearbox;
            case DailyEventPrize.SuperGearBox:
                return ShopItemType.SuperBox;
            case DailyEventPrize.FinalBlast:
                return ShopItemType.FinalBlast;
            case DailyEventPrize.Headstart:
                return ShopItemType.Headstart;
            default:
                // Any prize not listed above maps to Shield.
                return ShopItemType.Shield;
        }
    }

    void Update()
    {
        if (fiber != null)
        {
            fiber.Step();
        }
    }
}
