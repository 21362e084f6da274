// Stand-in for UnityEngine.RectTransform: holds the layout values that the UI sets; nothing lays
// it out here.
namespace UnityEngine {
    public class RectTransform : Transform {
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; }
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
    }
}
