/// <summary>
/// The Score2x powerup: score is given twice while it runs.
/// </summary>
public class ScoreDoubler : TimedPowerup
{
    protected override void Started()
    {
        base.Started();
        game.Session.ScoreMultiplier = 2;
    }

    protected override void Ended()
    {
        base.Ended();
        game.Session.ScoreMultiplier = 1;
    }
}
