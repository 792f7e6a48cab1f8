/*
 * Picks the skin's animation on each player update. Step lets a running sequence fiber, started by
 * BeginSuperSkate or EndSuperSkate, decide until it ends. Otherwise it tests the player's state in
 * this order: flying, grinding, rising, falling, then stumbling or running. Play starts an
 * animation only when its name changes, blending over 0.1 seconds.
 */
using System;
using System.Collections;
using Fibers;

/// <summary>
/// Picks the game animation of the player's skin from its state each update; the super-skate
/// sequences take over until they end.
/// </summary>
public class GamePlayerAnimator
{
    private GamePlayer player;
    /// <summary>
    /// A manual fiber advances only when Step calls it, so sequences run at the player's update
    /// rate.
    /// </summary>
    private Fiber sequence = new Fiber(FiberBucket.Manual);
    private string current;

    public GamePlayerAnimator(GamePlayer player)
    {
        this.player = player;
    }

    public void GameStarted(Game game)
    {
        sequence.Terminate();
        // Clearing the name makes Play restart Run even if Run was last played.
        current = null;
        Play("Run");
    }

    public void BeginSuperSkate(Func<bool> rising, float duration)
    {
        sequence.Start(SuperSkate(rising, duration));
    }

    public void EndSuperSkate(Func<bool> falling)
    {
        sequence.Start(Hold("SuperSkateLand", falling));
    }

    public void Step()
    {
        if (!sequence.IsTerminated)
            sequence.Step();
        else if (player.IsFlying)
            Play("Fly");
        else if (player.IsGrinding)
            Play("Grind");
        else if (player.Movement.y > 0.0f)
            Play(player.DoubleJump ? "DoubleJump" : "Jump");
        else if (player.Velocity.y < 0.0f)
            Play("Fall");
        else
            Play(player.IsStumbling ? "Stumble" : "Run");
    }

    /// <summary>
    /// Plays the start clip for duration seconds, then holds SuperSkate while rising returns true;
    /// when the fiber ends, Step picks from state again.
    /// </summary>
    IEnumerator SuperSkate(Func<bool> rising, float duration)
    {
        Play("SuperSkateStart");
        yield return FiberHelper.Wait(duration);
        yield return Hold("SuperSkate", rising);
    }

    IEnumerator Hold(string name, Func<bool> condition)
    {
        Play(name);
        while (condition())
            yield return null;
    }

    void Play(string name)
    {
        if (name != current)
        {
            current = name;
            AnimationPlayer animationPlayer = player.skinner.skin.animationPlayer;
            animationPlayer.Play(animationPlayer.GetAnimation(name), false, 0.1f);
        }
    }
}
