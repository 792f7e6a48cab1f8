using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A playable character: its skin, ability, price, outfits and, for a limited offer, the date the
/// offer ends.
/// </summary>
[Serializable]
public class CharacterDefinition : EntityDefinition<CharacterDefinition>, ITokenizable
{
    [Serializable]
    public class Outfit
    {
        public int ID;
        public string Name;
        public string Visual;
        public int MinimumRank;
        public int coinPrice;
        public int bucksPrice;

        public PriceDefinition Price
        {
            get { return new PriceDefinition { NormalCoinPrice = this.coinPrice, NormalBucksPrice = this.bucksPrice }; }
        }

        /// <summary>
        /// A free outfit is worn once its rank unlock is claimed; one with a price once it is bought.
        /// </summary>
        public bool CanBeEquipped(Character character, RankDatabase rankDatabase, Configuration configuration)
        {
            if (this.MinimumRank == 0)
            {
                return true;
            }
            return (this.coinPrice > 0 || this.bucksPrice > 0) ? character.BoughtOutfits.Contains(this.ID) : character.ClaimedOutfits.Contains(this.ID);
        }

        /// <summary>
        /// Outfits that need no rank can be tried on characters not bought yet.
        /// </summary>
        public bool CanTryOut(CharacterDefinition characterDefinition, Configuration configuration)
        {
            return this.MinimumRank == 0;
        }

        public Texture2D GetPreviewTexture()
        {
            return Resources.Load<Texture2D>("Outfits/" + this.Visual + "_thumb");
        }

        /// <summary>
        /// MinimumRank counts ranks as shown, from 1.
        /// </summary>
        public bool IsUnlocked(Character character, RankDatabase rankDatabase, Configuration configuration)
        {
            return character.GetRank(rankDatabase) + 1 >= this.MinimumRank;
        }
    }

    public string Name;
    public string SkinName;
    public SpecialAbility Ability;
    public string PartialIAPIdentifier;
    public List<Outfit> Outfits = new List<Outfit>();
    public int coinPrice;
    public int bucksPrice;
    public string tokenID;

    /// <summary>
    /// End of a limited offer as "yyyy-MM-dd HH:mm" UTC; empty when the offer does not end.
    /// </summary>
    public string expires;

    /// <summary>
    /// Skin instance made by CharacterDatabase.LoadSkins.
    /// </summary>
    public GamePlayerSkin SkinModel { get; set; }

    /// <summary>
    /// Prefab of the skin shown in the outfits list.
    /// </summary>
    public GameObject OutfitSkin { get; set; }

    public PriceDefinition Price
    {
        get
        {
            return new PriceDefinition
            {
                NormalCoinPrice = this.coinPrice,
                NormalBucksPrice = this.bucksPrice,
                IAP = this.PartialIAPIdentifier
            };
        }
    }

    public string TokenID
    {
        get { return this.tokenID; }
    }

    /// <summary>
    /// The outfit a character wears until another is chosen: the first that needs no rank.
    /// </summary>
    public Outfit DefaultOutfit
    {
        get
        {
            Outfit outfit = this.Outfits.Find(o => o.MinimumRank == 0);
            return (outfit == null && this.Outfits.Count > 0) ? this.Outfits[0] : outfit;
        }
    }

    public void ApplyDefaultOutfit(Configuration configuration)
    {
        Outfit outfit = this.DefaultOutfit;
        if (this.SkinModel != null && outfit != null)
        {
            this.SkinModel.ApplyOutfit(outfit);
        }
    }

    /// <summary>
    /// True while a limited offer for this character is running.
    /// </summary>
    public bool CanExpire(Configuration configuration)
    {
        return !string.IsNullOrEmpty(this.expires) && this.GetTimeToExpire(configuration) > TimeSpan.Zero;
    }

    public TimeSpan GetTimeToExpire(Configuration configuration)
    {
        DateTime end = DateTime.ParseExact(this.expires, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        return end - DateTime.UtcNow;
    }
}
