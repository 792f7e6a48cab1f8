/*
 * Board entity with a serialized level; its modifier value comes from its definition at that
 * level.
 */
using UnityEngine;

public class Board : Entity<Board, BoardDefinition>
{
    [JsonSerializable("level")]
    public int Level { get; set; }

    public Board()
    {
    }

    public float GetModifierValue(Game game)
    {
        return Definition.GetModifierValue(game, Level);
    }
}
