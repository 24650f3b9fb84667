// Stand-in for TextMesh Pro (TMPro): UI text that stores its text and measures it from the font size.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260,
        Left = 513, Center = 514, Right = 516,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028
    }

    public class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        // Width of the widest line with rich-text tags removed; half-width characters take half the font size.
        public float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (var line in System.Text.RegularExpressions.Regex.Replace(text ?? "", "<[^>]*>", "").Split('\n'))
                {
                    float w = 0f;
                    foreach (char c in line) w += (c < 0x100 || (c >= 0xFF61 && c <= 0xFF9F) ? 0.5f : 1f) * fontSize;
                    widest = Mathf.Max(widest, w);
                }
                return widest;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
