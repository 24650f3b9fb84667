/*
 * Provides string extensions that convert between halfwidth and fullwidth characters. Widening
 * goes through TextMeshProUtility, and narrowing is done here character by character.
 */
using System.Text;
using ChaseGame;

public static class CGPUtility
{
    public static string ReplaceToWideString(this string text) => TextMeshProUtility.ConvertFullWidthChar(text);

    public static string ReplaceToWideNumber(this int value, string format = "D") => ReplaceToWideString(value.ToString(format));

    public static string ReplaceToNarrowString(this string text)
    {
        if (text == null)
        {
            return null;
        }
        var sb = new StringBuilder(text.Length);
        foreach (var c in text)
        {
            // The ideographic space becomes an ASCII space, and U+FF01..U+FF5E shift to '!'..'~',
            // e.g. U+FF11 minus U+FF01 is 0x10, and '!' plus 0x10 is '1'; everything else is kept.
            sb.Append(c == '\u3000' ? ' ' : c >= '\uFF01' && c <= '\uFF5E' ? (char)(c - '\uFF01' + '!') : c);
        }
        return sb.ToString();
    }
}
