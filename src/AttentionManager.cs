/*
 * Records, for each attention group ID, the player's total run count at the moment the group was
 * last marked, and compares it with the group's configured run thresholds to decide whether to
 * prompt again. The dictionary is serialized under "attentionData", and MarkAttention saves user
 * settings immediately.
 */
using System.Collections.Generic;

public class AttentionManager
{
    [JsonSerializable("attentionData", JsonOption.Container, typeof(AttentionData))]
    private Dictionary<string, AttentionData> attentionData { get; set; }

    public AttentionManager()
    {
        attentionData = new Dictionary<string, AttentionData>();
    }

    /// <summary>
    /// Returns true when the total run count has reached the first threshold in list order that is
    /// above the recorded count. For example, with thresholds [3, 10] and a group marked at 5 runs,
    /// the result turns true once total runs reach 10. A group that was never marked counts as 0.
    /// The result is false for an unknown group or once every threshold is passed.
    /// </summary>
    public bool GroupNeedsAttention(Game game, string groupID)
    {
        AttentionGroup group = game.Director.ConfigurationManager.Config.AttentionGroups.GetFromID(groupID);

        if (group != null)
        {
            AttentionData data;
            int           totalRuns    = game.Director.UserSettings.Stats.TotalRuns;
            int           currentLevel = 0;

            if (attentionData.TryGetValue(groupID, out data))
            {
                currentLevel = data.Runs;
            }

            for (var i = 0; i < group.Runs.Count; ++i)
            {
                int level = group.Runs[i];
                if (currentLevel < level)
                {
                    return totalRuns >= level;
                }
            }
        }

        return false;
    }

    public void MarkAttention(Game game, string groupID)
    {
        AttentionData data;
        if (!attentionData.TryGetValue(groupID, out data))
        {
            data = new AttentionData();
            attentionData.Add(groupID, data);
        }

        data.Runs = game.Director.UserSettings.Stats.TotalRuns;
        game.SaveUserSettings();
    }

    public class AttentionData
    {
        [JsonSerializable("runs")]
        public int Runs { get; set; }
    }
}
