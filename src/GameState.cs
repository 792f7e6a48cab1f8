using System.Collections;
using Fibers;

/// <summary>
/// One state of the game. Entering it calls OnEnabled and starts Logic on a new fiber that Game
/// steps once a frame; leaving it terminates that fiber (its OnExit handlers run) and calls
/// OnDisabled.
/// </summary>
public abstract class GameState
{
    protected Game game;
    private Fiber logic = new Fiber(FiberBucket.Manual);

    public void Setup(Game game)
    {
        this.game = game;
        Initialize(game);
    }

    public void Enter()
    {
        OnEnabled();
        // A new fiber each time, since the switch usually happens inside the old fiber's step.
        this.logic = new Fiber(Logic(), FiberBucket.Manual);
    }

    public void Exit()
    {
        this.logic.Terminate();
        OnDisabled();
    }

    public void Step()
    {
        this.logic.Step();
    }

    protected virtual void Initialize(Game game)
    {
    }

    protected abstract IEnumerator Logic();

    protected virtual void OnEnabled()
    {
    }

    protected virtual void OnDisabled()
    {
    }
}
