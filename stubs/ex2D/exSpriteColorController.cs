// Stand-in for the ex2D library: tints a group of sprites at once, keeping each one's own color.
using System.Collections.Generic;
using UnityEngine;

public class exSpriteColorController : MonoBehaviour
{
    class Entry
    {
        public exSpriteBase sprite;
        public Color baseColor;
    }

    [System.NonSerialized] List<Entry> entries;
    Color color_ = Color.white;

    /// Each registered sprite shows its own color times this one (a fade sets the alpha).
    public Color color {
        get { return color_; }
        set {
            color_ = value;
            RemoveNullSprites();
            foreach (var e in entries)
                Apply(e);
        }
    }

    public void RegisterAllChildren()
    {
        RegisterColor(gameObject);
    }

    /// Registers every sprite and sprite font on the object and below it.
    public void RegisterColor(GameObject _go)
    {
        if (_go == null)
            return;
        if (entries == null)
            entries = new List<Entry>();
        foreach (var sp in _go.GetComponentsInChildren<exSpriteBase>(true)) {
            if (sp == null || entries.Exists(e => e.sprite == sp))
                continue;
            var entry = new Entry { sprite = sp, baseColor = sp.color };
            entries.Add(entry);
            Apply(entry);
        }
    }

    public void UnregisterColor(GameObject _go)
    {
        if (_go == null || entries == null)
            return;
        foreach (var sp in _go.GetComponentsInChildren<exSpriteBase>(true)) {
            int i = entries.FindIndex(e => e.sprite == sp);
            if (i < 0)
                continue;
            sp.color = entries[i].baseColor;
            entries.RemoveAt(i);
        }
    }

    public void RemoveNullSprites()
    {
        if (entries == null)
            entries = new List<Entry>();
        entries.RemoveAll(e => e.sprite == null);
    }

    void Apply(Entry _e)
    {
        var b = _e.baseColor;
        _e.sprite.color = new Color(b.r * color_.r, b.g * color_.g, b.b * color_.b, b.a * color_.a);
    }
}
