using System.Text;
using UnityEngine;

/// <summary>
/// The HUD of a run: score, coins, distance, score multiplier, super-skate letters and active
/// powerups, a pause button, and the boost menu overlay while the boost selection runs.
/// </summary>
public class InGameUI : View, IGameView
{
    public UILabel scoreLabel;
    public UILabel coinsLabel;
    public UILabel distanceLabel;
    public UILabel multiplierLabel;
    public UILabel lettersLabel;
    public UILabel powerupsLabel;

    private Game game;
    private BoostView boostView;
    private StringBuilder builder = new StringBuilder();

    /// <summary>
    /// The HUD never finishes by itself; the run clears it from the main views.
    /// </summary>
    public bool Finished { get { return false; } }

    public void Initialize(GameMenu gameMenu)
    {
        game = gameMenu.Game;
    }

    public void Begin()
    {
        UpdateLabels();
    }

    public void PauseClicked()
    {
        if (!game.Paused)
        {
            game.GameMenu.OverlayViews.ShowView<PauseMenuView>().Show();
        }
    }

    protected override void OnExit()
    {
        HideBoostView();
    }

    void Update()
    {
        // The boost menu is shown on the overlay for as long as the run is in boost selection.
        if (game.InBoostSelectionMode && boostView == null)
        {
            boostView = game.GameMenu.OverlayViews.PushView<BoostView>();
        }
        else if (!game.InBoostSelectionMode)
        {
            HideBoostView();
        }
        UpdateLabels();
    }

    private void HideBoostView()
    {
        if (boostView != null)
        {
            boostView.Finished = true;
            boostView = null;
        }
    }

    private void UpdateLabels()
    {
        GameSession session = game.Session;
        scoreLabel.text = Language.FormatNumber(session.ScoreDisplayValue);
        coinsLabel.text = Language.FormatNumber(session.Coins);
        distanceLabel.text = session.SkateDistanceDisplay;
        multiplierLabel.text = "x" + session.ScoreMultiplier;

        // Letters not yet collected show as underscores; an empty word hides the letters.
        builder.Length = 0;
        GameSessionSuperSkate superSkate = session.SuperSkate;
        if (superSkate.Enabled)
        {
            for (int i = 0; i < superSkate.Word.Length; i++)
            {
                builder.Append(superSkate.IsLetterCollected(i) ? superSkate.Word[i] : '_');
            }
        }
        lettersLabel.text = builder.ToString();

        builder.Length = 0;
        for (int i = 0; i < game.Player.ActivePowerups.Count; i++)
        {
            if (builder.Length > 0)
            {
                builder.Append(' ');
            }
            builder.Append(Language.Get(game.Player.ActivePowerups[i].powerupType.ToString().ToUpperInvariant()));
        }
        powerupsLabel.text = builder.ToString();
    }
}
