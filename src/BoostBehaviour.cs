/*
 * Base class for in-game boost effects. Begin stores the game and player, wraps Logic in a
 * manually stepped fiber and calls Started. The fiber advances only when Step is called, and End
 * stops it and calls Ended once until the next Begin.
 */
using System.Collections;
using Fibers;
using UnityEngine;

public abstract class BoostBehaviour : MonoBehaviour
{
    private Fiber logic;
    protected GamePlayer player;
    protected Game game;
    private bool endedWasCalled = false;


    #region Public Methods

    public void Destroy()
    {
        Object.Destroy (gameObject);
    }

    public void Begin(Game game, GamePlayer player)
    {
        this.game = game;
        this.player = player;
        // Begin must run before Step, End or IsFinished; until then logic is null.
        this.logic = new Fiber (this.Logic (), FiberBucket.Manual);
        this.Started ();
        // The flag is cleared after Started, so an End called from inside Started would still call
        // Ended again on a later End.
        this.endedWasCalled = false;
    }

    public void End()
    {
        this.logic.Terminate ();

        // Guards against calling Ended twice when End runs more than once.
        if (!this.endedWasCalled)
            Ended ();

        endedWasCalled = true;
    }

    public void Step()
    {
        this.logic.Step ();
    }

    public virtual void OnGameOver(ref bool cancelGameover)
    {
    }

    public virtual int OnGameOverPriority()
    {
        return 0;
    }

    #endregion


    #region Protected Methods

    protected abstract IEnumerator Logic();

    protected abstract void Started();

    protected abstract void Ended();

    #endregion


    #region Public Properties

    public bool IsFinished
    {
        get { return this.logic.IsTerminated; }
    }

    #endregion
}
