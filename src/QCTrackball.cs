/*
 * Moves a marker Text across a canvas by adding the trackball x and y deltas each frame, keeping
 * the marker inside the canvas. It also shows the latest raw deltas with their signs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.UI;

public class QCTrackball : MonoBehaviour
{
    [Tooltip("ポイント")]
    [SerializeField]
    private Text pointText = null;
    [Tooltip("ポイント座標")]
    [SerializeField]
    private Text pointCoordinateText = null;
    [Tooltip("対象のCanvas")]
    [SerializeField]
    private RectTransform canvas = null;
    // Start is called before the first frame update
    IEnumerator Start()
    {
        float sumX = 0;
        float sumY = 0;
        while (true)
        {
            (sumX, sumY) = GetTargetPosition(sumX + x, sumY + y);
            // The clamped sums are fed back into the next frame, so pushing against an edge does
            // not build up hidden travel.
            pointText.transform.localPosition = new Vector2(sumX, sumY);
            // The format prints positive deltas with a plus, such as +3, negative ones with a
            // minus, such as -3, and zero as 0.
            pointCoordinateText.text = string.Format("[{0:+0;-0;0},{1:+0;-0;0}]", x, y);
            yield return null;
        }
    }

    private (float, float) GetTargetPosition(float x, float y)
    {
        var textSizeHarf = pointText.rectTransform.sizeDelta / 2;
        var canvasSizeHarf = canvas.sizeDelta / 2;
        // Keeps the marker fully inside the canvas. With canvas width 800 and marker width 100, x
        // is limited to -350 through 350.
        return (Mathf.Clamp(x, (-canvasSizeHarf.x) + textSizeHarf.x, canvasSizeHarf.x - textSizeHarf.x), Mathf.Clamp(y, (-canvasSizeHarf.y) + textSizeHarf.y, canvasSizeHarf.y - textSizeHarf.y));
    }

    internal static int x => UJKIO.GetInt(IntInputType.Trackball_x);
    internal static int y => UJKIO.GetInt(IntInputType.Trackball_y);
}
