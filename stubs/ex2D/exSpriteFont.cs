// Stand-in for the ex2D library: a text sprite; the host reads `text` of the visible ones.
public class exSpriteFont : exSpriteBase
{
    public string text = "";
}
