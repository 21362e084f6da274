// Stand-in for TextMesh Pro's TMP_Text and the option enums it takes: holds the text and how it
// is set; nothing is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
    public enum TextAlignmentOptions { Left, Center, Right }
    public enum TextWrappingModes { NoWrap, Normal }
    public enum TextOverflowModes { Overflow, Ellipsis }
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2 }

    public class TMP_Text : Graphic {
        public string text { get; set; }
        public TMP_FontAsset font { get; set; }
        public Material fontSharedMaterial { get; set; }
        public FontStyles fontStyle { get; set; }
        public float characterSpacing { get; set; }
        public float fontSize { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public TextWrappingModes textWrappingMode { get; set; }
        public TextOverflowModes overflowMode { get; set; }
    }
}
