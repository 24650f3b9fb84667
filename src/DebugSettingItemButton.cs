/*
 * Holds an inspector-set order and a selection flag that only SetSelect changes.
 */
using UnityEngine;

public class DebugSettingItemButton : MonoBehaviour
{
    [SerializeField] private int m_Order;

    public int Order => m_Order;
    public bool IsSelected { get; private set; }

    public void SetSelect(bool selected) => IsSelected = selected;
}
