/*
 * Keeps a ring of size preallocated T objects. Request hands them out in turn and wraps, returning
 * reused instances without clearing them, so callers must reset any state they rely on. Init must
 * run with a positive size before Request.
 */
using UnityEngine;

[System.Serializable]
public class exAutoPool<T> where T : class, new()
{
    public int size;

    [System.NonSerialized]
    public int idx;
    [System.NonSerialized]
    public T[] data;

    public void Init(int _size)
    {
        size = _size;
        data = new T[size];
        for (int i = 0; i < size; ++i)
        {
            data[i] = new T();
        }
        idx = 0;
    }

    public void Reset()
    {
        idx = 0;
    }

    public T Request()
    {
        if (idx >= size) idx = 0;
        T obj = data[idx];
        idx++;
        return obj;
    }

}
