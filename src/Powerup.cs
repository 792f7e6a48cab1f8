/*
 * Base class for powerups whose behaviour runs in a manually stepped fiber. Begin stores the game
 * and player, creates the fiber from Logic and calls Started. The owner must then call Step to
 * advance the fiber, and IsFinished reports when it has terminated. End stops the fiber and, once
 * per Begin, runs Ended and plays the finish sound. It raises OnEnded on every call.
 */
using System;
using System.Collections;
using Fibers;
using UnityEngine;

public abstract class Powerup : MonoBehaviour
{
    public PowerupType powerupType;
    private bool endedWasCalled;
    
    protected Game game;
    protected GamePlayer player;

    private Fiber logic;
    public event Action<Powerup> OnEnded;

    protected abstract void Ended();

    protected abstract IEnumerator Logic();

    protected abstract void Started();

    public void Begin( Game game, GamePlayer player )
    {
        this.game = game;
        this.player = player;

        logic = new Fiber( Logic(), FiberBucket.Manual );
        Started();

        endedWasCalled = false;
    }

    public void Destroy()
    {
        game.Powerups.DestroyPowerup( this );
    }

    public void End()
    {
        logic.Terminate();

        if ( !endedWasCalled )
        {
            Ended();
            game.Director.Sounds.powerupFinished.Play();
        }

        endedWasCalled = true;

        if ( OnEnded != null )
        {
            OnEnded( this );
        }
    }

    public bool IsFinished
    {
        get
        {
            return logic.IsTerminated;
        }
    }

    public virtual void SkateDistanceChanged( int delta )
    {
    }

    public void Step()
    {
        logic.Step();
    }
}
