// Stand-in for UnityEngine.Mathf: the float helpers the plugin calls, and 2D Perlin noise.
using System;

namespace UnityEngine {
    public static class Mathf {
        public static int Max(int a, int b) => Math.Max(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Exp(float power) => (float)Math.Exp(power);
        public static float Abs(float f) => Math.Abs(f);

        // Gradient noise on a unit grid: smooth, 0.5 on every grid point, and within [0, 1].
        public static float PerlinNoise(float x, float y) {
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float dx = x - x0, dy = y - y0;
            float u = Fade(dx), v = Fade(dy);
            float bottom = Lerp(Gradient(x0, y0, dx, dy), Gradient(x0 + 1, y0, dx - 1f, dy), u);
            float top = Lerp(Gradient(x0, y0 + 1, dx, dy - 1f), Gradient(x0 + 1, y0 + 1, dx - 1f, dy - 1f), u);
            return Math.Clamp(Lerp(bottom, top, v) * 0.5f + 0.5f, 0f, 1f);
        }

        private static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);
        private static float Lerp(float a, float b, float t) => a + (b - a) * t;

        // One of four diagonal gradients, picked by hashing the grid point, dotted with the offset.
        private static float Gradient(int gx, int gy, float dx, float dy) {
            int hash = unchecked(gx * 374761393 + gy * 668265263);
            hash = unchecked((hash ^ (hash >> 13)) * 1274126177);
            hash ^= hash >> 16;
            return ((hash & 1) == 0 ? dx : -dx) + ((hash & 2) == 0 ? dy : -dy);
        }
    }
}
