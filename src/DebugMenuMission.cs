/*
 * Holds Inspector references for a mission page, namely a title text, a dropdown, a button, a list
 * parent and a row object, with no behavior.
 */
using UnityEngine;
using UnityEngine.UI;
using ChaseGame.UserData;
using TMPro;

public class DebugMenuMission : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_pageName = null;
    [SerializeField] private Dropdown m_inputTitleId = null;
    [SerializeField] private Button m_changeBtn = null;
    [SerializeField] private Transform m_missionListParent = null;
    [SerializeField] private GameObject m_missionListObj = null;
}
