// Stand-in for the ex2D library: a scroll view keeps its content size and offset; Scroll sends onScroll.
using UnityEngine;

public class exUIScrollView : exUIControl
{
    public GameObject contentAnchor;
    public Vector2 contentSize;
    public Vector2 scrollOffset;

    public void Scroll(Vector2 _delta)
    {
        scrollOffset = new Vector2(scrollOffset.x + _delta.x, scrollOffset.y + _delta.y);
        Send("onScroll", new exUIEvent());
    }
}
