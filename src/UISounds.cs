using UnityEngine;

/// <summary>
/// Plays the click sound whenever a UI button is pressed.
/// </summary>
public class UISounds
{
    private Game game;

    public void Initialize(Game game)
    {
        this.game = game;
        UIGlobalEvents.OnPress += this.HandleOnPress;
    }

    private void HandleOnPress(GameObject gameObject, object value)
    {
        if (value is bool && (bool)value)
        {
            this.game.Director.Sounds.buttonClick.Play();
        }
    }
}
