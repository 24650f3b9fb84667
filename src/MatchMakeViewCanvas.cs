/*
 * Switches the attached Canvas to camera space on enable and places it at the chosen plane
 * distance.
 */
using UnityEngine;

public class MatchMakeViewCanvas : MonoBehaviour
{
    [SerializeField] Distance FDistance;

    private void OnEnable()
    {
        Canvas canvas = GetComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        // The enum's value is the distance: UI gives 3.
        canvas.planeDistance = (int)FDistance;
    }
    public enum Distance
    {
        none,
        DebugSelect,
        DebugReady,
        UI
    }
}
