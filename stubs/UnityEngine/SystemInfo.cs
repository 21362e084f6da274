// Stand-in for UnityEngine.SystemInfo: there is no graphics card, so every format is taken.
namespace UnityEngine {
    public static class SystemInfo {
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
    }
}
