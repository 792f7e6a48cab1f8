using System;
using UnityEngine;

/// <summary>
/// The main menu screen: tab pages under a row of tab buttons, the currency bar, and the play
/// buttons that start a run. It is the base screen of the menu, so it never finishes by itself.
/// </summary>
public class MainMenuView : View, IGameView
{
    /// <summary>
    /// The tab pages; button i of the tab bar opens pages[i] and carries its MainMenuTabButton. A
    /// page hears "TabShown" when it comes into view and "TabHidden" when it goes.
    /// </summary>
    [Serializable]
    public class TabGroup
    {
        public UITab buttons;
        public MainMenuTab[] pages = new MainMenuTab[0];
        private int shown;

        public T GetTab<T>() where T : MainMenuTab
        {
            for (int i = 0; i < this.pages.Length; i++)
            {
                T tab = this.pages[i] as T;
                if (tab != null)
                {
                    return tab;
                }
            }
            return null;
        }

        /// <summary>
        /// Shows the page whose object has this name.
        /// </summary>
        public void ShowTab(string name)
        {
            for (int i = 0; i < this.pages.Length; i++)
            {
                if (this.pages[i].name == name)
                {
                    this.buttons.SetTabIndex(i, false);
                }
            }
        }

        public void Initialize(Game game)
        {
            this.shown = this.buttons.TabIndex;
            for (int i = 0; i < this.pages.Length; i++)
            {
                this.pages[i].Initialize(game, this.buttons.tabs[i].GetComponent<MainMenuTabButton>());
                this.pages[i].gameObject.SetActive(i == this.shown);
            }
            this.buttons.TabIndexChanged += Show;
        }

        public void Enter()
        {
            for (int i = 0; i < this.pages.Length; i++)
            {
                this.pages[i].InvokeMainMenuEnter();
            }
            this.pages[this.shown].SendMessage("TabShown", SendMessageOptions.DontRequireReceiver);
        }

        public void Exit()
        {
            this.pages[this.shown].SendMessage("TabHidden", SendMessageOptions.DontRequireReceiver);
            for (int i = 0; i < this.pages.Length; i++)
            {
                this.pages[i].InvokeMainMenuExit();
            }
        }

        private void Show(int index)
        {
            if (index == this.shown)
            {
                return;
            }
            this.pages[this.shown].SendMessage("TabHidden", SendMessageOptions.DontRequireReceiver);
            this.pages[this.shown].gameObject.SetActive(false);
            this.shown = index;
            this.pages[this.shown].gameObject.SetActive(true);
            this.pages[this.shown].SendMessage("TabShown", SendMessageOptions.DontRequireReceiver);
        }
    }

    public TabGroup tabs;
    public CurrencyBar currencyBar;
    private Game game;

    public bool Finished
    {
        get { return false; }
    }

    public void Initialize(GameMenu gameMenu)
    {
        this.game = gameMenu.Game;
        this.tabs.Initialize(this.game);
        this.currencyBar.Initialize(this.game, this.game.Director.UserSettings.Currency, gameMenu.OverlayViews);
        foreach (PlayButton playButton in GetComponentsInChildren<PlayButton>(true))
        {
            playButton.Initialize(this.game);
            playButton.PlayClicked += PlayClicked;
        }
    }

    /// <summary>
    /// Called by the main menu state once the view is on screen.
    /// </summary>
    public void InvokeMainMenuEnter()
    {
        this.tabs.Enter();
    }

    public void InvokeMainMenuExit()
    {
        this.tabs.Exit();
    }

    public void FacebookLoginClicked(UIEvent e)
    {
        FiberCtrl.Pool.Run(FacebookUtils.EnsureLoggedInAndUserRegistered(this.game, this.game.Director.FacebookClient, this.game.Director.CloudClient));
    }

    private void PlayClicked()
    {
        this.game.CurrentState = Game.State.Playing;
    }
}
