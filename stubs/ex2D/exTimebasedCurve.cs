// Stand-in for the ex2D library: a curve played over time; Step() gives the ratio 0..1.
using System;
using UnityEngine;

[Serializable]
public class exTimebasedCurveInfo
{
    /// Duration in seconds.
    public float length = 0.3f;
    /// A looping curve starts over after each length and never times up.
    public bool loop;
}

[Serializable]
public class exTimebasedCurve
{
    public exTimebasedCurveInfo data = new exTimebasedCurveInfo();
    public float speed = 1f;

    [NonSerialized] float time;
    [NonSerialized] bool forward = true;

    /// Starts from the beginning (or the end when playing backward); a start time >= 0 starts there.
    public void Start(bool _forward = true, float _startTime = -1f)
    {
        forward = _forward;
        if (_startTime >= 0f)
            time = _startTime;
        else
            time = _forward ? 0f : Length();
    }

    /// Advances by the frame time and returns the ratio of the curve (0..1).
    public float Step()
    {
        time += (forward ? 1f : -1f) * Time.deltaTime * speed;
        float len = Length();
        if (len <= 0f)
            return forward ? 1f : 0f;
        if (data != null && data.loop) {
            float t = time % len;
            if (t < 0f)
                t += len;
            return t / len;
        }
        if (time > len)
            time = len;
        if (time < 0f)
            time = 0f;
        return time / len;
    }

    public bool IsTimeUp()
    {
        if (data != null && data.loop)
            return false;
        return forward ? time >= Length() : time <= 0f;
    }

    float Length()
    {
        return data != null ? data.length : 0f;
    }
}
