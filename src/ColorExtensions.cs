/*
 * Returns a copy of the color with only its alpha replaced.
 */
using UnityEngine;

public static class ColorExtensions
{
    public static Color SetAlpha(this Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);
}
