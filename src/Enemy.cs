using UnityEngine;

/// <summary>
/// An enemy (drone, missile or spy camera, by its death type) that hits the player once on
/// contact; bombs and shields blow it up.
/// </summary>
public class Enemy : GameElementTraits, IEnemy
{
    public GameSession.GameDeathType deathType = GameSession.GameDeathType.Drone;
    public float radius = 0.4f;

    private Game game;
    private bool hasHit;

    protected override void GameEntered(Game game, int moduleIndex)
    {
        this.game = game;
        hasHit = false;
    }

    public override void GameUpdated()
    {
        if (!hasHit && !WantsToBeDespawned && game.Player.Touches(_transform.position, radius))
        {
            hasHit = true;
            game.Player.Hit(new GamePlayer.HitInfo { DeathType = deathType });
        }
    }

    public void Explode()
    {
        if (WantsToBeDespawned)
            return;
        WantsToBeDespawned = true;
        game.Director.ParticleEffects.enemiesPuff.Play(_transform.position, true);
        game.Director.Sounds.enemyPuff.Play();
    }
}
