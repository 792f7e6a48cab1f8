using UnityEngine;

/// <summary>
/// Celebrates a new personal high score with the run's score and distance.
/// </summary>
public class NewHighScoreView : View, IGameView
{
    public UILabel scoreLabel;
    public UILabel distanceLabel;
    public ParticleSystem confetti;

    private bool finished;
    private Game game;

    public bool Finished { get { return finished; } }

    public void CloseClicked()
    {
        if (!finished)
        {
            finished = true;
            confetti.Stop();
        }
    }

    public void Initialize(GameMenu gameMenu)
    {
        game = gameMenu.Game;
    }

    public void Show(int newScore, int skateDistance)
    {
        finished = false;
        scoreLabel.text = Language.FormatNumber(newScore);
        distanceLabel.text = string.Format("{0}m", Language.FormatNumber(skateDistance));

        game.Director.Sounds.levelUp.Play();
        // Rewound before playing so each show starts the confetti from the beginning.
        confetti.Stop();
        confetti.time = 0f;
        confetti.Simulate(0.001f);
        confetti.Play();
        ControllerInputManager.Instance.RefreshGroups();
    }
}
