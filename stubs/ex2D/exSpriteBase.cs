// Stand-in for the ex2D library: what every sprite and sprite font shares.
using UnityEngine;

public enum Anchor
{
    TopLeft, TopCenter, TopRight,
    MidLeft, MidCenter, MidRight,
    BotLeft, BotCenter, BotRight,
}

public class exSpriteBase : MonoBehaviour
{
    public Color color = Color.white;
    public float depth;
    public Anchor anchor = Anchor.MidCenter;
    public float width;
    public float height;
}
