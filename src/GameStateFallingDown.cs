using System.Collections;
using UnityEngine;

/// <summary>
/// The player fell into a gap: it keeps falling while the continue offer runs. A continue puts it
/// back at its last grounded position; otherwise the game is over once it has dropped out of view.
/// </summary>
public class GameStateFallingDown : GameState
{
    private GameStatePlaying playing;

    protected override void Initialize(Game game)
    {
        this.playing = game.GetGameState<GameStatePlaying>(Game.State.Playing);
    }

    protected override void OnEnabled()
    {
        // Leaving the playing state turned the game camera off.
        game.gameCamera.SetEnabled(true);
    }

    protected override IEnumerator Logic()
    {
        yield return FiberHelper.Compound(this.playing.EndGame(true, HasFallenOutOfView), Fall());
    }

    private IEnumerator Fall()
    {
        while (true)
        {
            game.Player.UpdatePlayer();
            yield return null;
        }
    }

    private bool HasFallenOutOfView()
    {
        return game.gameCamera.camera.WorldToViewportPoint(game.Player.transform.position).y < 0f;
    }
}
