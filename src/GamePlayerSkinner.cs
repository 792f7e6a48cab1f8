using UnityEngine;

/// <summary>
/// Holds a character skin under its pivot, with the board model on the skin's board pivot.
/// </summary>
public class GamePlayerSkinner : MonoBehaviour
{
    public Transform pivot;
    public GamePlayerSkin skin;

    private GameObject board;

    /// <summary>
    /// Moves the character's shared skin under the pivot and shows it.
    /// </summary>
    public void CreateSkin(CharacterDefinition character)
    {
        skin = character.SkinModel;
        Place(skin.transform, pivot);
        skin.gameObject.SetActive(true);
        if (board != null)
            Place(board.transform, skin.boardPivot);
    }

    /// <summary>
    /// Replaces the board model and loads the skin's animations for the board's class.
    /// </summary>
    public void CreateBoard(BoardDefinition boardDefinition)
    {
        RemoveBoard();
        board = (GameObject)Instantiate(boardDefinition.prefab);
        Place(board.transform, skin.boardPivot);
        skin.LoadAnimations(boardDefinition.boardClass.ToString());
    }

    public void RemoveBoard()
    {
        if (board != null)
        {
            Destroy(board);
            board = null;
        }
    }

    static void Place(Transform t, Transform parent)
    {
        t.parent = parent;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
    }
}
