/*
 * Holds Inspector references for one mission row, two texts and four buttons, plus title and
 * mission ids that start at -1; defines no behavior.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ChaseGame.UserData;

public class DebugMenuMissionList : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_missionName = null;
    [SerializeField] private TextMeshProUGUI m_count = null;
    [SerializeField] private Button m_add1Btn = null;
    [SerializeField] private Button m_add10Btn = null;
    [SerializeField] private Button m_add100Btn = null;
    [SerializeField] private Button m_changeBtn = null;

    private int m_titleId = -1;
    private int m_missionId = -1;
}
