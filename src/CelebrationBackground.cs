using UnityEngine;

/// <summary>
/// Background of the celebration views; shows the "tap to continue" hint where the view wants it.
/// </summary>
public class CelebrationBackground : MonoBehaviour
{
    public enum TabToContinueState
    {
        Left,
        Center
    }

    public GameObject tapToContinueLeft;
    public GameObject tapToContinueCenter;

    public void UpdateUI(TabToContinueState state)
    {
        tapToContinueLeft.SetActive(state == TabToContinueState.Left);
        tapToContinueCenter.SetActive(state == TabToContinueState.Center);
    }
}
