using System;

/// <summary>
/// A mission: reach Goal of the Objective event, optionally only for events whose data is Data.
/// Order 0 is never picked automatically; lower orders are picked first.
/// </summary>
[Serializable]
public class MissionDefinition
{
    public string ID;
    public GameEventType Objective;
    public int Goal;
    public string Data;
    public int Order;
    public int Reward;

    /// <summary>
    /// False when progress starts over at each run.
    /// </summary>
    public bool acrossSessions;

    /// <summary>
    /// Missions that move the player's progression on (level-ups and purchases).
    /// </summary>
    public bool IsLevelUpMission
    {
        get
        {
            switch (this.Objective)
            {
                case GameEventType.LevelUpBoard:
                case GameEventType.LevelUpCharacter:
                case GameEventType.LevelUpPowerup:
                case GameEventType.LevelUpSpecificPowerup:
                case GameEventType.BuyBoard:
                case GameEventType.BuyCharacter:
                case GameEventType.BuyTheme:
                    return true;
            }
            return false;
        }
    }
}
