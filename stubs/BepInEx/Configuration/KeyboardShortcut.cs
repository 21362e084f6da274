// Stand-in for BepInEx's KeyboardShortcut: one key, read through UnityEngine.Input.
using UnityEngine;

namespace BepInEx.Configuration {
    public struct KeyboardShortcut {
        public KeyCode MainKey { get; }

        public KeyboardShortcut(KeyCode mainKey) {
            MainKey = mainKey;
        }

        // True only on the frame the key goes down.
        public bool IsDown() => Input.GetKeyDown(MainKey);

        public override string ToString() => MainKey.ToString();
    }
}
