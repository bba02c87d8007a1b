// Stand-in for the ex2D library: a progress bar holds its progress and its bar sprite.
public class exUIProgressBar : exUIControl
{
    public exSprite bar;
    public float progress;
}
