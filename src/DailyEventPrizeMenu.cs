/*
 * Shows the graphics for one daily event prize. Every pivot in prizePivots is visited: the one
 * whose type matches the requested prize is switched on, and every other pivot is hidden. The
 * visible pivot's label gets either a long localized description or just the formatted amount. Its
 * sprite is set from the caller's icon name when one is given.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Controls the appearance of the chooser's prize.
/// </summary>
public class DailyEventPrizeMenu : MonoBehaviour
{
    #region Inspector

    // Mapping from prize types to gfx
    [Serializable]
    public class PrizePivot
    {
        /// <summary>
        /// UpdateUI activates a pivot only when this equals the requested prize type, so two
        /// entries with the same type would both be shown and filled.
        /// </summary>
        public DailyEventPrize prizeType;
        public GameObject pivot;
        /// <summary>
        /// Optional; when null, UpdateUI leaves this pivot's text alone.
        /// </summary>
        public UILabel amountLabel;
        /// <summary>
        /// Optional; when null, UpdateUI does not touch any sprite for this pivot.
        /// </summary>
        public UISprite icon;
    }

    public PrizePivot[] prizePivots;

    #endregion

    #region Public methods

    /// <summary>
    /// An icon that is null or empty leaves the current sprite unchanged. extraInfo is read only
    /// for Token prizes.
    /// </summary>
    public void UpdateUI(DailyEventPrize prizeType, int amount, string icon, string extraInfo, bool writeLongDescriptions = true)
    {
        for (int i = 0; i < prizePivots.Length; i++)
        {
            PrizePivot prizePivot = prizePivots[i];
            // A pivot is hidden whenever its type does not match, so this call also clears
            // whatever an earlier call showed.
            bool active = prizePivot.prizeType == prizeType;
            prizePivot.pivot.SetActive(active);

            if (active)
            {
                // Update label
                if (prizePivot.amountLabel != null)
                {
                    if (writeLongDescriptions)
                    {
                        // A prize type with no case below leaves the label's previous text in
                        // place.
                        switch (prizeType)
                        {
                            case DailyEventPrize.Coins:
                                prizePivot.amountLabel.text = Language.FormatNumber(amount) + " " + Language.Get("COINS");
                                break;
                            case DailyEventPrize.Bucks:
                                // The word is chosen by amount, for example 1 gives "1 " plus the
                                // BUCK text and 5 gives "5 " plus BUCK_PLURAL. Coins always use
                                // the plural COINS key.
                                prizePivot.amountLabel.text = Language.FormatNumber(amount) + " " + Language.Get(amount == 1 ? "BUCK" : "BUCK_PLURAL");
                                break;
                            case DailyEventPrize.GearBox:
                                prizePivot.amountLabel.text = string.Format("{0} x {1}", Language.Get("GEARBOX"), Language.FormatNumber(amount));
                                break;
                            case DailyEventPrize.SuperGearBox:
                                prizePivot.amountLabel.text = string.Format("{0} x {1}", Language.Get("SUPERBOX"), Language.FormatNumber(amount));
                                break;
                            case DailyEventPrize.FinalBlast:
                                prizePivot.amountLabel.text = string.Format("{0} x {1}", Language.Get("FINAL_BLAST"), Language.FormatNumber(amount));
                                break;
                            case DailyEventPrize.Headstart:
                                prizePivot.amountLabel.text = string.Format("{0} x {1}", Language.Get("HEAD_START"), Language.FormatNumber(amount));
                                break;
                            case DailyEventPrize.Shield:
                                prizePivot.amountLabel.text = string.Format("{0} x {1}", Language.Get("SHIELD"), Language.FormatNumber(amount));
                                break;
                            case DailyEventPrize.Token:
                                // The localized token format gets two arguments: the formatted
                                // amount and extraInfo, with null replaced by an empty string. The
                                // key is singular only when amount is exactly 1.
                                prizePivot.amountLabel.text = string.Format(Language.Get(amount == 1 ? "TOKEN_PRIZE_TEXT_SINGULAR" : "TOKEN_PRIZE_TEXT_PLURAL"), Language.FormatNumber(amount), extraInfo != null ? extraInfo : string.Empty);
                                break;
                        }
                    }
                    else
                    {
                        // The short form shows only the number, with no item name.
                        prizePivot.amountLabel.text = Language.FormatNumber(amount);
                    }
                }

                // Update icon
                if (prizePivot.icon != null && !string.IsNullOrEmpty(icon))
                {
                    prizePivot.icon.spriteName = icon;

                    // This single sprite name gets fixed dimensions.
                    if (icon == "profiles_ernie")
                    {
                        prizePivot.icon.width = 72;
                        prizePivot.icon.height = 125;
                    }
                    else
                    {
                        // Every other icon is sized from its sprite by MakePixelPerfect.
                        prizePivot.icon.MakePixelPerfect();
                    }
                }
            }
        }
    }

    #endregion
}
