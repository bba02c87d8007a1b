/*
 * Keeps a ring of GameObjects instantiated inactive from one prefab. Request activates the next
 * one in turn and wraps, with no check for whether it is still in use, so the oldest object is
 * reused. Overloads also set position and rotation. The generic ones fetch component T and switch
 * its enabled flag so a reused component gets OnDisable and OnEnable again. Reset deactivates
 * every object and rewinds the ring, and Reset<T> also disables T so the next Request<T>
 * re-enables it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class exGameObjectAutoPool
{
	public GameObject prefab;
    public int size;

    [System.NonSerialized]
    public int idx;
    [System.NonSerialized]
    public GameObject[] data;

    public void Init()
    {
        // Uses the prefab and size set in the inspector.
        Init(prefab, size);
    }

    public void Init(GameObject _prefab, int _size)
    {
        prefab = _prefab;
        size = _size;
        data = new GameObject[size];
        // Without a prefab the array stays filled with nulls, and Request returns null.
        if (prefab != null)
        {
            for (int i = 0; i < size; ++i)
            {
                GameObject obj = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                obj.SetActive(false);
                data[i] = obj;
            }
        }
        idx = 0;
    }

    public void Reset()
    {
        for (int i = 0; i < size; ++i)
        {
            data[i].SetActive(false);
        }
        idx = 0;
    }

    public void Reset<T>() where T : MonoBehaviour
    {
        for (int i = 0; i < size; ++i)
        {
            GameObject obj = data[i];
            obj.SetActive(false);
            // Disabling T here means the next Request<T> enables it fresh without first switching
            // it off.
            obj.GetComponent<T>().enabled = false;
        }
        idx = 0;
    }

    public GameObject Request()
    {
        if (idx >= size) idx = 0;
        GameObject obj = data[idx];

        // Activating a null entry is skipped, but the index still advances.
        if (obj != null) obj.SetActive(true);
        idx++;
        return obj;
    }

    public GameObject Request(Vector2 _pos)
    {
        GameObject obj = Request();
        // Only x and y are set, and z is kept: an object at z -1 requested at (3, 4) ends at (3,
        // 4, -1).
        obj.transform.position = new Vector3(_pos.x, _pos.y, obj.transform.position.z);
        return obj;
    }

    public GameObject Request(Vector3 _pos, Quaternion _rot)
    {
        GameObject obj = Request();
        obj.transform.position = _pos;
        obj.transform.rotation = _rot;
        return obj;
    }

    public T Request<T>() where T : MonoBehaviour
    {
        var go = Request();
        // Unity's bool conversion is false for null or destroyed objects.
        if (go)
        {
            T t = go.GetComponent<T>();
            // A component that is still enabled is reused: turning it off and on again makes Unity
            // call OnDisable and OnEnable. A disabled one is simply enabled.
            if (t.enabled)
            {
                t.enabled = false;
                go.SetActive(true);
            }
            t.enabled = true;
            return t;
        }
        return null;
    }

    public T Request<T>(Vector2 _pos) where T : MonoBehaviour
    {
        var go = Request(_pos);
        if (go)
        {
            T t = go.GetComponent<T>();
            if (t.enabled)
            {
                t.enabled = false;
                go.SetActive(true);
            }
            t.enabled = true;
            return t;
        }
        return null;
    }

    public T Request<T>(Vector3 _pos, Quaternion _rot) where T : MonoBehaviour
    {
        var go = Request(_pos, _rot);
        if (go)
        {
            T t = go.GetComponent<T>();
            if(t.enabled)
            {
                t.enabled = false;
                go.SetActive(true);
            }
            t.enabled = true;
            return t;
        }
        return null;
    }
}
