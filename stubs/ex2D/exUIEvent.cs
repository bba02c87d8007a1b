// Stand-in for the ex2D library: the event passed to UI listeners, and the fade event with a ratio.
public class exUIEvent
{
    public bool propagationStopped;

    public void StopPropagation()
    {
        propagationStopped = true;
    }
}

public class exUIRatioEvent : exUIEvent
{
    public float ratio;
}
