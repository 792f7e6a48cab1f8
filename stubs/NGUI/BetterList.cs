// Stand-in for NGUI's BetterList: a growable array whose buffer and size are public.
using System;
using System.Collections;
using System.Collections.Generic;

public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer;
    public int size;

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public void Add(T item)
    {
        if (buffer == null || size == buffer.Length)
        {
            Array.Resize(ref buffer, Math.Max(32, size * 2));
        }
        buffer[size++] = item;
    }

    public void Push(T item)
    {
        Add(item);
    }

    // Removes and returns the last item.
    public T Pop()
    {
        // A null buffer or a size of zero is not checked here and throws, while NGUI's BetterList
        // returns default(T) when it is empty.
        T item = buffer[--size];
        buffer[size] = default(T);
        return item;
    }

    public bool Remove(T item)
    {
        int index = buffer != null ? Array.IndexOf(buffer, item, 0, size) : -1;
        if (index < 0)
        {
            return false;
        }
        RemoveAt(index);
        return true;
    }

    public void RemoveAt(int index)
    {
        size--;
        Array.Copy(buffer, index + 1, buffer, index, size - index);
        buffer[size] = default(T);
    }

    public void Clear()
    {
        size = 0;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; i++)
        {
            yield return buffer[i];
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
