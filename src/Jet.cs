using System.Collections;
using UnityEngine;

/// <summary>
/// The Rocket powerup: the player flies one unit above the camera height while it runs, and
/// letters and powerups within reach are drawn to it.
/// </summary>
public class Jet : TimedPowerup
{
    public float riseTime = 0.5f;
    public float vacuumRange = 4.0f;
    public float vacuumSpeed = 2.0f;

    private FlyLogic flyLogic;
    private VacuumLogic vacuumLogic;
    private AudioSource rocketSoundLoop;

    protected override void Started()
    {
        base.Started();
        flyLogic = new FlyLogic(game, player);
        flyLogic.Begin(player.transform.position, riseTime, dontDieOnLand: true);
        vacuumLogic = new VacuumLogic(game, vacuumRange);
        rocketSoundLoop = game.Director.Sounds.powerupRocketLoop.Play();
    }

    protected override void Ended()
    {
        base.Ended();
        flyLogic.End();
        if (rocketSoundLoop != null)
            Destroy(rocketSoundLoop.gameObject);
    }

    protected override IEnumerator Logic()
    {
        while (Running)
        {
            flyLogic.FlyTowards(game.gameCamera.transform.TransformPoint(new Vector3(0, 1, 0)));
            Vector3 position = player.BodyCenter;
            vacuumLogic.FindObjects(position);
            vacuumLogic.Suck(position, vacuumSpeed);
            yield return null;
        }
    }
}
