// Stand-in for the ex2D library: a text sprite; the host reads `text` of the visible ones.
public class exSpriteFont : exSpriteBase
{
    public string text = "";

    /// True when the font is enabled and its object is active in the hierarchy.
    public bool visible {
        get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
    }
}
