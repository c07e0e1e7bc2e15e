/*
 * Delegate signatures for widget events, each receiving the raising Widget as source.
 */
using Indigo.Framework.Xna.Input;

namespace LudumDare.Client
{
    /// <summary>
    /// Handlers receive cancel by reference, so one can set it for the caller to read after the
    /// call.
    /// </summary>
    public delegate bool KeyPress(Widget source, char c, ref bool cancel);

    public delegate void SubmitEventHandler(Widget source, object submitEventInfo);

    public delegate void UnloadEventHandler(Widget source);

    public delegate void MouseOverEventHandler(Widget source, int x, int y);

    public delegate void MouseOutEventHandler(Widget source, int x, int y);

    /// <summary>
    /// Includes the previous pointer position and the state of all three buttons.
    /// </summary>
    public delegate void MouseMoveEventHandler(Widget source, int x, int y, int prevX, int prevY, bool leftButton, bool middleButton, bool rightButton);

    public delegate void MouseDownEventHandler(Widget source, int x, int y, MouseButton button);

    public delegate void MouseUpEventHandler(Widget source, int x, int y, MouseButton button);

    public delegate void ClickEventHandler(Widget source);

    public delegate void DoubleClickEventHandler(Widget source);

    public delegate void FocusEventHandler(Widget source);

    public delegate void LostFocusEventHandler(Widget source);

    /// <summary>
    /// As with KeyPress, a handler can set cancel to veto the close.
    /// </summary>
    public delegate void CloseEventHandler(Widget source, ref bool cancel);
}
