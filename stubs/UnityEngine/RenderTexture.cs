// Stand-in for UnityEngine's Texture, RenderTexture and RenderTextureFormat: sizes and a created
// flag, with no GPU memory behind them.
namespace UnityEngine {
    public enum RenderTextureFormat { ARGB32 = 0, RGB565 = 4, RGB111110Float = 22 }

    public class Texture : Object {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture {
        public int depth { get; }
        public RenderTextureFormat format { get; }
        public bool created { get; private set; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public bool Create() => created = true;
        public void Release() => created = false;
    }
}
