// Stand-in for the ex2D library: a render layer, a component on a root object, keeping a list.
using System.Collections.Generic;
using UnityEngine;

public class exLayer : MonoBehaviour
{
    [System.NonSerialized] public List<GameObject> objects = new List<GameObject>();

    /// Keeps the object in the layer's list. An object with no parent is put under the layer's
    /// object, so it lives as long as the layer (the loading screen under the kept "mask" layer).
    public void Add(GameObject _go, bool _recursive = true)
    {
        if (_go == null)
            return;
        if (objects == null)
            objects = new List<GameObject>();
        if (!objects.Contains(_go))
            objects.Add(_go);
        if (_go.transform.parent == null && _go != gameObject)
            _go.transform.parent = transform;
    }

    public void Add(exSprite _sprite, bool _recursive = true)
    {
        if (_sprite != null)
            Add(_sprite.gameObject, _recursive);
    }
}
