using UnityEngine;

/// <summary>
/// One row of a leaderboard: rank, name, score, the player's picture and the placement prize.
/// </summary>
public class MainMenuScoreBoardItem : MonoBehaviour
{
    public UILabel rankLabel;
    public UILabel nameLabel;
    public UILabel scoreLabel;
    public GameObject picture;
    /// <summary>
    /// Shown on the local player's row.
    /// </summary>
    public GameObject highlight;
    public GameObject prizePivot;
    public UILabel prizeLabel;
    public GameObject prizeCoinIcon;
    public GameObject prizeBucksIcon;

    /// <summary>
    /// A missing score counts as 0. The picture shows only when asked for, for players known to
    /// Facebook, while signed in to Facebook.
    /// </summary>
    public void Initialize(Game game, CloudUser user, CloudScore score, FacebookClient facebookClient, bool showPicture)
    {
        nameLabel.text = user.DisplayName;
        scoreLabel.text = Language.FormatNumber(score != null ? score.Score : 0);
        picture.SetActive(showPicture && facebookClient.IsSessionValid && !string.IsNullOrEmpty(user.FacebookId));
    }

    public void SetRank(int rank, bool highlight)
    {
        rankLabel.text = rank.ToString();
        this.highlight.SetActive(highlight);
    }

    /// <summary>
    /// Shows the coins or bucks the placement wins; a null prize hides it.
    /// </summary>
    public void UpdatePrizeUI(CompetitionPlacementPrize prize)
    {
        if (prize == null || (prize.Coins <= 0 && prize.Bucks <= 0))
        {
            HidePrizeUI();
            return;
        }
        bool coins = prize.Coins > 0;
        prizePivot.SetActive(true);
        prizeCoinIcon.SetActive(coins);
        prizeBucksIcon.SetActive(!coins);
        prizeLabel.text = Language.FormatNumber(coins ? prize.Coins : prize.Bucks);
    }

    public void HidePrizeUI()
    {
        prizePivot.SetActive(false);
    }
}
