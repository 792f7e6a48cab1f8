using UnityEngine;

/// <summary>
/// Holds the view prefabs that View.Load looks up by name. The views it shows are its active
/// children, the last one on top.
/// </summary>
public class ViewManager : MonoBehaviour
{
    public View[] viewPrefabs = new View[0];

    public View GetViewPrefab(string name)
    {
        for (int i = 0; i < this.viewPrefabs.Length; i++)
        {
            if (this.viewPrefabs[i] != null && this.viewPrefabs[i].name == name)
            {
                return this.viewPrefabs[i];
            }
        }
        return null;
    }

    public View TopView
    {
        get
        {
            for (int i = this.transform.childCount - 1; i >= 0; i--)
            {
                Transform child = this.transform.GetChild(i);
                View view = child.GetComponent<View>();
                if (view != null && child.gameObject.activeSelf)
                {
                    return view;
                }
            }
            return null;
        }
    }
}
