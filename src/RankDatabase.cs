using UnityEngine;

/// <summary>
/// Character ranks: the highest rank, and how many ranks each paid gate opens.
/// </summary>
public class RankDatabase : ScriptableObject
{
    public int MaxRank = 50;
    public int GateSize = 25;
}
