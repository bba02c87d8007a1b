// Stand-in for the ex2D library: a texture asset (an art placeholder known by its name).
using UnityEngine;

public class exTextureInfo : ScriptableObject
{
    public int width;
    public int height;
    public int rawWidth;
    public int rawHeight;
    public Texture2D texture;

    public exTextureInfo() { }
}
