using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of equal items under a scroll panel's ScrollRoot, built from clones of one prefab that
/// are pooled and bound again on every refresh. Index 0 is the bottom row; rows grow upwards, so the
/// top shows the last index.
/// </summary>
public class VirtualScrollList
{
    public Action<GameObject, int> ElementCreated;
    public Action<GameObject, int> ElementDeleted;

    private UIScrollableHorizontalPanelBase panel;
    private GameObject itemPrefab;
    private int columns;
    private Vector2 itemSize;
    private List<GameObject> items = new List<GameObject>();
    private List<GameObject> pool = new List<GameObject>();

    /// <summary>
    /// The prefab needs a UIContainer giving the item size; columns items share a row.
    /// </summary>
    public void Initialize(UIScrollableHorizontalPanelBase panel, GameObject itemPrefab, int columns)
    {
        this.panel = panel;
        this.itemPrefab = itemPrefab;
        this.columns = Mathf.Max(1, columns);
        itemSize = itemPrefab.GetComponent<UIContainer>().size;
    }

    /// <summary>
    /// Unbinds every item and returns it to the pool.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (ElementDeleted != null)
            {
                ElementDeleted(items[i], i);
            }
            items[i].SetActive(false);
            pool.Add(items[i]);
        }
        items.Clear();
    }

    public void SetItemsCount(int count)
    {
        Clear();
        panel.SetTotalContentSize(columns * itemSize.x, Rows(count) * itemSize.y);
        for (int i = 0; i < count; i++)
        {
            GameObject item;
            if (pool.Count > 0)
            {
                item = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
            }
            else
            {
                item = (GameObject)UnityEngine.Object.Instantiate(itemPrefab);
                item.transform.parent = panel.ScrollRoot;
                item.transform.localRotation = Quaternion.identity;
                item.transform.localScale = Vector3.one;
            }
            item.transform.localPosition = new Vector3((i % columns - (columns - 1) * 0.5f) * itemSize.x, (i / columns + 0.5f) * itemSize.y, 0f);
            item.SetActive(true);
            items.Add(item);
            if (ElementCreated != null)
            {
                ElementCreated(item, i);
            }
        }
    }

    public void ScrollToTop()
    {
        panel.SetScroll(TopOffset());
    }

    /// <summary>
    /// Centres the row of the index, as far as the content allows.
    /// </summary>
    public void ScrollToIndex(int index)
    {
        float top = TopOffset();
        float offset = -(index / columns + 0.5f) * itemSize.y;
        panel.SetScroll(Mathf.Clamp(offset, top, Mathf.Max(top, -panel.size.y * 0.5f)));
    }

    private int Rows(int count)
    {
        return (count + columns - 1) / columns;
    }

    /// <summary>
    /// The ScrollRoot height that puts the top of the content at the top of the panel.
    /// </summary>
    private float TopOffset()
    {
        return panel.size.y * 0.5f - Rows(items.Count) * itemSize.y;
    }
}
