using System.Collections;

/// <summary>
/// The run is over: the game-over view counts up the results over the scene of the death, and
/// switches back to the main menu when it is closed.
/// </summary>
public class GameStateGameOver : GameState
{
    private GameStatePlaying playing;

    protected override void Initialize(Game game)
    {
        this.playing = game.GetGameState<GameStatePlaying>(Game.State.Playing);
    }

    protected override void OnEnabled()
    {
        // Leaving the playing state turned the game camera off; the scene stays in view.
        game.gameCamera.SetEnabled(true);
        this.playing.TerminateSpecialModuleLogic();
        game.GameMenu.MainViews.ShowView<GameOverView>().Begin();
    }

    protected override IEnumerator Logic()
    {
        // The camera keeps settling behind the dead player.
        while (true)
        {
            this.playing.UpdateCamera(false);
            yield return null;
        }
    }
}
