/*
 * Pays a share reward at most once per Refresh. Initialize must run first, because DidShare
 * credits the stored game's currency. Refresh must run before either click handler, because those
 * handlers call the share routine that Refresh stores. Each click runs the returned coroutine on
 * FiberCtrl.Pool, and the routine reports back through DidShare.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Share button of the celebration views: shares through the view's share routine and pays the
/// shown reward once, the first time a share goes through after Refresh.
/// </summary>
public class ShareButton : MonoBehaviour
{
    public UILabel rewardLabel;
    public GameObject rewardPivot;
    public GameObject coinIcon;
    public GameObject bucksIcon;
    public GameObject twitterButton;

    private Game game;
    private int reward;
    private bool rewardInCoins;
    private bool rewarded;
    /// <summary>
    /// Takes the service and the DidShare callback, and returns the coroutine that performs the
    /// share.
    /// </summary>
    private Func<SocialSharingHelper.ServiceType, Action<bool>, IEnumerator> share;

    public void Initialize(Game game)
    {
        this.game = game;
    }

    public void Refresh(int reward, bool rewardInCoins, Func<SocialSharingHelper.ServiceType, Action<bool>, IEnumerator> share, bool allowTwitter)
    {
        this.reward = reward;
        this.rewardInCoins = rewardInCoins;
        this.share = share;
        // Clearing the flag lets the next successful share pay the new reward.
        rewarded = false;
        // A zero reward hides the reward display, but DidShare still sets the flag and saves.
        rewardPivot.SetActive(reward > 0);
        rewardLabel.text = string.Format("+{0}", Language.FormatNumber(reward));
        coinIcon.SetActive(rewardInCoins);
        bucksIcon.SetActive(!rewardInCoins);
        twitterButton.SetActive(allowTwitter);
    }

    public void ShareFacebookClicked()
    {
        FiberCtrl.Pool.Run(share(SocialSharingHelper.ServiceType.Facebook, DidShare));
    }

    public void ShareTwitterClicked()
    {
        FiberCtrl.Pool.Run(share(SocialSharingHelper.ServiceType.Twitter, DidShare));
    }

    private void DidShare(bool didShare)
    {
        // A failed share changes nothing, and any success after the first pays nothing.
        if (didShare && !rewarded)
        {
            rewarded = true;
            if (rewardInCoins)
            {
                game.Director.UserSettings.Currency.Coins += reward;
            }
            else
            {
                // Non-coin rewards go to Diamonds, shown with the bucks icon.
                game.Director.UserSettings.Currency.Diamonds += reward;
            }
            game.SaveUserSettings();
            rewardPivot.SetActive(false);
        }
    }
}
