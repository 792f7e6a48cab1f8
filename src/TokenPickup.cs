using UnityEngine;

/// <summary>
/// A token in the level: touching it collects one of the run's token. A run collects at most one,
/// and without a run token it goes away.
/// </summary>
public class TokenPickup : GameElementTraits
{
    public float radius = 0.5f;

    private Game game;
    private TokenManager tokens;

    protected override void GameEntered(Game game, int moduleIndex)
    {
        this.game = game;
        tokens = game.Director.UserSettings.Tokens;
        WantsToBeDespawned = tokens.RunToken == null || tokens.TokenPickedUp != null;
    }

    public override void GameUpdated()
    {
        if (!WantsToBeDespawned && game.Player.Touches(_transform.position, radius))
        {
            WantsToBeDespawned = true;
            tokens.AddTokens(tokens.RunToken, 1);
        }
    }
}
