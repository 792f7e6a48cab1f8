using UnityEngine;

/// <summary>
/// Pause menu shown during a run; resuming hands over to the BackToGameView countdown, which
/// unpauses the game.
/// </summary>
public class PauseMenuView : View, IGameView
{
    public MissionPanel missionPanel;

    private bool finished;
    private Game game;

    public bool Finished { get { return finished; } }

    public void Initialize(GameMenu gameMenu)
    {
        game = gameMenu.Game;
    }

    public void Show()
    {
        finished = false;
        game.Paused = true;
        // Missions are shown for reference; they are claimed on the game-over screen.
        missionPanel.Initialize(game, false, true);
        ControllerInputManager.Instance.RefreshGroups();
    }

    public void ResumeClicked()
    {
        if (!finished)
        {
            finished = true;
            game.GameMenu.OverlayViews.ShowView<BackToGameView>().Show();
        }
    }
}
