/*
 * Base for main menu tabs: Initialize stores the tab button and then calls the subclass setup, and
 * entering the menu refreshes the badge before the subclass hook runs.
 */
using UnityEngine;

public abstract class MainMenuTab : MonoBehaviour
{
    protected MainMenuTabButton tabButton;

    protected abstract void OnInitialize(Game game);

    protected virtual bool BadgeShouldBeShown()
    {
        return false;
    }

    public void Initialize(Game game, MainMenuTabButton tabButton)
    {
        this.tabButton = tabButton;
        OnInitialize(game);
    }

    public void InvokeMainMenuEnter()
    {
        UpdateBadge();
        MainMenuEnter();
    }

    public void InvokeMainMenuExit()
    {
        MainMenuExit();
    }

    protected virtual void MainMenuEnter()
    {
        
    }

    protected virtual void MainMenuExit()
    {
        
    }

    protected void UpdateBadge()
    {
        // Needs Initialize to have set tabButton.
        tabButton.BadgeVisible = BadgeShouldBeShown();
    }
}
