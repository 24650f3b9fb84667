/*
 * Shows SystemDataManager's TargetTimeJst as text, rewritten every frame.
 */
using TMPro;
using UnityEngine;

public class DebugMenuServerTime : MonoBehaviour
{
    [SerializeField]
    private TMP_Text m_Value;

    private void Update()
    {
        m_Value.text = SystemDataManager.Instance.TargetTimeJst.ToString();
    }
}
