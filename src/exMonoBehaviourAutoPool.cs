/*
 * Keeps a ring of component T taken from instances of one prefab, each created inactive with T
 * disabled. Request activates the next object, enables its T and wraps after the last. It does not
 * check whether the object is still in use. Reset disables and deactivates all of them and
 * rewinds. Init must run first, and the prefab must carry T.
 */
using UnityEngine;

[System.Serializable]
public class exMonoBehaviourAutoPool<T> where T : MonoBehaviour
{
	public GameObject prefab;
    public int size;

    [System.NonSerialized]
    public int idx;
    [System.NonSerialized]
    public T[] data;

    public void Init(GameObject _prefab, int _size)
    {
        prefab = _prefab;
        size = _size;
        data = new T[size];
        if (prefab != null)
        {
            for (int i = 0; i < size; ++i)
            {
                GameObject obj = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                // The prefab must have a T, or the next line dereferences null.
                T t = obj.GetComponent<T>();
                t.enabled = false;
                obj.SetActive(false);
                data[i] = t;
            }
        }
        idx = 0;
    }

    public void Reset()
    {
        for (int i = 0; i < size; ++i)
        {
            T t = data[i];
            t.enabled = false;
            t.gameObject.SetActive(false);
        }
        idx = 0;
    }

    public T Request()
    {
        if (idx >= size) idx = 0;
        T t = data[idx];
        // With no prefab, entries are null and are returned as null.
        if (t != null)
        {
            t.gameObject.SetActive(true);
            t.enabled = true;
        }
        idx++;
        return t;
    }

    public T Request(Vector2 _pos)
    {
        T t = Request();
        // Only x and y change, and the existing z is kept.
        t.transform.position = new Vector3(_pos.x, _pos.y, t.transform.position.z);
        return t;
    }

    public T Request(Vector3 _pos, Quaternion _rot)
    {
        T t = Request();
        t.transform.position = _pos;
        t.transform.rotation = _rot;
        return t;
    }
}
