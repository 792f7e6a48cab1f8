using UnityEngine;

/// <summary>
/// Button of a main-menu tab, with a badge that tells the tab wants attention.
/// </summary>
public class MainMenuTabButton : MonoBehaviour
{
    public GameObject badge;

    public bool BadgeVisible
    {
        get { return badge.activeSelf; }
        set { badge.SetActive(value); }
    }
}
