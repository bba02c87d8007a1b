// Stand-in for the ex2D library: a clipping rectangle keeps the list of objects it clips.
using System.Collections.Generic;
using UnityEngine;

public class exClipping : MonoBehaviour
{
    public float width;
    public float height;

    [System.NonSerialized] public List<GameObject> objects = new List<GameObject>();

    public void Add(GameObject _go)
    {
        if (objects == null)
            objects = new List<GameObject>();
        if (_go != null && !objects.Contains(_go))
            objects.Add(_go);
    }

    public void Remove(GameObject _go)
    {
        if (objects != null)
            objects.Remove(_go);
    }
}
