using UnityEngine;

/// <summary>
/// Names the player just above the local player on the leaderboard, with the score to beat.
/// </summary>
public class ScoreBoardNextPlayerToBeat : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel scoreLabel;
    public GameObject picture;

    public void UpdateUI(CloudUser user, CloudScore score, FacebookClient facebookClient)
    {
        nameLabel.text = user.DisplayName;
        scoreLabel.text = Language.FormatNumber(score != null ? score.Score : 0);
        picture.SetActive(facebookClient.IsSessionValid && !string.IsNullOrEmpty(user.FacebookId));
    }
}
