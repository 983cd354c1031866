namespace TouchscreenKeyboard2
{
    public delegate void TouchKeyEventDelegate(object sender, KeyButton btn);
    public delegate void TouchKeyboardEventDelegate(object sender, string s);
}
