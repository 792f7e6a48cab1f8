using System;
using System.Collections.Generic;

/// <summary>
/// Counts the runs played in a competition and pays each configured participation reward once,
/// when the run count reaches it.
/// </summary>
public class ParticipationRewardsManager
{

    private Func<List<ParticipationReward>> getRewards;

    [JsonSerializable("runs")]
    public int Runs { get; private set; }

    /// <summary>
    /// The rewards are read through getRewards at each run, so a configuration update applies at once.
    /// </summary>
    public void Initialize(Func<List<ParticipationReward>> getRewards)
    {
        this.getRewards = getRewards;
    }

    public void MarkRun()
    {
        this.Runs++;
        List<ParticipationReward> rewards = this.getRewards();
        CurrencyManager currency = GameDirector.StaticUserSettings.Currency;
        for (int i = 0; i < rewards.Count; i++)
        {
            if (rewards[i].Runs == this.Runs)
            {
                currency.Coins += rewards[i].Coins;
                currency.Diamonds += rewards[i].Bucks;
            }
        }
    }
}
