// Stand-in for the ex2D library: a sprite is plain data (its picture, color, depth, size).
public class exSprite : exSpriteBase
{
    public exTextureInfo textureInfo;
}
