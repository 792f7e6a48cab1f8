using UnityEngine;

/// <summary>
/// An outfit prop prefab (e.g. a helmet); BoneAttach names the bone of the skin it is attached to.
/// </summary>
public class OutfitProp : MonoBehaviour
{
    public string BoneAttach;
}
