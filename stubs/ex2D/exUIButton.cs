// Stand-in for the ex2D library: a button is a UI control (see exUIControl.Press).
public class exUIButton : exUIControl
{
}
