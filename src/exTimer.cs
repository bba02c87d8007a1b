using UnityEngine;

/// <summary>
/// Struct, so a copy holds separate state. Call Tick on the stored field, not on a copy.
/// </summary>
[System.Serializable]
public struct exTimer
{
    public event System.Action onTimesUp;
    public event System.Action onStop;

    bool started;
    bool firstFrame;
    float duration;
    float counter;

    /// <summary>
    /// Duration is in seconds and is compared against summed Time.deltaTime.
    /// </summary>
    public void Start(float _duration)
    {
        started = true;
        firstFrame = false;
        counter = 0;
        duration = _duration;
    }

    /// <summary>
    /// Raises onStop even when the timer was not running.
    /// </summary>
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

        //Avoid Time.deltaTime spike on the first frame
        if(!firstFrame)
        {
            firstFrame = true;
            return;
        }

        counter += Time.deltaTime;
        if(TimesUp())
        {
            if(onTimesUp != null)
            {
                onTimesUp();
            }
            // Stop also raises onStop, so onTimesUp is followed by onStop, unless onTimesUp
            // started the timer again.
            if(TimesUp())
            {
                Stop();
            }
        }
    }

    public bool TimesUp()
    {
        return counter >= duration;
    }
}
