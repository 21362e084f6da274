// Stand-in for UnityEngine.Canvas: the root of a UI tree and its scale factor.
namespace UnityEngine {
    public class Canvas : Behaviour {
        public float scaleFactor { get; set; } = 1f;

        // The topmost Canvas at or above this one.
        public Canvas rootCanvas => Above(transform, true);

        // The nearest Canvas at or above a transform, or with topmost the highest one.
        internal static Canvas Above(Transform from, bool topmost) {
            Canvas found = null;
            for (Transform t = from; t != null; t = t.parent) {
                Canvas canvas = t.gameObject.GetComponent<Canvas>();
                if (canvas == null) continue;
                found = canvas;
                if (!topmost) break;
            }
            return found;
        }
    }
}
