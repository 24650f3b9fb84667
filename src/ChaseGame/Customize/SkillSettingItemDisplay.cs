/*
 * Draws one skill item from its SkillSettingItemData: the icon, the name with its level, the
 * description, the new and in-use marks, and an animator state. On InitializeData it releases the
 * earlier icon load. For an enabled item it then starts loading the skill icon and fills the texts
 * when that load completes. The marks are set at once. A selection plays the pressed state, and an
 * enable change switches between loop and no. The icon handle is released on each initialisation
 * and on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ChaseGame.Customize
{
    public class SkillSettingItemDisplay : MonoBehaviour
    {
        [SerializeField]
        SkillSettingItemData m_data = default;
        [SerializeField]
        Image m_iconImage = default;
        [SerializeField]
        TextMeshProUGUI m_nameText = default;
        [SerializeField]
        TextMeshProUGUI m_explainText = default;

        [SerializeField]
        Animator m_itemAnimator = default;
        [SerializeField]
        Image m_newMark = default;
        [SerializeField]
        Image m_useMark = default;

        ContentsAssetLoadOperator<Sprite> m_SkillIconAsset = null;

        float NameTextSize = 0;

        void Awake()
        {
            NameTextSize = m_nameText.rectTransform.sizeDelta.x;
        }

        private void OnEnable()
        {
            m_data.InitializeData += SetupButton;
            m_data.UpdateItemSelect += UpdateItemSelect;
            m_data.UpdateItemEnable += UpdateItemEnable;
        }

        private void OnDisable()
        {
            m_data.InitializeData -= SetupButton;
            m_data.UpdateItemSelect -= UpdateItemSelect;
            m_data.UpdateItemEnable -= UpdateItemEnable;
        }

        private void OnDestroy()
        {
            if(m_SkillIconAsset != null)
            {
                m_SkillIconAsset.Release();
                m_SkillIconAsset = null;
            }
        }

        void SetupButton(SkillSettingItemData data)
        {
            // Releasing first keeps at most one icon load per item, and a disabled item keeps no
            // handle.
            if(m_SkillIconAsset != null)
            {
                m_SkillIconAsset.Release();
                m_SkillIconAsset = null;
            }

            if(data.IsEnable)
            {
                m_SkillIconAsset = ContentsAssetLoader.LoadSkillIcon(data.ItemID);
                // The sprite and the texts change only in this callback; the disabled branch
                // leaves them as they were.
                m_SkillIconAsset.completed += (_req) =>
                {
                    m_iconImage.sprite = _req.result2;
                    // The callback reads ItemName and ItemInfo from data when it runs, so it shows
                    // the data's state at completion time.
                    m_nameText.SetTextAdjust(data.ItemName, NameTextSize);
                    m_explainText.text = data.ItemInfo;
                };
                m_useMark.enabled = data.Selected;
                // Example: a selected new item shows only the use mark, and an unselected new item
                // shows only the new mark.
                m_newMark.enabled = !data.Selected && data.IsNew;
            }
            else
            {
                m_useMark.enabled = false;
                m_newMark.enabled = false;
            }

            // This is called directly because SetData does not raise UpdateItemEnable, so the
            // animator matches IsEnable after each initialisation.
            UpdateItemEnable(data.IsEnable);
        }

        void UpdateItemSelect(bool isSelect)
        {
            if (isSelect)
            {
                m_itemAnimator.ResetTrigger("no");
                m_itemAnimator.ResetTrigger("loop");
                m_itemAnimator.SetTrigger("pressed");
            }
        }

        void UpdateItemEnable(bool isEnable)
        {
            if (isEnable)
            {
                m_itemAnimator.ResetTrigger("pressed");
                m_itemAnimator.ResetTrigger("no");
                m_itemAnimator.SetTrigger("loop");
            }
            else
            {
                m_itemAnimator.ResetTrigger("loop");
                m_itemAnimator.ResetTrigger("pressed");
                m_itemAnimator.SetTrigger("no");
            }
        }
    }
}
