using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Opens a gear box, a super box or a custom prize and grants what it holds as it is shown.
/// </summary>
public class GearBoxView : View, IGameView
{
    public enum BoxType
    {
        Normal,
        Super,
        GearBox,
        SuperGearBox,
        Custom
    }

    public UILabel prizeLabel;
    public ParticleSystem confetti;

    private bool finished;
    private Game game;
    private Action<GearBoxView> onClosed;
    private int superBoxesWithoutBoard;

    /// <summary>
    /// Items given by a Custom box; cleared once given.
    /// </summary>
    public List<ShopItem> CustomBoxList { get; set; }

    /// <summary>
    /// Token given by a Custom box without an item list; cleared once given.
    /// </summary>
    public TokenDefinition CustomTokenToGive { get; set; }

    public int CustomTokenAmount { get; set; }

    public bool Finished { get { return finished; } }

    public void CloseClicked()
    {
        if (!finished)
        {
            finished = true;
            confetti.Stop();
            if (onClosed != null)
            {
                onClosed(this);
            }
        }
    }

    public void Initialize(GameMenu gameMenu)
    {
        game = gameMenu.Game;
    }

    /// <summary>
    /// The prize is granted and saved at once, so closing the view early loses nothing.
    /// </summary>
    public void Show(BoxType type, Action<GearBoxView> onClosed)
    {
        finished = false;
        this.onClosed = onClosed;

        game.DisableCurrencyNotification = true;
        if (type == BoxType.Custom)
        {
            prizeLabel.text = GiveCustomPrize();
        }
        else
        {
            prizeLabel.text = GiveBoxPrize(type == BoxType.Super || type == BoxType.SuperGearBox);
        }
        game.SaveUserSettings();
        game.DisableCurrencyNotification = false;

        game.Director.Sounds.levelUp.Play();
        confetti.Stop();
        confetti.time = 0f;
        confetti.Simulate(0.001f);
        confetti.Play();
        ControllerInputManager.Instance.RefreshGroups();
    }

    private string GiveCustomPrize()
    {
        StringBuilder prize = new StringBuilder();
        if (CustomBoxList != null)
        {
            for (int i = 0; i < CustomBoxList.Count; i++)
            {
                CustomBoxList[i].PurchaseSucceded(game);
                if (prize.Length > 0)
                {
                    prize.Append(", ");
                }
                prize.Append(CustomBoxList[i].GetPrizeName(CustomBoxList[i].Amount));
            }
        }
        else if (CustomTokenToGive != null)
        {
            TokenManager tokens = game.Director.UserSettings.Tokens;
            tokens.AddTokens(CustomTokenToGive, CustomTokenAmount);
            prize.AppendFormat(Language.Get((CustomTokenAmount == 1) ? "TOKEN_PRIZE_TEXT_SINGULAR" : "TOKEN_PRIZE_TEXT_PLURAL"), Language.FormatNumber(CustomTokenAmount), tokens.GetTokenEntityName(CustomTokenToGive));
        }
        CustomBoxList = null;
        CustomTokenToGive = null;
        CustomTokenAmount = 0;
        return prize.ToString();
    }

    /// <summary>
    /// A super box gives a random unowned board with a chance that grows with every super box
    /// opened without one; otherwise, and for a gear box, one item of the gear box shop item's
    /// collection, picked by probability weight.
    /// </summary>
    private string GiveBoxPrize(bool super)
    {
        if (super)
        {
            float chance = game.Settings.baseChanceForBoardInSuperBox + game.Settings.incrementChanceForBoardInSuperBox * superBoxesWithoutBoard;
            if (UnityEngine.Random.value < chance)
            {
                Board board = game.Director.UserSettings.Boards.GiveRandomBoard(game.Director.boardDatabase);
                if (board != null)
                {
                    superBoxesWithoutBoard = 0;
                    return board.Definition.Name;
                }
            }
            superBoxesWithoutBoard++;
        }

        ShopItem box = game.Director.ConfigurationManager.Config.FindShopItem(ShopItemType.Gearbox);
        ShopItem prize = box != null ? PickByWeight(box.Collection) : null;
        if (prize == null)
        {
            return string.Empty;
        }
        prize.PurchaseSucceded(game);
        return prize.GetPrizeName(prize.Amount);
    }

    private static ShopItem PickByWeight(List<ShopItem> items)
    {
        float total = 0f;
        for (int i = 0; i < items.Count; i++)
        {
            total += items[i].ProbabilityWeight;
        }
        if (total <= 0f)
        {
            return null;
        }

        // Items without weight are never picked: the roll is above zero or lands on the first
        // weighted item.
        float roll = UnityEngine.Random.Range(0f, total);
        float sum = 0f;
        for (int i = 0; i < items.Count; i++)
        {
            sum += items[i].ProbabilityWeight;
            if (items[i].ProbabilityWeight > 0f && roll <= sum)
            {
                return items[i];
            }
        }
        return null;
    }
}
