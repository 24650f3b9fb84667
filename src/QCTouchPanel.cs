/*
 * Shows current touches, or a held left mouse button, on a canvas. It places pooled copies of a
 * template Text at each point and lists their screen coordinates. Every frame it first hides the
 * whole pool and resets the list to OFF, then calls UpdateByTouch once per point; that method
 * grows the pool on demand and appends the point's coordinates. On touch-capable systems, the
 * mouse is used only when no touches are reported.
 */
using System.Collections;
using System.Collections.Generic;
using TestModeSkeleton;
using UnityEngine;
using UnityEngine.UI;

public class QCTouchPanel : MonoBehaviour
{
    [Tooltip("タッチポイント")]
    [SerializeField]
    private Text pointText = null;
    [Tooltip("タッチポイント座標")]
    [SerializeField]
    private Text pointCoordinateText = null;
    [Tooltip("タッチ対象のCanvas")]
    [SerializeField]
    private Canvas targetCanvas = null;

    private List<Text> pointList;
    private int pointCount = 0;

    private Vector3 offset;
    #region Unity Lifecylce

    private IEnumerator Start()
    {
        // The template stays hidden; only its clones are ever shown.
        pointText.gameObject.SetActive(false);
        pointList = new List<Text>();

        // Called for the secondary display window and for this application's window, and the
        // results are discarded.
        TouchPanelCheck.GetWindowRect("Unity Secondary Display");
        TouchPanelCheck.GetWindowRect(Application.productName);

        pointCount = 0;
        // OffsetMove uses only x and y. With both at 0, positions pass through unchanged apart
        // from z being set to 0.
        offset = new Vector3(0, 0, 9);
        while (true)
        {
            PreUpdate();

            if (Input.touchSupported)
            {
                var touches = SubTouchSystem.touches;
                if (0 < touches.Length)
                {
                    for (var i = 0; i < touches.Length; i++)
                    {
                        var touch = touches[i];
                        var pos = OffsetMove(touch.position);
                        UpdateByTouch(pos);
                    }
                }
                else if (Input.GetMouseButton(0))
                {
                    var pos = OffsetMove(Input.mousePosition);
                    UpdateByTouch(pos);
                }
            }
            else
            {
                if (Input.GetMouseButton(0))
                {
                    var pos = OffsetMove(Input.mousePosition);
                    UpdateByTouch(pos);
                }
            }

            yield return null;
        }
    }

    #endregion


    private void PreUpdate()
    {
        for (int i = 0, len = pointList.Count; i < len; i++)
        {
            pointList[i].gameObject.SetActive(false);
        }
        pointCount = 0;
        pointCoordinateText.text = "OFF";
    }

    private void UpdateByTouch(Vector3 pos)
    {
        // The first point of a frame clears the OFF text set by PreUpdate.
        if (pointCount == 0) pointCoordinateText.text = "";

        // The pool grows by one clone only when this frame has more points than any earlier frame.
        // Clones are never destroyed, only hidden.
        if (pointCount >= pointList.Count)
        {
            var obj = Instantiate(pointText, pointText.transform.parent);
            obj.gameObject.SetActive(false);
            pointList.Add(obj);
        }
        // Converts the screen point into the canvas's local space using the canvas's world camera.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(targetCanvas.transform as RectTransform, pos, targetCanvas.worldCamera, out Vector2 target);

        pointList[pointCount].transform.localPosition = target;
        pointList[pointCount].gameObject.SetActive(true);
        // The listed coordinates are screen positions truncated toward zero, not canvas positions.
        pointCoordinateText.text += string.Format("[{0},{1}]\n", (int)pos.x, (int)pos.y);

        pointCount++;

    }


    private Vector3 OffsetMove(Vector3 pos)
    {
        return new Vector3(pos.x - offset.x, pos.y + offset.y, 0);
    }
}
