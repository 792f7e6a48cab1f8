/// <summary>
/// The Shield powerup: hits do no damage while it runs.
/// </summary>
public class ShieldPowerup : TimedPowerup
{
    protected override void Started()
    {
        base.Started();
        player.OnHit += Absorb;
    }

    protected override void Ended()
    {
        base.Ended();
        player.OnHit -= Absorb;
    }

    void Absorb(GamePlayer player, GamePlayer.HitInfo hitInfo)
    {
        hitInfo.Damage = 0;
        game.Director.ParticleEffects.shockwaveShield.Play(player.transform.position, true);
    }
}
