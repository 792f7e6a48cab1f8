// Stand-in for the analytics SDK: every logged event is recorded as a string in Events.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Analytics
{
    public Analytics(Game game)
    {
        this.Events = new List<string>();
    }

    /// <summary>
    /// One entry per call, e.g. "CharacterPurchased(Theo)".
    /// </summary>
    public List<string> Events { get; private set; }

    public void LogUserRegistered(bool isNewUser, FacebookUser user)
    {
        Record("UserRegistered", isNewUser, user != null ? user.Id : null);
    }

    public void LogBoardPurchased(string boardName, string boardType, string boardClass)
    {
        Record("BoardPurchased", boardName, boardType, boardClass);
    }

    public void LogBoardUpgrade(string boardName, string boardType, string boardClass, int level)
    {
        Record("BoardUpgrade", boardName, boardType, boardClass, level);
    }

    public void LogCoinsConvertedFromBucks(int coins, int bucks)
    {
        Record("CoinsConvertedFromBucks", coins, bucks);
    }

    public void LogPowerupUpgrade(string powerup, int level)
    {
        Record("PowerupUpgrade", powerup, level);
    }

    public void LogContinueUsed(ContinueView.ContinueType continueType)
    {
        Record("ContinueUsed", continueType);
    }

    public void LogRunCompleted(string moduleId, Vector2 deathPosition, float distance, int score, float timePlayed, int coins, GameSession.GameDeathType deathType)
    {
        Record("RunCompleted", moduleId, deathPosition.x, deathPosition.y, distance, score, timePlayed, coins, deathType);
    }

    public void LogSpinWheelPurchased(string boardCategory)
    {
        Record("SpinWheelPurchased", boardCategory);
    }

    public void LogCharacterPurchased(string characterName)
    {
        Record("CharacterPurchased", characterName);
    }

    public void LogCharacterRankUp(string characterName, int rank)
    {
        Record("CharacterRankUp", characterName, rank);
    }

    private void Record(string name, params object[] values)
    {
        string[] texts = new string[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            texts[i] = System.Convert.ToString(values[i], CultureInfo.InvariantCulture);
        }
        Events.Add(name + "(" + string.Join(", ", texts) + ")");
    }
}
