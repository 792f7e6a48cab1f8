using UnityEngine;

/// <summary>
/// The home theme on the travel map, always owned: shows "you are here" while it is the current
/// theme, otherwise a button to travel back to it.
/// </summary>
public class TravelDefaultTheme : MonoBehaviour
{
    public TravelThemeIcon icon;
    public GameObject youAreHere;
    public GameObject travelButton;

    private Game game;
    private ThemeTypes theme;

    public void Initialize(Game game, ThemeTypes theme)
    {
        this.game = game;
        this.theme = theme;
        icon.SetTheme(theme);
    }

    public void UpdateUI()
    {
        bool isCurrent = ThemeManager.Instance.CurrentTheme == theme;
        youAreHere.SetActive(isCurrent);
        travelButton.SetActive(!isCurrent);
    }

    private void TravelButtonClicked(UIEvent e)
    {
        game.TravelToTheme(theme);
    }
}
