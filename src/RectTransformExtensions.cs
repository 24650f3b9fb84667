/*
 * Change one axis of a RectTransform's local position, copying the struct and writing all three
 * components back with the other two unchanged.
 */
using UnityEngine;

public static class RectTransformExtensions
{
    public static void SetVerticalLocalPosition(this RectTransform rect, float y)
    {
        var p = rect.localPosition;
        rect.localPosition = new Vector3(p.x, y, p.z);
    }

    public static void SetHorizontalLocalPosition(this RectTransform rect, float x)
    {
        var p = rect.localPosition;
        rect.localPosition = new Vector3(x, p.y, p.z);
    }
}
