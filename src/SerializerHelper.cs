using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cursor over an element's floats: a trait and then its helpers load their values in order, and
/// the editor saves them by appending.
/// </summary>
public class SerializerHelper
{
    private List<float> floats;
    private int index;

    public void SetLists(List<float> floats)
    {
        this.floats = floats;
    }

    public void BeginLoad()
    {
        this.index = 0;
    }

    public int LoadInt()
    {
        return (int)this.Read();
    }

    /// <summary>
    /// Six floats: the centre, then the size.
    /// </summary>
    public Bounds LoadBounds()
    {
        Vector3 center = new Vector3(this.Read(), this.Read(), this.Read());
        Vector3 size = new Vector3(this.Read(), this.Read(), this.Read());
        return new Bounds(center, size);
    }

    public void Save(int value)
    {
        this.floats.Add(value);
    }

    public void Save(ref Bounds bounds)
    {
        Vector3 center = bounds.center;
        Vector3 size = bounds.size;
        this.floats.Add(center.x);
        this.floats.Add(center.y);
        this.floats.Add(center.z);
        this.floats.Add(size.x);
        this.floats.Add(size.y);
        this.floats.Add(size.z);
    }

    private float Read()
    {
        return this.floats[this.index++];
    }
}
