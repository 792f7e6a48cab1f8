using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An owned character: its rank, the rank cap it has paid up to, and its outfits.
/// </summary>
public class Character : Entity<Character, CharacterDefinition>
{
    public Character()
    {
        this.ClaimedOutfits = new List<int>();
        this.BoughtOutfits = new List<int>();
    }

    [JsonSerializable("rank")]
    public int Rank { get; set; }

    /// <summary>
    /// The rank gate: past it, ranking on must be bought with UpgradeMaxRank.
    /// </summary>
    [JsonSerializable("maxRank")]
    public int MaxRank { get; set; }

    [JsonSerializable("outfit")]
    public int CurrentOutfitID { get; set; }

    /// <summary>
    /// IDs of the outfits whose rank unlock was claimed.
    /// </summary>
    [JsonSerializable("outfits", JsonOption.Container, typeof(int))]
    internal List<int> ClaimedOutfits { get; private set; }

    /// <summary>
    /// IDs of the outfits with a price that were bought.
    /// </summary>
    [JsonSerializable("boughtOutfits", JsonOption.Container, typeof(int))]
    internal List<int> BoughtOutfits { get; private set; }

    public bool IsRankMaxedOut { get; private set; }

    /// <summary>
    /// Set by the CharacterManager.
    /// </summary>
    internal RankDatabase RankDatabase { get; set; }

    public void ApplyOutfit()
    {
        CharacterDefinition.Outfit outfit = this.Definition.Outfits.Find(o => o.ID == this.CurrentOutfitID);
        if (outfit == null)
        {
            outfit = this.Definition.DefaultOutfit;
        }
        if (this.Definition.SkinModel != null && outfit != null)
        {
            this.Definition.SkinModel.ApplyOutfit(outfit);
        }
    }

    public void CheckForMaxedOut(RankDatabase rankDatabase)
    {
        int rank = this.GetRank(rankDatabase);
        this.IsRankMaxedOut = this.IsCharacterRankMaxedOutOverall(rank) || this.IsCharacterRankMaxedOut(rank);
    }

    /// <summary>
    /// Returns true only when the outfit was not claimed before.
    /// </summary>
    public bool ClaimOutfit(int outfitID)
    {
        if (this.ClaimedOutfits.Contains(outfitID))
        {
            return false;
        }
        this.ClaimedOutfits.Add(outfitID);
        return true;
    }

    /// <summary>
    /// Zero-based rank, at most the database's highest rank.
    /// </summary>
    public int GetRank(RankDatabase rankDatabase)
    {
        return Mathf.Clamp(this.Rank, 0, rankDatabase.MaxRank);
    }

    /// <summary>
    /// True at the rank gate, unless the highest rank is reached.
    /// </summary>
    public bool IsCharacterRankMaxedOut(int rank)
    {
        return rank >= this.MaxRank && !this.IsCharacterRankMaxedOutOverall(rank);
    }

    public bool IsCharacterRankMaxedOutOverall(int rank)
    {
        return rank >= this.RankDatabase.MaxRank;
    }

    public void UpgradeMaxRank(RankDatabase rankDatabase)
    {
        this.MaxRank = Mathf.Min(this.MaxRank + rankDatabase.GateSize, rankDatabase.MaxRank);
    }
}
