// Stand-in for UnityEngine.Input: the keys that go down this frame, set by the host in place of
// a keyboard.
using System.Collections.Generic;

namespace UnityEngine {
    public static class Input {
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }
}
