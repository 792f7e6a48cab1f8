/*
 * Data for one boost: its shop item type and its prefab.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BoostDefinition : EntityDefinition<BoostDefinition>
{
    public ShopItemType shopItemType;
    public GameObject Prefab;
}
