/*
 * Plain-object version of the same stack pool. Init creates size instances with new T(), Request
 * takes from the top of data, and Return pushes back on top. Reset puts the original instances
 * back without clearing them, so each object keeps whatever state it last had.
 */
using UnityEngine;
using System;

[Serializable]
public class exPool<T> where T : class, new()
{
    public int size;

    [NonSerialized]
    public int idx;

    [NonSerialized]
    public T[] data;

    [NonSerialized]
    public T[] initData;

    public void Init(int _size)
    {
        size = _size;
        initData = new T[size];
        data = new T[size];

        for(int i = 0; i < size; ++i)
        {
            initData[i] = new T();
            data[i] = initData[i];
        }

        idx = size - 1;
    }

    public void Reset()
    {
        for(int i = 0; i < size; ++i)
        {
            data[i] = initData[i];
        }

        idx = size - 1;
    }

    public T Request()
    {
        // With nothing free, it logs an error and returns null.
        if(idx < 0)
        {
            Debug.LogError("Error: the pool do not have enough free item.");
            return null;
        }

        var item = data[idx];
        idx -= 1;

        return item;
    }

    public void Return(T _item)
    {
        idx += 1;
        data[idx] = _item;
    }
}
