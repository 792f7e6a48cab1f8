/*
 * Holds one shared SpawnPoolsDict, created when the class is first used.
 */
using UnityEngine;

public static class PoolManager
{
    public readonly static SpawnPoolsDict Pools = new SpawnPoolsDict();
}
