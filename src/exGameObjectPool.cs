/*
 * Keeps a fixed set of inactive instances of one prefab and hands them out as a stack. data holds
 * the free objects at indices 0 to idx, Request takes from the top and Return pushes back on top.
 * initData keeps the original instances so that Reset can mark every one free again. The generic
 * overloads also switch a T component on or off along with the object. Init must run before any
 * other call, since these arrays and idx are not serialized.
 */
using UnityEngine;
using System;

[Serializable]
public class exGameObjectPool
{
    public GameObject prefab;
    public int size;

    /// <summary>
    /// Index of the top free object: -1 means none are free, and size - 1 means all are.
    /// </summary>
    [NonSerialized]
    public int idx;

    [NonSerialized]
    public GameObject[] data;

    /// <summary>
    /// Does not change after Init; Reset rebuilds data from it.
    /// </summary>
    [NonSerialized]
    public GameObject[] initData;

    public void Init()
    {
        Init(prefab, size);
    }

    public void Init(GameObject _prefab, int _size)
    {
        prefab = _prefab;
        size = _size;
        initData = new GameObject[size];
        data = new GameObject[size];

        if(prefab != null)
        {
            for(int i = 0; i < size; ++i)
            {
                GameObject go = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                go.SetActive(false);
                initData[i] = go;
                data[i] = initData[i];
            }
        }

        // Example: size 4 gives idx 3, so four Requests succeed before idx reaches -1.
        idx = size - 1;
    }

    public void Reset()
    {
        for(int i = 0; i < size; ++i)
        {
            GameObject go = initData[i];
            data[i] = go;
            go.SetActive(false);
        }

        idx = size - 1;
    }

    /// <summary>
    /// Same as Reset, but it also disables the T component on each object, so every pooled object
    /// needs one.
    /// </summary>
    public void Reset<T>() where T : MonoBehaviour
    {
        for(int i = 0; i < size; ++i)
        {
            GameObject go = initData[i];
            data[i] = go;
            go.SetActive(false);
            go.GetComponent<T>().enabled = false;
        }

        idx = size - 1;
    }

    /// <summary>
    /// Takes data[idx], activates it and lowers idx. When nothing is free it logs an error and
    /// returns null.
    /// </summary>
    public GameObject Request()
    {
        if(idx < 0)
        {
            Debug.LogError("Error: the pool do not have enough free item.");
            return null;
        }

        GameObject go = data[idx];
        if(go != null)
        {
            go.SetActive(true);
        }
        idx -= 1;

        return go;
    }

    public GameObject Request(Vector2 _pos)
    {
        var go = Request();
        if(go == null) return null;
        // Sets only x and y; the object keeps its own z.
        go.transform.position = new Vector3(_pos.x, _pos.y, go.transform.position.z);
        return go;
    }

    public GameObject Request(Vector3 _pos, Quaternion _rot)
    {
        var go = Request();
        if(go == null) return null;
        go.transform.position = _pos;
        go.transform.rotation = _rot;
        return go;
    }

    /// <summary>
    /// Enables the T component after the object is activated. If the pool is empty, it returns
    /// null.
    /// </summary>
    public T Request<T>() where T : MonoBehaviour
    {
        GameObject go = Request();
        if(go)
        {
            T comp = go.GetComponent<T>();
            comp.enabled = true;
            return comp;
        }

        return null;
    }

    public T Request<T>(Vector2 _pos) where T : MonoBehaviour
    {
        GameObject go = Request(_pos);
        if(go)
        {
            T comp = go.GetComponent<T>();
            comp.enabled = true;
            return comp;
        }

        return null;
    }

    public T Request<T>(Vector3 _pos, Quaternion _rot) where T : MonoBehaviour
    {
        GameObject go = Request(_pos, _rot);
        if(go)
        {
            T comp = go.GetComponent<T>();
            comp.enabled = true;
            return comp;
        }

        return null;
    }

    /// <summary>
    /// Raises idx and then stores the object there. Returns must not outnumber earlier Requests,
    /// because each surplus Return moves idx past size - 1, outside the array.
    /// </summary>
    public void Return(GameObject _go)
    {
        idx += 1;
        _go.SetActive(false);
        data[idx] = _go;
    }

    public void Return<T>(T _comp) where T : MonoBehaviour
    {
        idx += 1;
        var go = _comp.gameObject;
        _comp.enabled = false;
        go.SetActive(false);
        data[idx] = go;
    }
}
