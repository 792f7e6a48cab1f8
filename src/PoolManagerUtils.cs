/*
 * Static helpers that read and set a GameObject's active state through Unity's own properties.
 */
using UnityEngine;

public static class PoolManagerUtils
{
    internal static bool activeInHierarchy(GameObject obj)
    {
        return obj.activeInHierarchy;
    }

    internal static void SetActive(GameObject obj, bool state)
    {
        obj.SetActive(state);
    }
}
