using System;

/// <summary>
/// A mission in progress. It listens to the game events while started and not complete.
/// </summary>
public class Mission
{
    private MissionDefinition definition;
    private int progress;

    public event Action<Mission> ProgressChanged;

    /// <summary>
    /// Kept when the definition is set to null, so a saved mission keeps its ID.
    /// </summary>
    [JsonSerializable("id")]
    public string ID { get; set; }

    [JsonSerializable("claimed")]
    public bool IsClaimed { get; set; }

    /// <summary>
    /// Bits of the powerup types picked up, for PickupAllPowerups.
    /// </summary>
    [JsonSerializable("powerups")]
    private int PowerupsPickedUp { get; set; }

    [JsonSerializable("progress")]
    private int SavedProgress
    {
        get { return this.progress; }
        set { this.progress = value; }
    }

    public MissionDefinition Definition
    {
        get { return this.definition; }
        set
        {
            this.definition = value;
            if (value != null)
            {
                this.ID = value.ID;
            }
        }
    }

    public bool IsComplete
    {
        get { return this.progress >= this.definition.Goal; }
    }

    /// <summary>
    /// Kept between 0 and the goal; ProgressChanged is raised on every change.
    /// </summary>
    public int Progress
    {
        get { return this.progress; }
        set
        {
            int newProgress = Math.Max(0, Math.Min(value, this.definition.Goal));
            if (newProgress != this.progress)
            {
                this.progress = newProgress;
                if (this.ProgressChanged != null)
                {
                    this.ProgressChanged(this);
                }
            }
        }
    }

    /// <summary>
    /// Completes the mission without raising ProgressChanged.
    /// </summary>
    public void CompleteSilently()
    {
        this.progress = this.definition.Goal;
    }

    public void Ended(MissionManager manager)
    {
        manager.EventManager.OnEvent -= this.HandleEvent;
    }

    /// <summary>
    /// A mission that does not count across sessions starts over with each run.
    /// </summary>
    public void GameStarted(Game game)
    {
        if (!this.definition.acrossSessions && !this.IsComplete)
        {
            this.PowerupsPickedUp = 0;
            this.Progress = 0;
        }
    }

    public void Started(MissionManager manager)
    {
        manager.EventManager.OnEvent -= this.HandleEvent;
        if (!this.IsComplete)
        {
            manager.EventManager.OnEvent += this.HandleEvent;
        }
    }

    private void HandleEvent(GameEventManager manager, GameEventType gameEvent, int amount, bool isAbsolute, string data)
    {
        if (gameEvent != this.definition.Objective || (!string.IsNullOrEmpty(this.definition.Data) && !string.Equals(this.definition.Data, data, StringComparison.OrdinalIgnoreCase)))
        {
            return;
        }
        if (gameEvent == GameEventType.PickupAllPowerups)
        {
            // Each pickup sends its powerup's bit; progress counts the different types picked up.
            this.PowerupsPickedUp |= amount;
            int types = 0;
            for (int bits = this.PowerupsPickedUp; bits != 0; bits >>= 1)
            {
                types += bits & 1;
            }
            this.Progress = types;
        }
        else if (isAbsolute || gameEvent == GameEventType.CoinsOwned || gameEvent == GameEventType.BucksOwned)
        {
            // The owned totals arrive as the new total.
            this.Progress = amount;
        }
        else
        {
            this.Progress = this.progress + amount;
        }
        if (this.IsComplete)
        {
            manager.OnEvent -= this.HandleEvent;
        }
    }
}
