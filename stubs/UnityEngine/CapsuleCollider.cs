// Stand-in for UnityEngine.CapsuleCollider and Bounds: only the centre, which follows the transform.
namespace UnityEngine {
    public struct Bounds {
        public Vector3 center;
    }

    public class CapsuleCollider : Component {
        // The centre in the object's own space, as set in the editor.
        public Vector3 center { get; set; }
        public Bounds bounds => new Bounds { center = transform.position + center };
    }
}
