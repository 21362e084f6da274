// Stand-in for TextMesh Pro's TextMeshProUGUI: text drawn on a Canvas.
namespace TMPro {
    public class TextMeshProUGUI : TMP_Text { }
}
