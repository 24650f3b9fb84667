/*
 * Renders one level-up choice: a name fitted to the text box and an animator state per status. It
 * subscribes to InitializeData and UpdateItemStatus. OnEnable removes the handlers before adding
 * them, and only OnDestroy unsubscribes, so the handlers stay attached while the object is
 * inactive. That matters because DISABLE deactivates this GameObject and a later status turns it
 * back on.
 */
using TMPro;
using UnityEngine;

using ChaseGame.UserData;

namespace ChaseGame.Customize
{
    /// <summary>
    /// レベルアップ選択肢の中身表示UI
    /// </summary>
    public class LvupSettingItemDisplay : MonoBehaviour
    {
        //****************データ**************
        [SerializeField] private LvupSettingItemData m_data = default;
        [SerializeField] private TextMeshProUGUI m_nameText = default;
        [SerializeField] private Animator m_animator = default;
        private float NameTextSize;

        //****************プロセス************

        // ---Unity---

        private void Awake()
        {
            // The original width is read once before any text is set, and every later name is
            // fitted to it.
            NameTextSize = m_nameText.rectTransform.sizeDelta.x;
        }

        // 有効化
        private void OnEnable()
        {
            m_data.InitializeData -= SetupButton;
            m_data.UpdateItemStatus -= UpdateItemStatus;
            m_data.InitializeData += SetupButton;
            m_data.UpdateItemStatus += UpdateItemStatus;
        }

        // 破棄
        private void OnDestroy()
        {
            m_data.InitializeData -= SetupButton;
            m_data.UpdateItemStatus -= UpdateItemStatus;
        }

        // 初期化
        private void SetupButton(LvupSettingItemData data)
        {
            // Status is applied first, so a DISABLE item is deactivated and its name is skipped.
            UpdateItemStatus(data.Status);

            if (data.Status != LvupSettingItemData.STATUS.DISABLE)
            {
                m_nameText.SetTextAdjust(m_data.ItemName, NameTextSize);
            }
        }

        // ステータス更新
        private void UpdateItemStatus(LvupSettingItemData.STATUS status)
        {
            // Each visible status activates the object, resets the other four triggers and sets
            // its own. SELECT and any unknown value leave the display as it is.
            switch (status)
            {
                case LvupSettingItemData.STATUS.ON:
                    this.gameObject.SetActive(true);
                    m_animator.ResetTrigger("sel");
                    m_animator.ResetTrigger("comp");
                    m_animator.ResetTrigger("off");
                    m_animator.ResetTrigger("master");
                    m_animator.SetTrigger("on");
                    break;
                case LvupSettingItemData.STATUS.COMP:
                    this.gameObject.SetActive(true);
                    m_animator.ResetTrigger("on");
                    m_animator.ResetTrigger("sel");
                    m_animator.ResetTrigger("off");
                    m_animator.ResetTrigger("master");
                    m_animator.SetTrigger("comp");
                    break;
                case LvupSettingItemData.STATUS.MASTER:
                    this.gameObject.SetActive(true);
                    m_animator.ResetTrigger("on");
                    m_animator.ResetTrigger("sel");
                    m_animator.ResetTrigger("off");
                    m_animator.ResetTrigger("comp");
                    m_animator.SetTrigger("master");
                    break;
                case LvupSettingItemData.STATUS.OFF:
                    this.gameObject.SetActive(true);
                    m_animator.ResetTrigger("on");
                    m_animator.ResetTrigger("sel");
                    m_animator.ResetTrigger("comp");
                    m_animator.ResetTrigger("master");
                    m_animator.SetTrigger("off");
                    break;
                case LvupSettingItemData.STATUS.DISABLE:
                    // When a later status reactivates the object, OnEnable runs again, and its
                    // remove-then-add order keeps the handlers from being attached twice.
                    this.gameObject.SetActive(false);
                    break;
                case LvupSettingItemData.STATUS.SELECT:
                default:
                    break;
            }
        }
    }
}
