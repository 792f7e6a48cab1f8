using UnityEngine;

/// <summary>
/// Shows the current character's rank and one medal for each mission claimed towards the next rank.
/// </summary>
public class RankBar : MonoBehaviour
{
    public UILabel rankLabel;
    public GameObject[] medals = new GameObject[0];

    public void UpdateBar(Game game)
    {
        Character character = game.Director.UserSettings.Characters.Current;
        // Ranks are stored from zero and shown from one.
        rankLabel.text = (character.GetRank(game.Director.rankDatabase) + 1).ToString();
        int progress = game.Director.UserSettings.Travel.RankProgress;
        for (int i = 0; i < medals.Length; i++)
        {
            medals[i].SetActive(i < progress);
        }
    }
}
