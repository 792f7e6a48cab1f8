using System.Collections;
using UnityEngine;

/// <summary>
/// A powerup that lasts for the distance the character database gives its type and level, in
/// metres skated. Its object rides along on the player while it runs.
/// </summary>
public abstract class TimedPowerup : Powerup
{
    private float metersLeft;

    protected bool Running
    {
        get { return metersLeft > 0.0f; }
    }

    protected override void Started()
    {
        metersLeft = game.Director.characterDatabase.GetPowerupValue(powerupType, game);
        transform.parent = player.transform;
        transform.localPosition = Vector3.zero;
    }

    protected override void Ended()
    {
        gameObject.SetActive(false);
    }

    public override void SkateDistanceChanged(int delta)
    {
        metersLeft -= delta;
    }

    protected override IEnumerator Logic()
    {
        while (Running)
            yield return null;
    }
}
