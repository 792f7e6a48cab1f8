/*
 * Holds the coin and diamond balances, serialized under "coins" and "diamonds". Whenever a setter
 * actually changes a balance, it raises CoinsChanged or DiamondChanged with the manager, the
 * previous value and the new value.
 */
using System;

public class CurrencyManager {

    //--------------------------------------------------------------------------
    #region Private Members
    //--------------------------------------------------------------------------

    private int coins;
    private int diamonds;

    //--------------------------------------------------------------------------
    #endregion

    //--------------------------------------------------------------------------
    #region Point Properties
    //--------------------------------------------------------------------------

    [JsonSerializable("coins")]
    public int Coins {
        get {
            return this.coins;
        }
        set {
            // Assigning the current value raises nothing. Setting Coins from 100 to 150 raises
            // CoinsChanged(this, 100, 150); setting 150 again does nothing.
            if (this.coins != value) {
                int prevCoins = this.coins;
                // The field is updated before the event fires, so handlers reading Coins already
                // see the new value.
                this.coins = value;
                if (CoinsChanged != null) {
                    CoinsChanged (this, prevCoins, this.coins);
                }
            }
        }
    }

    [JsonSerializable("diamonds")]
    public int Diamonds {
        get {
            return this.diamonds;
        }
        set {
            if (this.diamonds != value) {
                int prevDiamonds = this.diamonds;
                // As with Coins, handlers read the new value through Diamonds, and the previous
                // one arrives as the second argument.
                this.diamonds = value;
                if (DiamondChanged != null) {
                    DiamondChanged (this, prevDiamonds, this.diamonds);
                }
            }
        }
    }

    //--------------------------------------------------------------------------
    #endregion

    //--------------------------------------------------------------------------
    #region Public Events
    //--------------------------------------------------------------------------

    public event Action<CurrencyManager, int, int> CoinsChanged;
    public event Action<CurrencyManager, int, int> DiamondChanged;

    //--------------------------------------------------------------------------
    #endregion

}
