// Stand-in for the CoreUI framework: sized UI containers, scroll panels, tabs, texture quads and the UI event argument.
using System;
using UnityEngine;

namespace Solaris.CoreUI
{
    // The framework's namespace; its types are used from the global namespace.
    static class Namespace
    {
    }
}

public class UIEvent
{
}

public class UIContainer : MonoBehaviour
{
    public Vector2 size;
    public int depth;

    protected virtual void Awake()
    {
    }
}

// A panel whose content hangs under ScrollRoot; scrolling moves ScrollRoot.
public class UIScrollablePanelBase : UIContainer
{
    public Transform ScrollRoot;

    public Vector2 ContentSize { get; protected set; }

    protected override void Awake()
    {
        base.Awake();
        if (ScrollRoot == null)
        {
            ScrollRoot = new GameObject("ScrollRoot").transform;
            ScrollRoot.gameObject.layer = gameObject.layer;
            ScrollRoot.parent = transform;
            ScrollRoot.localPosition = Vector3.zero;
            ScrollRoot.localScale = Vector3.one;
        }
    }

    protected float actualScrollOffset
    {
        get { return ScrollRoot.localPosition.y; }
        set
        {
            Vector3 position = ScrollRoot.localPosition;
            position.y = value;
            ScrollRoot.localPosition = position;
        }
    }

    public void SetScroll(float offset)
    {
        actualScrollOffset = offset;
        Scrolling();
    }

    // Places ScrollRoot at scroll minus half the panel size.
    public void SetScroll(Vector2 scroll)
    {
        ScrollRoot.localPosition = new Vector3(scroll.x - size.x * 0.5f, scroll.y - size.y * 0.5f, ScrollRoot.localPosition.z);
        Scrolling();
    }

    public void SetTotalContentHeight(float height)
    {
        ContentSize = new Vector2(ContentSize.x, height);
    }

    // Called after every scroll change.
    protected virtual void Scrolling()
    {
    }
}

public class UIScrollableHorizontalPanelBase : UIScrollablePanelBase
{
    public void SetTotalContentSize(float width, float height)
    {
        ContentSize = new Vector2(width, height);
    }

    // The content size is the box around the containers under ScrollRoot.
    public void CalculateContentSize(bool includeInactive)
    {
        Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
        bool first = true;
        foreach (UIContainer container in ScrollRoot.GetComponentsInChildren<UIContainer>(includeInactive))
        {
            Bounds box = new Bounds(ScrollRoot.InverseTransformPoint(container.transform.position), container.size);
            if (first)
            {
                bounds = box;
                first = false;
            }
            else
            {
                bounds.Encapsulate(box);
            }
        }
        ContentSize = bounds.size;
    }
}

// A row of tab buttons; the tab buttons' UIButton calls TabClicked.
public class UITab : MonoBehaviour
{
    public GameObject[] tabs = new GameObject[0];
    int tabIndex;

    public event Action<int> TabIndexChanged;

    public int TabIndex
    {
        get { return tabIndex; }
    }

    // Raises TabIndexChanged when the index changes, or always when forced.
    public void SetTabIndex(int index, bool force)
    {
        if (index == tabIndex && !force)
        {
            return;
        }
        tabIndex = index;
        if (TabIndexChanged != null)
        {
            TabIndexChanged(index);
        }
    }

    void TabClicked(GameObject button)
    {
        SetTabIndex(Array.IndexOf(tabs, button), true);
    }
}

// A textured quad drawn by its renderer; color and texture are kept as data.
public class TextureQuad : MonoBehaviour
{
    public Color color = Color.white;
    public Texture texture;

    void Awake()
    {
        if (GetComponent<Renderer>() == null)
        {
            gameObject.AddComponent<MeshRenderer>();
        }
    }

    public void SetTexture(Texture texture)
    {
        this.texture = texture;
    }
}
