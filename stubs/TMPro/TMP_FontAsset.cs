// Stand-in for TextMesh Pro's TMP_FontAsset: a font, known by its name.
namespace TMPro {
    public class TMP_FontAsset : UnityEngine.Object { }
}
