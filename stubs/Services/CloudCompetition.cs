// Stand-in for the game server's league and tournament record: the running period and its scores.
using System;
using System.Collections.Generic;

public class CloudCompetition
{
    public string Id { get; set; }
    public DateTime UtcEndTime { get; set; }

    /// <summary>
    /// Highest first.
    /// </summary>
    public List<CloudScore> Scores { get; set; }
}
