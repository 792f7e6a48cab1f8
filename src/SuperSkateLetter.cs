using UnityEngine;

/// <summary>
/// A letter box showing the next letter of the super-skate word; it goes away when there is no
/// letter left to show, and touching it collects the letter.
/// </summary>
public class SuperSkateLetter : GameElementTraits
{
    public UILabel label;
    public float radius = 0.5f;

    private Game game;
    private GameSessionSuperSkate superSkate;

    protected override void GameEntered(Game game, int moduleIndex)
    {
        this.game = game;
        superSkate = game.Session.SuperSkate;
        superSkate.LetterIndexChanged += Refresh;
        superSkate.WordChanged += Refresh;
        Refresh(superSkate);
    }

    public override void GameExited(Game game)
    {
        superSkate.LetterIndexChanged -= Refresh;
        superSkate.WordChanged -= Refresh;
    }

    public override void GameUpdated()
    {
        if (!WantsToBeDespawned && game.Player.Touches(_transform.position, radius))
        {
            WantsToBeDespawned = true;
            superSkate.CollectLetter();
        }
    }

    void Refresh(GameSessionSuperSkate superSkate)
    {
        string letter = superSkate.NextLetter;
        if (letter == null)
            WantsToBeDespawned = true;
        else
            label.text = letter;
    }
}
