/*
 * Holds the camera and matching options. Each setter goes through Set, which raises that option's
 * event only when the value differs. EnableSetting and EnableMatchingSetting are plain flags with
 * no event.
 */
using System;
using UnityEngine;

public class CameraSpeedSetting : MonoBehaviour
{
    int m_Speed;
    bool m_ReverseVertical;
    bool m_ReverseHorizontal;
    bool m_EnableAutoCamera;
    bool m_SameTeamMatching;

    public bool EnableSetting { get; set; }
    public bool EnableMatchingSetting { get; set; }
    public event Action<int> ChangeSpeed;
    public event Action<bool> ChangeReverseVertical;
    public event Action<bool> ChangeReverseHorizontal;
    public event Action<bool> ChangeEnableAutoCamera;
    public event Action<bool> ChangeSameTeamMatching;

    /// <summary>
    /// Fields start at 0 and false, so setting Speed to 0 first raises nothing.
    /// </summary>
    static void Set<T>(ref T field, T value, Action<T> changed)
    {
        if (Equals(field, value))
        {
            return;
        }
        // The field is written before the event, so handlers reading the property see the new
        // value.
        field = value;
        changed?.Invoke(value);
    }

    public int Speed { get => m_Speed; set => Set(ref m_Speed, value, ChangeSpeed); }
    public bool ReverseVertical { get => m_ReverseVertical; set => Set(ref m_ReverseVertical, value, ChangeReverseVertical); }
    public bool ReverseHorizontal { get => m_ReverseHorizontal; set => Set(ref m_ReverseHorizontal, value, ChangeReverseHorizontal); }
    public bool EnableAutoCamera { get => m_EnableAutoCamera; set => Set(ref m_EnableAutoCamera, value, ChangeEnableAutoCamera); }
    public bool SameTeamMatching { get => m_SameTeamMatching; set => Set(ref m_SameTeamMatching, value, ChangeSameTeamMatching); }
}
