/*
 * Builds the pre-game boost menu: one button per boost definition, a currency bar, and a
 * free-boost button. Initialize must run first, because it fills the buttons list and the currency
 * bar instance that later calls use. UpdateButtons refreshes whether the free-boost button is
 * shown, then each button's display. A successful video grants one unit of a random unactivated
 * boost and plays that button's animation. Controller moves are turned into clicks on the button
 * whose index equals the direction value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using UnityEngine;

public class BoostMenu : MonoBehaviour
{
    public GameObject boostMenuButtonPrefab;
    public GameObject currencyBar;
    public GameObject freeBoost;

    /// <summary>
    /// Kept in database order, so a button's position in this list is the index used by
    /// MovedEventHandler.
    /// </summary>
    private List<BoostMenuButton> buttons;
    private float buttonWidth;
    private CurrencyBar currencyBarInstance;
    private GameMenu gameMenu;
    private bool isFreeBoostAvailable;
    private bool isFreeBoostClicked;

    #region Public Methods

    public void Initialize(GameMenu gameMenu)
    {
        this.gameMenu = gameMenu;

        this.buttons = new List<BoostMenuButton> ();

        // Each button is a clone of the prefab placed under the prefab's parent.
        foreach (BoostDefinition boostDefinition in gameMenu.Game.Director.boostDatabase.entities) {
            BoostMenuButton button = CreateButton (boostDefinition, this.buttons.Count);
            this.buttons.Add (button);
        }

        // The template is hidden only after all clones exist, and then the grid lays out the
        // remaining active children.
        this.boostMenuButtonPrefab.SetActive (false);
        (this.boostMenuButtonPrefab.transform.parent.GetComponent<UIGrid> ()).Reposition ();

        this.currencyBarInstance = this.currencyBar.GetComponent<CurrencyBar> ();
        this.currencyBarInstance.Initialize (
			gameMenu.Game, gameMenu.Game.Director.UserSettings.Currency, gameMenu.OverlayViews, true
		);
        this.isFreeBoostAvailable = false;
        this.isFreeBoostClicked = false;

        // The handler is added here, so calling Initialize again would add it again and one move
        // would click twice.
        ControllerInputManager.Instance.movedEvent += this.MovedEventHandler;
    }

    public void PreWarm()
    {
        this.currencyBarInstance.ForceUpdate ();
    }

    public void UpdateButtons()
    {
        this.AlignButtons ();

        foreach (BoostMenuButton boostMenuButton in this.buttons) {
            boostMenuButton.UpdateUI ();
        }
    }

    public void FreeBoostClicked()
    {
        // The flag stops repeated taps from starting several videos; WatchVideoSuc clears it.
        if (this.isFreeBoostClicked == false) {
            isFreeBoostClicked = true;
            CytarenSdk.PlayVideo (this.WatchVideoSuc);
        }
    }

    #endregion


    private void WatchVideoSuc()
    {
        // If every boost is already activated there is nothing to grant, and the buttons are only
        // refreshed.
        var unActivatedRandomBoost = gameMenu.Game.Director.UserSettings.Boosts.FindUnActivatedRandomBoost ();

        if (unActivatedRandomBoost == null) {
            UpdateButtons ();
        } else {
            // Grants one unit and activates the boost before refreshing, so the button shows the
            // new amount when it animates.
            unActivatedRandomBoost.Amount += 1;
            unActivatedRandomBoost.IsActivated = true;
            UpdateButtons ();

            BoostMenuButton button = this.GetBoostButtonFromBoostDefinition (unActivatedRandomBoost.Definition);

            if (button != null) {
                gameMenu.Game.Director.Sounds.purchaseButtonClick.Play ();
                FiberCtrl.Pool.Run (button.AnimateReceivedForFree ());
            }
        }

        // Cleared last, allowing the free-boost button to start another video.
        this.isFreeBoostClicked = false;
    }

    #region Private Methods

    private BoostMenuButton GetBoostButtonFromBoostDefinition(BoostDefinition boostDef)
    {
        for (int i = 0; i < this.buttons.Count; i++) {
            // Matches by reference to the definition the button was built with.
            if (this.buttons [i].BoostDefinition == boostDef) {
                return this.buttons [i];
            }
        }

        return null;
    }

    public void MovedEventHandler(ControllerInputManager.Direction direction)
    {
        // The direction value is used as a button index; values at or above the button count are
        // ignored.
        int index = (int)direction;
        if (index < this.buttons.Count)
            this.buttons [index].SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    private IEnumerator WatchAd()
    {
        bool wasSuccess = false;
        bool wasGamePaused = this.gameMenu.Game.Paused;
        this.gameMenu.Game.Paused = true;

        yield return this.gameMenu.Game.Director.AdProviderManager.ShowVideo (AdProviderManager.FREE_BOOST_LOCATION, delegate(int amount) {
            wasSuccess = amount > 0;
        }, 5f);

        this.gameMenu.Game.Paused = wasGamePaused;

        if (!wasSuccess) {
            this.UpdateButtons ();
        } else {
            Boost boostToEnable = this.gameMenu.Game.Director.UserSettings.Boosts.FindUnActivatedRandomBoost ();

            if (boostToEnable == null) {
                this.UpdateButtons ();
            } else {
                boostToEnable.Amount += 1;
                boostToEnable.IsActivated = true;
                this.UpdateButtons ();

                BoostMenuButton button = this.GetBoostButtonFromBoostDefinition (boostToEnable.Definition);

                if (button != null) {
                    this.gameMenu.Game.Director.Sounds.purchaseButtonClick.Play ();
                    FiberCtrl.Pool.Run (button.AnimateReceivedForFree ());
                }
            }
        }

        this.isFreeBoostClicked = false;
    }

    private void AlignButtons()
    {
        this.UpdateFreeButton ();
    }

    private BoostMenuButton CreateButton(BoostDefinition boostDefinition, int index)
    {
        GameObject instance = (GameObject)Instantiate (this.boostMenuButtonPrefab);
        // The clone shares the template's parent so the grid lays it out.
        instance.transform.parent = this.boostMenuButtonPrefab.transform.parent;

        BoostMenuButton boostButton = instance.GetComponent<BoostMenuButton> ();
        boostButton.Initialize (this.gameMenu.Game, boostDefinition, index);
        instance.SetActive (true);
        // After each purchase the free-boost button's visibility is checked again.
        boostButton.OnPurchased += this.AlignButtons;

        return boostButton;
    }

    private void UpdateFreeButton()
    {
        this.isFreeBoostAvailable = true;
        if (isFreeBoostAvailable)
        {
            int activatedCount = 0;
            // Counts activated boosts. For example, with 3 buttons and 2 activated, the free-boost
            // button stays shown; with all 3 activated it is hidden.
            for (int i = 0; i < this.buttons.Count; i++)
            {
                if (this.buttons[i].Boost.IsActivated)
                {
                    activatedCount++;
                }
            }
            // A video can only grant a boost while one is left unactivated.
            this.isFreeBoostAvailable = activatedCount < this.buttons.Count;
        }
        this.freeBoost.SetActive(this.isFreeBoostAvailable);		
    }
    #endregion
}
