// Stand-in for the ex2D library: the renderer on the camera; keeps the ordered list of layers.
using System.Collections.Generic;
using UnityEngine;

public class ex2DRenderer : MonoBehaviour
{
    static ex2DRenderer instance_;

    /// The renderer of the current scene (the last one that woke and is not destroyed).
    public static ex2DRenderer instance {
        get {
            if (instance_ == null) {
                var go = new GameObject("ex2DRenderer");
                instance_ = go.AddComponent<ex2DRenderer>();
            }
            return instance_;
        }
    }

    [System.NonSerialized] public List<exLayer> layerList = new List<exLayer>();

    void Awake()
    {
        instance_ = this;
    }

    public exLayer CreateLayer(string _name)
    {
        var go = new GameObject(_name);
        var layer = go.AddComponent<exLayer>();
        Layers().Add(layer);
        return layer;
    }

    public bool HasLayer(exLayer _layer)
    {
        return _layer != null && Layers().Contains(_layer);
    }

    public void InsertLayer(int _index, exLayer _layer)
    {
        var list = Layers();
        list.Insert(System.Math.Clamp(_index, 0, list.Count), _layer);
    }

    List<exLayer> Layers()
    {
        if (layerList == null)
            layerList = new List<exLayer>();
        layerList.RemoveAll(l => l == null);
        return layerList;
    }
}
