// Stand-in for UnityEngine.Camera and its CameraClearFlags: holds the render settings; there is no
// renderer, so it draws nothing.
namespace UnityEngine {
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour {
        public float depth { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float aspect { get; set; } = 1f;
        public RenderTexture targetTexture { get; set; }

        // Takes the other camera's settings and its place.
        public void CopyFrom(Camera other) {
            depth = other.depth;
            fieldOfView = other.fieldOfView;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            aspect = other.aspect;
            targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }
    }
}
