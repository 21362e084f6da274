// Stand-in for UnityEngine.UI.Image: a plain UI graphic.
namespace UnityEngine.UI {
    public class Image : Graphic { }
}
