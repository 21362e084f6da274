// Stand-in for UnityEngine.Color: red, green, blue and alpha from 0 to 1.
namespace UnityEngine {
    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
    }
}
