/*
 * Draws one item from its ShogoSettingItemData: the name plate, the info text, the new and in-use
 * marks, and an animator state chosen by triggers. It subscribes to the data's events only while
 * enabled. InitializeData redraws everything, UpdateItemSelect plays the pressed state, and
 * UpdateItemEnable switches between the loop and no states. The text widths taken in Awake limit
 * the fitted text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GameConstants = ChaseGame.GameConstants;
using PConsts = ChaseGame.UserData.XrpcDataManager;

namespace ChaseGame.Customize
{
    public class ShogoSettingItemDisplay : MonoBehaviour
    {
        [SerializeField]
        ShogoSettingItemData m_data = default;
        [SerializeField]
        TextMeshProUGUI m_namePlate = default;
        [SerializeField]
        TextMeshProUGUI m_infoText = default;
        [SerializeField]
        Animator m_animator = default;
        [SerializeField]
        Image m_useMark = default;
        [SerializeField]
        Image m_newMark = default;

        float NamePlateSize = 0;
        float InfoTextSize = 0;

        void Awake()
        {
            // Widths are read once from the layout, before any text is set, and are then used as
            // the fitting limit for SetTextAdjust.
            NamePlateSize = m_namePlate.rectTransform.sizeDelta.x;
            InfoTextSize = m_infoText.rectTransform.sizeDelta.x;
        }

        private void OnEnable()
        {
            m_data.InitializeData += SetupButton;
            m_data.UpdateItemSelect += SetSelect;
            m_data.UpdateItemEnable += SetEnable;
        }

        private void OnDisable()
        {
            m_data.InitializeData -= SetupButton;
            m_data.UpdateItemSelect -= SetSelect;
            m_data.UpdateItemEnable -= SetEnable;
        }

        void SetupButton(ShogoSettingItemData data)
        {
            // The mark lines below run after this call, so they decide the final mark state.
            // SetDisable clears both flags, so a disabled item ends with both marks hidden.
            SetEnable(data.IsEnable);

            string itemName = data.ItemParam == null ? "" : data.ItemParam.GetColorString(ShogoVisualType.Full);
            m_namePlate.SetTextAdjust(itemName, NamePlateSize);
            m_infoText.SetTextAdjust(data.ItemInfo, InfoTextSize);

            // The new mark shows only on an unselected new item. For example, Selected true with
            // IsNew true shows just the use mark.
            m_newMark.enabled = !data.Selected && data.IsNew;
            m_useMark.enabled = data.Selected;
        }

        void SetSelect(bool isSelect)
        {
            // A deselection plays nothing; the item keeps its current animator state until it is
            // re-enabled or initialised again.
            if (isSelect)
            {
                // The other triggers are reset so that only pressed can fire, even if one was set
                // and not yet consumed.
                m_animator.ResetTrigger("no");
                m_animator.ResetTrigger("loop");
                m_animator.SetTrigger("pressed");
            }
        }

        public void SetEnable(bool isEnable)
        {
            if (isEnable)
            {
                m_animator.ResetTrigger("no");
                m_animator.ResetTrigger("pressed");
                m_animator.SetTrigger("loop");
            }
            else
            {
                m_animator.ResetTrigger("loop");
                m_animator.ResetTrigger("pressed");
                m_animator.SetTrigger("no");
                m_newMark.enabled = false;
                m_useMark.enabled = false;
            }
        }
    }
}
