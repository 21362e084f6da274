// Stand-in for UnityEngine.KeyCode: the keys a user may bind.
namespace UnityEngine {
    /// <summary>
    /// Only some of Unity's keys, numbered from zero in order rather than with Unity's values.
    /// </summary>
    public enum KeyCode {
        None, Backspace, Tab, Return, Escape, Space, Delete, Insert, Home, End, PageUp, PageDown,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, Mouse3, Mouse4
    }
}
