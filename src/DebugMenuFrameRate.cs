/*
 * Lets a dropdown choose Application.targetFrameRate. Dropdown indexes map to 60, -1 (the platform
 * default), 30 and 20 frames per second, and Start sets the dropdown from the current rate.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class DebugMenuFrameRate : MonoBehaviour
{
    [SerializeField]
    private Dropdown m_dropdown = null;

    void Awake()
    {
    }

    void Start()
    {
        m_dropdown.onValueChanged.AddListener(changeFrameRate);

        // A rate outside these four leaves the dropdown at its current index; since the listener
        // is already attached, a changed value also reapplies the rate it came from.
        switch (Application.targetFrameRate)
        {
            case 60:
            {
                m_dropdown.value = 0;
                break;
            }
            case -1:
            {
                m_dropdown.value = 1;
                break;
            }
            case 30:
            {
                m_dropdown.value = 2;
                break;
            }
            case 20:
            {
                m_dropdown.value = 3;
                break;
            }
        }
        m_dropdown.RefreshShownValue();
    }

    private void changeFrameRate(int index)
    {
        switch (index)
        {
            case 0:
            {
                Application.targetFrameRate = 60;
                break;
            }
            case 1:
            {
                Application.targetFrameRate = -1;
                break;
            }
            case 2:
            {
                Application.targetFrameRate = 30;
                break;
            }
            case 3:
            {
                Application.targetFrameRate = 20;
                break;
            }
            // Any other index falls back to 60.
            default:
            {
                Application.targetFrameRate = 60;
                break;
            }
        }

    }
}
