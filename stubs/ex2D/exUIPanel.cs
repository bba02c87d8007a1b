// Stand-in for the ex2D library: a panel; the panel state machine (fsm.UIState) makes it fade.
public class exUIPanel : exUIControl
{
    public void StartFade(bool _in)
    {
        Send(_in ? "onStartFadeIn" : "onStartFadeOut", new exUIEvent());
    }

    public void Fade(bool _in, float _ratio)
    {
        Send(_in ? "onFadeIn" : "onFadeOut", new exUIRatioEvent { ratio = _ratio });
    }

    public void FinishFade(bool _in)
    {
        Send(_in ? "onFinishFadeIn" : "onFinishFadeOut", new exUIEvent());
    }
}
