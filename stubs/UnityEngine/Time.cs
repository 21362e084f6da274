// Stand-in for UnityEngine.Time: the frame time, moved on by the host once a frame.
namespace UnityEngine {
    public static class Time {
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }

        // Unity's player loop does this itself before each frame.
        public static void Advance(float seconds) {
            unscaledDeltaTime = seconds;
            unscaledTime += seconds;
        }
    }
}
