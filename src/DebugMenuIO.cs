/*
 * Keeps one Inspector-assigned dropdown reference and defines no behavior.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DebugMenuIO : MonoBehaviour
{
    [SerializeField]
    private Dropdown m_ioDropdown = null;
}
