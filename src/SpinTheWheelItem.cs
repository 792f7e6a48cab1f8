using UnityEngine;

/// <summary>
/// One slot of the prize wheel: a board, shown as its model, or a prize slot, shown with the prize
/// menu. Both sit under animatingPivot, which the wheel view may lift out to show the win.
/// </summary>
public class SpinTheWheelItem : MonoBehaviour
{
    public Transform animatingPivot;
    public Transform boardPivot;
    public DailyEventPrizeMenu prizeMenu;

    private GameObject boardObject;

    public BoardDefinition Board { get; private set; }

    public SpinWheelSlotDefinition Slot { get; private set; }

    /// <summary>
    /// True for a board the player does not own yet.
    /// </summary>
    public bool IsPrizeANewBoard { get; private set; }

    /// <summary>
    /// Takes either a board or a slot instance; the other is null.
    /// </summary>
    public void UpdateUI(Game game, BoardDefinition board, SpinWheelSlotDefinition slot, SpinWheelDefinition spinWheel)
    {
        Board = board;
        Slot = slot;
        IsPrizeANewBoard = board != null && game.Director.UserSettings.Boards.GetEntityFromDefinition(board) == null;

        if (boardObject != null)
        {
            Destroy(boardObject);
            boardObject = null;
        }
        boardPivot.gameObject.SetActive(board != null);
        prizeMenu.gameObject.SetActive(slot != null);

        if (board != null)
        {
            boardObject = (GameObject)Instantiate(board.prefab);
            boardObject.transform.parent = boardPivot;
            boardObject.transform.localPosition = Vector3.zero;
            boardObject.transform.localRotation = Quaternion.identity;
            boardObject.transform.localScale = Vector3.one;
            NGUITools.SetLayer(boardObject, gameObject.layer);
        }
        else
        {
            string icon = null;
            if (slot.Prize == DailyEventPrize.Token)
            {
                TokenDefinition token = slot.GetTokenFromID(game.Director.ConfigurationManager.Config.Tokens, slot.PrizeData);
                icon = token != null ? token.Icon : null;
            }
            prizeMenu.UpdateUI(slot.Prize, slot.CurrentAmount, icon, null, false);
        }
    }
}
