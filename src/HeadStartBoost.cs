using System.Collections;
using UnityEngine;

/// <summary>
/// The head start boost: the run begins with a fast flight over its first metres that bombs the
/// enemies on the way and takes no hits; it lands only over ground.
/// </summary>
public class HeadStartBoost : BoostBehaviour
{
    public int meters = 60;
    public float speedMultiplier = 3.0f;
    public float bombRadius = 9.0f;

    private FlyLogic flyLogic;

    protected override void Started()
    {
    }

    protected override void Ended()
    {
        Land();
    }

    protected override IEnumerator Logic()
    {
        yield return Fly();
    }

    protected IEnumerator Fly()
    {
        this.flyLogic = new FlyLogic(game, player);
        this.flyLogic.Begin(player.transform.position, 0.5f, dontDieOnLand: true);
        player.OnHit += Absorb;
        player.StandingStillDisabled = true;
        BombLogic bombLogic = new BombLogic(game);
        int end = game.Session.SkateDistanceDisplayValue + this.meters;
        while (game.Session.SkateDistanceDisplayValue < end || !this.flyLogic.IsAboveGround())
        {
            game.MovementMultiplier = this.speedMultiplier;
            bombLogic.BombEnemies(player.transform.position, this.bombRadius);
            this.flyLogic.FlyTowards(game.gameCamera.transform.TransformPoint(new Vector3(0, 1, 0)));
            yield return null;
        }
        Land();
    }

    private void Land()
    {
        if (this.flyLogic == null)
        {
            return;
        }
        this.flyLogic.End();
        this.flyLogic = null;
        game.MovementMultiplier = 1.0f;
        player.StandingStillDisabled = false;
        player.OnHit -= Absorb;
    }

    private void Absorb(GamePlayer player, GamePlayer.HitInfo hitInfo)
    {
        hitInfo.Damage = 0;
    }
}
