// Stand-in for InControl's input enums (InControl not available here).
namespace InControl
{
    /// <summary>Keyboard keys: those the game binds, plus every key the stand-in keyboard has, so any can be bound by listening.</summary>
    public enum Key
    {
        None,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        Return, Escape, Space, Tab, Backspace, Delete,
        LeftShift, RightShift, LeftControl,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public enum Mouse
    {
        None,
        LeftButton,
        RightButton,
        MiddleButton
    }

    /// <summary>Controls of a game controller.</summary>
    public enum InputControlType
    {
        None,
        Action1,
        Action2,
        Action3,
        Action4,
        Command,
        DPadUp,
        DPadDown,
        DPadLeft,
        DPadRight,
        LeftBumper,
        RightBumper,
        LeftTrigger,
        RightTrigger,
        LeftStickUp,
        LeftStickDown,
        LeftStickLeft,
        LeftStickRight,
        RightStickButton
    }

    public enum BindingSourceType
    {
        None,
        DeviceBindingSource,
        KeyBindingSource,
        MouseBindingSource
    }

    public enum BindingSourceRejectionType
    {
        None,
        DuplicateBindingOnAction
    }
}
