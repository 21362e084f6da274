// Stand-in for UnityEngine.UI.Graphic: what a UI element draws with, held but not drawn.
namespace UnityEngine.UI {
    public class Graphic : MonoBehaviour {
        public bool raycastTarget { get; set; } = true;
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
        // The nearest Canvas above, the one this element is drawn into.
        public Canvas canvas => Canvas.Above(transform, false);
    }
}
