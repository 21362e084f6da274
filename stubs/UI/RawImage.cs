// Stand-in for UnityEngine.UI.RawImage: a UI graphic that shows a texture.
namespace UnityEngine.UI {
    public class RawImage : Graphic {
        public Texture texture { get; set; }
    }
}
