/// <summary>
/// The Cloud powerup: a cloud at the height of the last ground carries the player over gaps while
/// it runs.
/// </summary>
public class CloudPowerup : TimedPowerup
{
    protected override void Started()
    {
        base.Started();
        player.CloudFloor = player.LastGroundedPosition.y;
    }

    protected override void Ended()
    {
        base.Ended();
        player.CloudFloor = float.MinValue;
    }
}
