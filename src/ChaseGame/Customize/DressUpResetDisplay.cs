/*
 * Drives the reset button's animator from a DressUpItemData component, subscribing to its
 * initialization and selection events while enabled. Both events lead to UpdateDisplay, which
 * chooses a single animator trigger from the data's Selected and IsEnable flags.
 */
using UnityEngine;

namespace ChaseGame.Customize
{
    /// <summary>
    /// 着せ替えプレビューリセットボタン
    /// </summary>
    public class DressUpResetDisplay : MonoBehaviour
    {
        // 着せ替え選択肢データ
        [SerializeField] private DressUpItemData m_data = default;
        // アニメーター
        [SerializeField] private Animator m_animator = default;

        //****************プロセス**************

        //---Unity---

        private void Awake() { }

        // 有効化
        private void OnEnable()
        {
            m_data.InitializeData += SetupButton;
            m_data.UpdateItemSelect += UpdateItemSelect;
        }

        // 無効化
        private void OnDisable()
        {
            m_data.InitializeData -= SetupButton;
            m_data.UpdateItemSelect -= UpdateItemSelect;
        }

        // 初期化
        private void SetupButton(DressUpItemData data)
        {
            UpdateDisplay();
        }

        // 表示更新
        private void UpdateDisplay()
        {
            // Each branch resets the other triggers before setting its own, so a trigger left
            // pending by an earlier call cannot fire afterward. Being selected or not enabled both
            // end in "Disabled". Only an enabled, unselected reset shows "Normal".
            if (m_data.Selected)
            {
                m_animator.ResetTrigger("Normal");
                m_animator.ResetTrigger("Highlighted");
                m_animator.ResetTrigger("Pressed");
                m_animator.ResetTrigger("Selected");
                m_animator.SetTrigger("Disabled");
            }
            else if (m_data.IsEnable)
            {
                m_animator.ResetTrigger("Highlighted");
                m_animator.ResetTrigger("Pressed");
                m_animator.ResetTrigger("Selected");
                m_animator.ResetTrigger("Disabled");
                m_animator.SetTrigger("Normal");
            }
            else
            {
                m_animator.ResetTrigger("Normal");
                m_animator.ResetTrigger("Highlighted");
                m_animator.ResetTrigger("Pressed");
                m_animator.ResetTrigger("Selected");
                m_animator.SetTrigger("Disabled");
            }
        }

        // ボタン選択
        private void UpdateItemSelect(bool isSelect)
        {
            // The argument is ignored, and the state is read from m_data.
            UpdateDisplay();
        }
    }
}
