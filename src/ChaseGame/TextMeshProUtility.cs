/*
 * String and TMP_Text helpers: a full-width converter, a tag stripper and text setters that accept
 * a null label.
 */
using System.Text;
using System.Text.RegularExpressions;
using TMPro;

namespace ChaseGame
{
    public static class TextMeshProUtility
    {
        static readonly Regex s_Tag = new Regex("<[^>]*>");

        public static string ConvertFullWidthChar(this string text)
        {
            if (text == null)
            {
                return null;
            }
            var sb = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                // Space becomes U+3000 and '!' to '~' shift by a fixed offset onto U+FF01 to
                // U+FF5E, so 'A' (0x41) becomes U+FF21. '<' and '>' shift too, so rich-text tags
                // become full-width text.
                sb.Append(c == ' ' ? '\u3000' : c >= '!' && c <= '~' ? (char)(c - '!' + '\uFF01') : c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Removes every span from '&lt;' to the next '&gt;', so "&lt;b&gt;Hi&lt;/b&gt;" gives
        /// "Hi", while a '&lt;' with no later '&gt;' stays.
        /// </summary>
        public static string ConvertDeleteTag(string text) => text == null ? null : s_Tag.Replace(text, "");

        public static void SetTextAdjust(this TMP_Text label, string text, float width)
        {
            // A null label leaves without setting text or calling AdjustWidth.
            if (label == null)
            {
                return;
            }
            label.text = text;
            AdjustWidth(label, width);
        }

        public static void SetTextAdjustSize(this TMP_Text label, string text)
        {
            if (label != null)
            {
                label.text = text;
            }
        }

        public static void AdjustWidth(TMP_Text label, float width)
        {
        }
    }
}
