using UnityEngine;

/// <summary>
/// Holds a prefab and creates one instance of it as a child, either in Start or on the first
/// GetInstance call; the instance is cached.
/// </summary>
public class Instantiator2 : MonoBehaviour
{
    public GameObject prefab;

    private GameObject instance;

    /// <summary>
    /// When set before Start, the instance is only created by GetInstance.
    /// </summary>
    public bool DisableAutomaticInstanceCreation { get; set; }

    public GameObject GetInstance()
    {
        if (instance == null)
        {
            GameObject source = GetPrefab();
            if (source == null)
            {
                return null;
            }
            instance = (GameObject)Instantiate(source);
            instance.name = source.name;
            instance.transform.parent = transform;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = Vector3.one;
            NGUITools.SetLayer(instance, gameObject.layer);
            PrefabInstanceCreated(instance);
        }
        return instance;
    }

    public T GetInstanceAs<T>() where T : Component
    {
        GameObject go = GetInstance();
        return go != null ? go.GetComponent<T>() : null;
    }

    protected virtual GameObject GetPrefab()
    {
        return prefab;
    }

    protected virtual void PrefabInstanceCreated(GameObject instance)
    {
    }

    private void Start()
    {
        if (!DisableAutomaticInstanceCreation)
        {
            GetInstance();
        }
    }
}
