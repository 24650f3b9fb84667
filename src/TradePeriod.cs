/*
 * Shows the given end text followed by a fixed in-progress suffix.
 */
using TMPro;
using UnityEngine;

public class TradePeriod : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI m_PeriodText;

    public void Init(string text)
    {
        m_PeriodText.text = text + "まで実施中！";
    }
}
