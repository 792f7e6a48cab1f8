using UnityEngine;

/// <summary>
/// On a character skin: gamePivot sits under the object holding the skin's Animation, rootPivot is
/// the root of the skeleton whose parent holds the bones.
/// </summary>
public class AnimationAligner : MonoBehaviour
{
    public Transform gamePivot;
    public Transform rootPivot;
}
