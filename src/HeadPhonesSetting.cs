/*
 * Follows the headphone jack and volume. Each frame Update polls the jack into isConnected and
 * pushes the volume to the output only when it differs from the last value sent. The setters raise
 * HeadphoneOn, HeadphoneOff and ChangeVolume only on a real change, and only while EnableSetting
 * is true. The stored value changes either way.
 */
using System;
using UnityEngine;

public class HeadPhonesSetting : MonoBehaviour
{
    [SerializeField] CameraSpeedSetting m_CameraSpeedSetting;
    [SerializeField] SkillChangeSetting m_SkillChangeSetting;
    int m_Volume = 1;
    /// <summary>
    /// Starts at -1, unequal to the default volume 1, so the first Update sends the volume.
    /// </summary>
    int m_OutputVolume = -1;
    bool m_Connected;

    public bool EnableSetting { get; set; }
    public event Action HeadphoneOn;
    public event Action HeadphoneOff;
    public event Action<int> ChangeVolume;

    public int volume
    {
        get => m_Volume;
        set
        {
            if (m_Volume == value)
            {
                return;
            }
            m_Volume = value;
            // The field is stored even when EnableSetting is false. Only the event is skipped, and
            // Update still outputs the new value.
            if (EnableSetting)
            {
                ChangeVolume?.Invoke(value);
            }
        }
    }

    // The cabinet's headphone jack (the input the operator test reads) and its headphone amplifier,
    // set when the volume changes.
    void Update()
    {
        isConnected = UJKIO.GetBoolean(BooleanInputType.AnalogThreeTriger3);
        if (m_OutputVolume != m_Volume)
        {
            m_OutputVolume = m_Volume;
            UJKIO.SetInt(IntOutputType.HeadPhoneVolume, m_Volume);
        }
    }

    public bool isConnected
    {
        get => m_Connected;
        set
        {
            if (m_Connected == value)
            {
                return;
            }
            // Update writes this every frame; the early return makes the events fire only on an
            // actual edge.
            m_Connected = value;
            if (EnableSetting)
            {
                (value ? HeadphoneOn : HeadphoneOff)?.Invoke();
            }
        }
    }
}
