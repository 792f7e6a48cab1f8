/*
 * Keeps the player's boost entities and finds them by shop item type or picks a random unactivated
 * one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoostManager : EntityManager<BoostDefinition, Boost>
{
    /// <summary>
    /// The list is serialized under the "entities" key as a Boost container.
    /// </summary>
    [JsonSerializable("entities", JsonOption.Container, typeof(Boost))]
    public override List<Boost> Entities
    {
        get { return this.entities; }
        set { this.entities = value; }
    }

    public void AddAmountFromShopItemType(ShopItemType shopItemType, int amount)
    {
        // Only the first boost with a matching type changes. It is activated only when the new
        // amount is positive, and it is never deactivated here.
        foreach (Boost boost in this.Entities) {
            if (boost.Definition.shopItemType == shopItemType) {
                boost.Amount += amount;

                if (boost.Amount > 0) {
                    boost.IsActivated = true;
                }

                break;
            }
        }
    }

    public Boost FindUnActivatedRandomBoost()
    {
        var boosts = new List<Boost> ();

        for (int i = 0; i < this.entities.Count; i++) {
            if (!this.entities [i].IsActivated) {
                boosts.Add (this.entities [i]);
            }
        }

        if (boosts.Count == 0) {
            return null;
        }

        // The integer overload of Random.Range excludes the upper bound, so each index from 0 to
        // Count-1 is equally likely.
        return boosts [UnityEngine.Random.Range (0, boosts.Count)];
    }

    public int GetAmountFromShopItem(ShopItemType shopItemType)
    {
        foreach (Boost boost in this.Entities) {
            if (boost.Definition.shopItemType == shopItemType) {
                return boost.Amount;
            }
        }

        // Returns 0 when no owned boost has this type.
        return 0;
    }
}
