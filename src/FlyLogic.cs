using UnityEngine;

/// <summary>
/// Flies the player without gravity, steering its height toward a target each frame; the steering
/// builds up over the rise time. In cutscene mode the controls are off during the flight.
/// </summary>
public class FlyLogic
{
    private const float SteerRate = 4.0f;

    private Game game;
    private GamePlayer player;
    private float riseTime;
    private float timer;
    private bool inCutsceneMode;
    private bool dontDieOnLand;

    public FlyLogic(Game game, GamePlayer player)
    {
        this.game = game;
        this.player = player;
    }

    public void Begin(Vector3 position, float time, bool inCutsceneMode = false, bool dontDieOnLand = false)
    {
        this.riseTime = time;
        this.inCutsceneMode = inCutsceneMode;
        this.dontDieOnLand = dontDieOnLand;
        timer = 0.0f;
        player.SetPosition(position);
        player.StopGrinding();
        player.IsFlying = true;
        if (inCutsceneMode)
            game.ControlsEnabled = false;
    }

    public void FlyTowards(Vector3 target)
    {
        timer += Time.deltaTime;
        float steer = riseTime > 0.0f ? Mathf.Clamp01(timer / riseTime) : 1.0f;
        Vector3 movement = player.Movement;
        movement.y = (target.y - player.transform.position.y) * SteerRate * steer;
        player.Movement = movement;
    }

    /// <summary>
    /// True when there is a surface under the player at its last update.
    /// </summary>
    public bool IsAboveGround()
    {
        return player.GroundHeight > float.MinValue;
    }

    /// <summary>
    /// Gravity takes over again; with dontDieOnLand the player cannot be hit until it has landed.
    /// </summary>
    public void End()
    {
        player.IsFlying = false;
        player.LandingProtected = dontDieOnLand;
        if (inCutsceneMode)
            game.ControlsEnabled = true;
    }
}
