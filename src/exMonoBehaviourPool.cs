/*
 * Works as the same stack pool as exGameObjectPool, but stores each instance's T component.
 * Request and Return therefore switch the component's enabled flag together with its object's
 * active state. data holds the free components at indices 0 to idx, and initData keeps the
 * originals for Reset. Init must run first.
 */
using UnityEngine;
using System;

[Serializable]
public class exMonoBehaviourPool<T> where T : MonoBehaviour
{
    public GameObject prefab;
    public int size;

    [NonSerialized]
    public int idx;

    [NonSerialized]
    public T[] data;

    [NonSerialized]
    public T[] initData;

    public void Init(GameObject _prefab, int _size)
    {
        prefab = _prefab;
        size = _size;
        initData = new T[size];
        data = new T[size];

        if(prefab != null)
        {
            for(int i = 0; i < size; ++i)
            {
                GameObject go = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                // Each prefab instance needs a T on its root object, since the next line uses the
                // component straight away.
                T comp = go.GetComponent<T>();
                comp.enabled = false;
                go.SetActive(false);
                initData[i] = comp;
                data[i] = initData[i];
            }
        }

        idx = size - 1;
    }

    public void Reset()
    {
        for(int i = 0; i < size; ++i)
        {
            var comp = initData[i];
            data[i] = comp;
            comp.enabled = false;
            comp.gameObject.SetActive(false);
        }

        idx = size - 1;
    }

    public T Request()
    {
        if(idx < 0)
        {
            Debug.LogError("Error: the pool do not have enough free item.");
            return null;
        }

        var comp = data[idx];
        // Activates the object before enabling the component; Return does the reverse.
        if(comp != null)
        {
            comp.gameObject.SetActive(true);
            comp.enabled = true;
        }
        idx -= 1;

        return comp;
    }

    public T Request(Vector2 _pos)
    {
        var comp = Request();
        if(comp == null) return null;
        // Sets only x and y; z stays as it was.
        comp.transform.position = new Vector3(_pos.x, _pos.y, comp.transform.position.z);
        return comp;
    }

    public T Request(Vector3 _pos, Quaternion _rot)
    {
        var comp = Request();
        if(comp == null) return null;
        comp.transform.position = _pos;
        comp.transform.rotation = _rot;
        return comp;
    }

    /// <summary>
    /// Returns must not outnumber Requests: idx rises before the write, so a surplus Return goes
    /// past size - 1.
    /// </summary>
    public void Return(T _comp)
    {
        idx += 1;
        _comp.enabled = false;
        _comp.gameObject.SetActive(false);
        data[idx] = _comp;
    }
}
