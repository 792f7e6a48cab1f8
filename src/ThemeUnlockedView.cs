/*
 * Plays the celebration for a bought theme: Initialize must run first, since Show needs the game's
 * sounds. Show clears Finished and restarts the confetti, and CloseClicked sets Finished and stops
 * it.
 */
using UnityEngine;

/// <summary>
/// Celebration shown after a world-tour theme is bought.
/// </summary>
public class ThemeUnlockedView : View, IGameView
{
    public TravelThemeIcon icon;
    public UILabel themeNameLabel;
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

    public void Show(ThemeTypes theme)
    {
        finished = false;
        icon.SetTheme(theme);
        themeNameLabel.text = ThemeLocalizations.GetName(theme);

        game.Director.Sounds.levelUp.Play();
        // Stopping, zeroing time and simulating a moment before Play restarts the confetti from
        // the start even if a previous showing left it running.
        confetti.Stop();
        confetti.time = 0f;
        confetti.Simulate(0.001f);
        confetti.Play();
        ControllerInputManager.Instance.RefreshGroups();
    }
}
