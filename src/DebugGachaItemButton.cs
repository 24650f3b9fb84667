/*
 * Holds a debug gacha entry's base ID and label. Init needs a Button on the same object and makes
 * each click pass the base ID to the given handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugGachaItemButton : MonoBehaviour
{
    Action<string> m_OnPush;

    public string BaseId { get; private set; }
    public string Label { get; private set; }

    public void Init(string baseId, string label, Action<string> onPush)
    {
        BaseId = baseId;
        Label = label;
        m_OnPush = onPush;
        GetComponent<Button>().onClick.AddListener(OnPush);
    }

    public void OnPush() => m_OnPush?.Invoke(BaseId);
}
