/*
 * Connects a serialized UI button to a public event: once Init has run, each click plays an input
 * sound effect and then raises m_ChangeRoleButtonAction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// カメラを切り替えるボタン
/// </summary>
public class ChangeRoleButton : MonoBehaviour
{
    /// <summary>
    /// カメラを切り替えるボタン
    /// </summary>
    [SerializeField]
    private Button m_RoleChangeButton;
    /// <summary>
    /// 切り替えを実行するアクション
    /// </summary>
    public event Action m_ChangeRoleButtonAction;

    /// <summary>
    /// ボタンの反応登録あと効果音も
    /// </summary>
    public void Init()
    {
        m_RoleChangeButton.onClick.AddListener(PushChageRoleButton);
    }

    private void PushChageRoleButton()
    {
        OBLAZAAudio.PlaySfx("SFX_SYS_INPUT5");
        // The null-conditional invoke means a click with no subscribers only plays the sound.
        m_ChangeRoleButtonAction?.Invoke();
    }
}
