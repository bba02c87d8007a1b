// Stand-in for the ex2D library: the ease functions that src uses (t from 0 to 1).
using System;

public static class exEase
{
    public static float ExpoIn(float _t)
    {
        return _t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * (_t - 1.0));
    }

    public static float ExpoOut(float _t)
    {
        return _t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * _t);
    }

    public static float BackOut(float _t, float _overshoot)
    {
        float t = _t - 1f;
        return t * t * ((_overshoot + 1f) * t + _overshoot) + 1f;
    }
}
