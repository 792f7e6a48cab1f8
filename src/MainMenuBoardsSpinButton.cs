/*
 * Runs the spin-the-wheel offer next to a board category. UpdateUI finds the wheel for the
 * category and hides this object when there is none. Otherwise it shows the wheel's price, a
 * win-a-board or try-your-luck text, and whether the category's theme is unlocked. A successful
 * purchase opens the wheel view, and when that view reports changed boards this button raises
 * BoardsWereChanged. Initialize must run first, since both paths read game.
 */
using UnityEngine;

public class MainMenuBoardsSpinButton : MonoBehaviour
{
    public event System.Action BoardsWereChanged;

    #region Variables
    
    public BuyButton buyButton = null;

    public GameObject lockedPivot = null;
    public GameObject unlockedPivot = null;
    
    public TransformAnimator bouncer = null;
    
    public UILabel winABoardLabel = null;

    private float backgroundAngle       = 0;
    private string boardCategory        = null;
    private Game game                   = null;
    private bool spinBackgroundActive   = false;
    
    #endregion

    #region Public methods
    public void Initialize(Game game)
    {
        this.game = game;

        buyButton.OnPurchase(OnPurchaseSpin);
    }
       
    private void OnPurchaseSpin(bool succeded)
    {
        // Only on success: logs the purchase and pushes the wheel view for the current character;
        // the callback passes on the view's BoardsWereChanged flag.
        if(succeded)
        {
            game.Director.Analytics.LogSpinWheelPurchased(boardCategory);
            
            SpinWheelDefinition wheel = game.Director.ConfigurationManager.Config.SpinWheels.GetWheelFromCategory(boardCategory);
            game.GameMenu.OverlayViews.PushView<SpinTheWheelView>().Show(game.Director.UserSettings.Characters.Current, wheel, (SpinTheWheelView view) =>
            {
                if(BoardsWereChanged != null && view.BoardsWereChanged)
                {
                    BoardsWereChanged();
                }
                return;
            });
        }
    }

    private void SetThemeUnlocked(bool isThemeUnlocked)
    {
        lockedPivot.SetActive(!isThemeUnlocked);
        unlockedPivot.SetActive(isThemeUnlocked);

        // The bouncer animates only when the theme is unlocked; its scale is reset to one so a
        // stopped bounce does not leave it resized.
        bouncer.enabled = isThemeUnlocked;
        bouncer.transform.localScale = Vector3.one;
        spinBackgroundActive = isThemeUnlocked;
    }

    /// <summary>
    /// Matches the category against the enum names exactly and case-sensitively and turns the
    /// position of the match into the enum value; with no match it returns false and theme stays
    /// NewYork.
    /// </summary>
    private bool TryGetThemeFromCategory(string boardCategory, out ThemeTypes theme)
    {
        theme = ThemeTypes.NewYork;
        string[] names = System.Enum.GetNames(typeof(ThemeTypes));
        for(int index = 0; index < names.Length; index++)
        {
            if(names[index] == boardCategory)
            {
                theme = (ThemeTypes) index;
                return true;
            }
        }

        return false;
    }

    private void Update()
    {
    }
    
    public bool UpdateUI(string boardCategory, out bool isThemeUnlocked)
    {
        this.boardCategory = boardCategory;
        // isThemeUnlocked starts true, so a category with no wheel or no matching theme counts as
        // unlocked for the caller.
        isThemeUnlocked = true;

        ThemeTypes theme;

        SpinWheelDefinition wheelDefinition = game.Director.ConfigurationManager.Config.SpinWheels.GetWheelFromCategory(boardCategory);        
        if(wheelDefinition == null)
        {
            gameObject.SetActive(false);
            return false;
        }
        gameObject.SetActive(true);

        buyButton.UpdateUI( game, wheelDefinition.Price);

        // Compares the owned count in the category with the database total; when they are equal
        // the label reads try your luck instead of win a board.
        bool hasAllBoardsOwned = game.Director.UserSettings.Boards.BoardsOwnedInCategory(boardCategory) == game.Director.boardDatabase.BoardsInCategory(boardCategory);
        winABoardLabel.text = hasAllBoardsOwned ? Language.Get(Constants.TRY_YOUR_LUCK) : Language.Get(Constants.WIN_A_BOARD);

        if(TryGetThemeFromCategory(boardCategory, out theme))
        {
            isThemeUnlocked = game.Director.UserSettings.Travel.IsThemeOwned(theme);
            SetThemeUnlocked(isThemeUnlocked);                    
        }
        else
        {
            SetThemeUnlocked(true);
        }

        return true;        
    }
    #endregion
}
