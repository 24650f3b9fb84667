/*
 * Exposes the display type assigned to this button in the inspector.
 */
using UnityEngine;

public class DebugGachaCategoryButton : MonoBehaviour
{
    [SerializeField] private SubMenuGacha.DispalyType m_Type;

    public SubMenuGacha.DispalyType Type => m_Type;
}
