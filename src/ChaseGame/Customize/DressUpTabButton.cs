/*
 * Shows one dress-up part tab from a DressUpTabData component. While enabled, a click is forwarded
 * to the data's OutputAction, and the data's events drive three images: the disable overlay from
 * IsEnable, pointer input from IsActive and the selection highlight from Selected. SetupButton
 * applies all three together when the data raises InitializeData.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
    /// <summary>
    /// 着せ替えボタン表示
    /// </summary>
    public class DressUpTabButton : MonoBehaviour
    {
        private enum SORT_TYPE
        {
            ID_SORT = 0,
            NAME_SORT, // 名前
            TIME_SORT, // 入手
        }

        //****************データ**************
        [SerializeField] private DressUpTabData m_data = default;
        [SerializeField] private Button m_button = default;
        [SerializeField] private Image m_image = default;
        [SerializeField] private Image m_selectImage = default;
        [SerializeField] private Image m_disableImage = default;

        //****************プロセス************

        // ---Unity---
        private void Awake() { }

        // 有効化
        private void OnEnable()
        {
            // m_data.OutputAction is read when the click happens, so an action set after OnEnable
            // is still the one used.
            m_button.onClick.AddListener(() => { CallbackUtil.InvokeSafety(m_data.OutputAction); });
            m_data.InitializeData += SetupButton;
            m_data.UpdateItemSelect += UpdateItemSelect;
            m_data.UpdateItemEnable += SetEnable;
            m_data.UpdateItemActive += SetActive;
        }

        // 無効化
        private void OnDisable()
        {
            m_button.onClick.RemoveAllListeners();
            m_data.InitializeData -= SetupButton;
            m_data.UpdateItemSelect -= UpdateItemSelect;
            m_data.UpdateItemEnable -= SetEnable;
            m_data.UpdateItemActive -= SetActive;
        }

        // 初期化
        private void SetupButton(DressUpTabData data)
        {
            SetEnable(data.IsEnable);
            SetActive(data.IsActive);
            UpdateItemSelect(data.Selected);
        }

        // 有効表示
        private void SetEnable(bool isEnable)
        {
            // The overlay is visible exactly when the tab is not enabled.
            m_disableImage.enabled = !isEnable;
        }

        // ボタン入力
        private void SetActive(bool isActive)
        {
            // Turning raycastTarget off stops m_image from catching pointer events. The Button
            // component itself is left unchanged.
            m_image.raycastTarget = isActive;
        }

        // 選択表示
        private void UpdateItemSelect(bool select)
        {
            // Driven by changes to Selected and by initialization; SetData does not raise this event.
            m_selectImage.enabled = select;
        }
    }
}
