/*
 * Lets a dropdown pick the Unity quality level; the dropdown index is the level index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class DebugMenuQuality : MonoBehaviour
{
    [SerializeField]
    private Dropdown m_ioDropdown = null;

    void Awake()
    {
    }

    void Start()
    {
        m_ioDropdown.onValueChanged.AddListener(changeQuality);
        m_ioDropdown.value = QualitySettings.GetQualityLevel();
        m_ioDropdown.RefreshShownValue();
    }

    private void changeQuality(int index)
    {
        // Passing true applies expensive changes, such as anti-aliasing, at once.
        QualitySettings.SetQualityLevel(index, true);

    }
}
