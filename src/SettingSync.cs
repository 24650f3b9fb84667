/*
 * Binds three settings panels in the scene to the saved user settings. OnEnable finds the
 * headphone, camera and skill-change setting objects and enables them. It fills them from
 * XrpcDataManager.Instance.UserCustomize and subscribes handlers, and each handler writes its
 * changed value back through the matching setter. OnDisable unsubscribes and resets the panels to
 * default values.
 */
using UnityEngine;
using ChaseGame.UserData;
using ChaseGame.Dialog;

internal class SettingSync : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable and cleared in OnDisable; handlers are attached only between the two, so
    /// they always find these filled.
    /// </summary>
    XrpcDataManager m_DataManager = null;
    HeadPhonesSetting m_HeadPhoneSetting = null;
    CameraSpeedSetting m_CameraSpeedSetting = null;
    SkillChangeSetting m_SkillChangeSetting = null;
    void OnEnable()
    {
        m_DataManager = XrpcDataManager.Instance;
        // FindObjectOfType returns null when no such object is active, and the lines below use all
        // three at once. Each setting object must therefore be in the scene before this component
        // is enabled.
        m_HeadPhoneSetting = GameObject.FindObjectOfType<HeadPhonesSetting>();
        m_CameraSpeedSetting = GameObject.FindObjectOfType<CameraSpeedSetting>();
        m_SkillChangeSetting = GameObject.FindObjectOfType<SkillChangeSetting>();
        m_HeadPhoneSetting.EnableSetting = true;
        m_HeadPhoneSetting.HeadphoneOn += HeadPhoneOn;
        m_HeadPhoneSetting.HeadphoneOff += HeadPhoneOff;
        m_HeadPhoneSetting.ChangeVolume += HeadPhoneVolumeChange;
        m_HeadPhoneSetting.volume = m_DataManager.UserCustomize.GetHeadphoneVolume();

        m_CameraSpeedSetting.EnableSetting = true;
        m_CameraSpeedSetting.Speed = m_DataManager.UserCustomize.GetCameraSensitivity();
        m_CameraSpeedSetting.ReverseVertical = m_DataManager.UserCustomize.GetCameraReverseVertical();
        m_CameraSpeedSetting.ReverseHorizontal = m_DataManager.UserCustomize.GetCameraReverseHorizontal();
        m_CameraSpeedSetting.EnableAutoCamera = m_DataManager.UserCustomize.GetCameraEnableAutoCamera();
        m_CameraSpeedSetting.ChangeSpeed += CameraSpeedChange;
        m_CameraSpeedSetting.ChangeReverseVertical += ReverseVerticalChange;
        m_CameraSpeedSetting.ChangeReverseHorizontal += ReverseHorizontalChange;
        m_CameraSpeedSetting.ChangeEnableAutoCamera += EnableAutoCameraChange;
        m_CameraSpeedSetting.SameTeamMatching = m_DataManager.UserCustomize.GetSameTeamMatching();
        m_CameraSpeedSetting.ChangeSameTeamMatching += SameTeamMatching;

        m_CameraSpeedSetting.EnableMatchingSetting = true;

        m_SkillChangeSetting.AutoChangeSkill = m_DataManager.UserCustomize.GetAutoChangeSkill();
        m_SkillChangeSetting.ChangeAutoChangeSkill += EnableAutoChangeSkill;

        Debug.Log($"SettingSync.OnEnable {m_HeadPhoneSetting.volume} {m_CameraSpeedSetting.Speed}");
    }
    void OnDisable()
    {
        if (m_HeadPhoneSetting != null)
        {
            m_HeadPhoneSetting.EnableSetting = false;
            m_HeadPhoneSetting.HeadphoneOn -= HeadPhoneOn;
            m_HeadPhoneSetting.HeadphoneOff -= HeadPhoneOff;
            m_HeadPhoneSetting.ChangeVolume -= HeadPhoneVolumeChange;
            // Resets to volume 1 and every flag false, so a panel that outlives this component no
            // longer shows the saved user values.
            m_HeadPhoneSetting.volume = 1;
        }
        if (m_CameraSpeedSetting != null)
        {
            m_CameraSpeedSetting.EnableSetting = false;
            m_CameraSpeedSetting.ChangeSpeed -= CameraSpeedChange;
            m_CameraSpeedSetting.ChangeReverseVertical -= ReverseVerticalChange;
            m_CameraSpeedSetting.ChangeReverseHorizontal -= ReverseHorizontalChange;
            m_CameraSpeedSetting.ChangeEnableAutoCamera -= EnableAutoCameraChange;
            m_CameraSpeedSetting.ReverseVertical = false;
            m_CameraSpeedSetting.ReverseHorizontal = false;
            m_CameraSpeedSetting.EnableAutoCamera = false;
            m_CameraSpeedSetting.ChangeSameTeamMatching -= SameTeamMatching;
            m_CameraSpeedSetting.SameTeamMatching = false;
        }
        // Only the handler is removed and the flag cleared here; the skill panel has no
        // EnableSetting switch in this code.
        if(m_SkillChangeSetting != null)
        {
            m_SkillChangeSetting.ChangeAutoChangeSkill -= EnableAutoChangeSkill;
            m_SkillChangeSetting.AutoChangeSkill = false;
        }

        m_DataManager = null;
        m_HeadPhoneSetting = null;
        m_CameraSpeedSetting = null;
    }

    /// <summary>
    /// Turning headphones on restores the saved volume. Turning them off, in the next handler,
    /// saves the panel's current volume first, so the level survives an off/on cycle.
    /// </summary>
    void HeadPhoneOn()
    {
        Debug.Log($"SettingSync.HeadPhoneOn");
        m_HeadPhoneSetting.volume = m_DataManager.UserCustomize.GetHeadphoneVolume();
    }
    void HeadPhoneOff()
    {
        Debug.Log($"SettingSync.HeadPhoneOff");
        m_DataManager.UserCustomize.SetHeadphoneVolume(m_HeadPhoneSetting.volume);
    }
    /// <summary>
    /// Saves the value passed in. The camera, skill and matching handlers below instead ignore
    /// their argument, which is only logged, and save the panel's current property.
    /// </summary>
    void HeadPhoneVolumeChange(int volume)
    {
        Debug.Log($"SettingSync.HeadPhoneVolumeChange {volume}");
        m_DataManager.UserCustomize.SetHeadphoneVolume(volume);
    }
    void CameraSpeedChange(int speed)
    {
        Debug.Log($"SettingSync.CameraSpeedChange {speed}");
        m_DataManager.UserCustomize.SetCameraSensitivity(m_CameraSpeedSetting.Speed);
    }
    void ReverseVerticalChange(bool flag)
    {
        Debug.Log($"SettingSync.ReverseVertical {flag}");
        m_DataManager.UserCustomize.SetCameraReverseVertical(m_CameraSpeedSetting.ReverseVertical);
    }
    void ReverseHorizontalChange(bool flag)
    {
        Debug.Log($"SettingSync.ReverseHorizontal {flag}");
        m_DataManager.UserCustomize.SetCameraReverseHorizontal(m_CameraSpeedSetting.ReverseHorizontal);
    }
    void EnableAutoCameraChange(bool flag)
    {
        Debug.Log($"SettingSync.EnableAutoCamera {flag}");
        m_DataManager.UserCustomize.SetCameraEnableAutoCamera(m_CameraSpeedSetting.EnableAutoCamera);
    }
    void EnableAutoChangeSkill(bool flag)
    {
        Debug.Log($"SettingSync.AutoChangeSkill {flag}");
        m_DataManager.UserCustomize.SetAutoChangeSkill(m_SkillChangeSetting.AutoChangeSkill);
    }
    /// <summary>
    /// The same-team matching flag lives on the camera panel, so it is filled, unsubscribed and
    /// reset together with that panel.
    /// </summary>
    void SameTeamMatching(bool isOn)
    {
        Debug.Log($"SettingSync.SameTeamMatching {isOn}");
        m_DataManager.UserCustomize.SetSameTeamMatching(m_CameraSpeedSetting.SameTeamMatching);
    }
}
