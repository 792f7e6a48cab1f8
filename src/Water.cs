using UnityEngine;

/// <summary>
/// Water under piers: a player whose feet sink below its surface (the top of its Boundable)
/// drowns.
/// </summary>
public class Water : GameElementTraits
{
    private Game game;
    private Boundable boundable;

    protected override void GameEntered(Game game, int moduleIndex)
    {
        this.game = game;
        boundable = GetComponent<Boundable>();
    }

    public override void Load(SerializerHelper serializer)
    {
        GetComponent<Boundable>().Bounds = serializer.LoadBounds();
    }

    public override void GameUpdated()
    {
        GamePlayer player = game.Player;
        Vector3 position = player._transform.position;
        if (game.CurrentState == Game.State.Playing && !player.IsDrowning && !player.IsFlying
            && position.x >= boundable.WorldMin.x && position.x <= boundable.WorldMax.x && position.y < boundable.WorldMax.y)
            player.Drown();
    }
}
