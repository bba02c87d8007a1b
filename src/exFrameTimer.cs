/*
 * Counts frames once Start is called and raises onTimesUp when the count reaches the target. Tick
 * must be called once per frame. Because this is a struct, each copy keeps its own counter, so
 * Tick has to be called on the stored field and not on a copy.
 */
using UnityEngine;

[System.Serializable]
public struct exFrameTimer
{
    public event System.Action onTimesUp;
    public event System.Action onStop;

    bool started;
    bool firstFrame;
    int frames;
    int counter;

    public void Start(int _frames)
    {
        started = true;
        firstFrame = false;
        counter = 0;
        frames = _frames;
    }

    public void Stop()
    {
        started = false;
        if(onStop != null)
        {
            onStop();
        }
    }

    public void Tick()
    {
        if(!started)
        {
            return;
        }

        //Skip the first frame
        if(!firstFrame)
        {
            firstFrame = true;
            return;
        }

        counter += 1;

        if(TimesUp())
        {
            if(onTimesUp != null)
            {
                onTimesUp();
            }
            // onTimesUp runs first, then onStop, unless onTimesUp started the timer again.
            if(TimesUp())
            {
                Stop();
            }
        }
    }

    public bool TimesUp()
    {
        return counter >= frames;
    }
}
