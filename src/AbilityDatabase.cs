using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The boost behaviours that special abilities add to a run, optionally only for one outfit.
/// </summary>
public class AbilityDatabase : ScriptableObject
{
    [Serializable]
    public class AbilityBoost
    {
        public SpecialAbility ability;

        /// <summary>
        /// -1 for every outfit.
        /// </summary>
        public int outfitID = -1;
        public GameObject prefab;
    }

    public List<AbilityBoost> boosts = new List<AbilityBoost>();

    /// <summary>
    /// A new instance of the ability's boost, preferring the outfit's own; null when the ability
    /// has none.
    /// </summary>
    public BoostBehaviour GetAbilityBoost(SpecialAbility ability, int outfitID)
    {
        AbilityBoost boost = this.boosts.Find(b => b.ability == ability && b.outfitID == outfitID);
        if (boost == null)
        {
            boost = this.boosts.Find(b => b.ability == ability && b.outfitID < 0);
        }
        return boost != null ? ((GameObject)Instantiate(boost.prefab)).GetComponent<BoostBehaviour>() : null;
    }
}
