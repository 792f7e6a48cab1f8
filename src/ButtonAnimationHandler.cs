/*
 * Declares no fields or methods beyond those of MonoBehaviour.
 */
using UnityEngine;

public class ButtonAnimationHandler : MonoBehaviour
{
}
