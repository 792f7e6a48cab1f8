/*
 * One boost slot in the boost menu. Initialize finds or creates the player's Boost for a
 * definition, finds the matching shop item, and fills in the name, icon and price. A click with no
 * stock starts a purchase; a click with stock but inactive activates it. UpdateUI marks any boost
 * with a positive amount as activated and toggles the activated and empty visuals. After a
 * purchase finishes, OnPurchased lets the menu refresh.
 */
using System;
using System.Collections;
using Fibers;
using UnityEngine;

public class BoostMenuButton : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel amountLabel;
    public GameObject activated;
    public GameObject deactivatedNothing;
    public UISprite icon;
    public AnimationCurve ReceivedForFreeBounce;
    public GameObject coinIcon;
    public GameObject bucksIcon;
    public UILabel coinPrice;
    public UILabel bucksPrice;
    /// <summary>
    /// Raised after each completed purchase.
    /// </summary>
    public Action OnPurchased;

    private GenericButton button;

    private ShopItem shopItem;

    private Game game;

    /// <summary>
    /// True while a purchase fiber runs, so clicks during it are ignored.
    /// </summary>
    private bool isBuying;

    private Boost boost;

    private BoostDefinition boostDefinition;
    public Boost Boost
    {
        get { return this.boost; }
    }

    public BoostDefinition BoostDefinition
    {
        get { return this.boostDefinition; }
    }

    public IEnumerator AnimateReceivedForFree()
    {
        // Scales the button from zero back to its current scale over 0.4 seconds along the bounce
        // curve.
        yield return FiberAnimations.ScaleTransform (this.transform, Vector3.zero, this.transform.localScale, this.ReceivedForFreeBounce, 0.4f);
    }

    private IEnumerator Buy(ShopItem shopItem)
    {
        this.isBuying = true;
        // isBuying is cleared only after the purchase routine ends, whatever it did.
        yield return shopItem.Purchase (this.game);
        this.isBuying = false;
        this.UpdateUI ();

        if (this.OnPurchased != null) {
            this.OnPurchased ();
        }
    }

    public void OnBtnClick()
    {
        // We do not Update the UI for the activated boosts since we don't know 
        // how many boosts the user has. If we update it, it will just show the same amount like before.
        // When the user tap the boost more then number of boosts, it WILL update the UI again

        if (!this.isBuying) {
            // First time
            if (this.boost.Amount == 0) {
                if (this.shopItem != null) {
                    // Only starts a purchase when a shop item was found for this boost's type.
                    FiberCtrl.Pool.Run (this.Buy (this.shopItem));
                }
            } else if (!this.boost.IsActivated) {
                // Reached when the boost has stock but is inactive, for example a boost received
                // for free.
                this.boost.IsActivated = true;
                this.UpdateUI ();
            }
        }
    }

    public void Initialize(Game game, BoostDefinition boostDefinition, int index)
    {
        this.boostDefinition = boostDefinition;
        this.game = game;

        this.boost = game.Director.UserSettings.Boosts.GetEntityFromDefinition (boostDefinition);

        // A boost not yet owned is created with amount 0, so later code can rely on this.boost
        // being set.
        if (boost == null) {
            boost = game.Director.UserSettings.Boosts.Create (boostDefinition);
            boost.Amount = 0;
        }

        this.shopItem = game.Director.ConfigurationManager.Config.FindShopItem (boost.Definition.shopItemType);

        // Name
        this.nameLabel.text = NGUILocalization.Get (this.shopItem.Title);

        // Icon
        this.icon.spriteName = shopItem.Icon;
        icon.MarkAsChanged ();

        // Price
        bool hasDiamondPrice = shopItem.DiamondPrice > 0;
        // The two currency icons are toggled separately. The price text goes to the bucks label
        // when there is a diamond price, and otherwise to the coin label.
        this.bucksIcon.SetActive (hasDiamondPrice);
        this.coinIcon.SetActive (shopItem.CoinPrice > 0);

        if (hasDiamondPrice) {
            this.bucksPrice.text = this.shopItem.GetFormattedPrice (null, null);
            this.bucksPrice.MarkAsChanged ();
        } else {
            this.coinPrice.text = this.shopItem.GetFormattedPrice (null, null);
            this.coinPrice.MarkAsChanged ();
        }

        this.UpdateUI ();
    }

    public void UpdateUI()
    {
        if (this.shopItem != null) {
            // Any positive amount marks the boost as activated, so owned stock shows as active as
            // soon as the UI refreshes.
            if(boost.Amount > 0)
            {
                this.boost.IsActivated = true;
            }

            this.activated.SetActive (this.boost != null && this.boost.IsActivated);

            // The empty state is shown only for an inactive boost with amount 0.
            this.deactivatedNothing.SetActive (this.boost != null && !this.boost.IsActivated && this.boost.Amount == 0);
            this.amountLabel.text = this.boost.Amount.ToString ();
            this.amountLabel.MarkAsChanged ();
        }
    }
}
