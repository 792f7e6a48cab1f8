using UnityEngine;

/// <summary>
/// Background of the celebration views; shows the "tap to continue" hint where the view wants it.
/// </summary>
public class CelebrationBackground : MonoBehaviour
{
    public enum TapToContinueState
    {
        Left,
        Center
    }

    public GameObject tapToContinueLeft;
    public GameObject tapToContinueCenter;

    public void UpdateUI(TapToContinueState state)
    {
        tapToContinueLeft.SetActive(state == TapToContinueState.Left);
        tapToContinueCenter.SetActive(state == TapToContinueState.Center);
    }
}
