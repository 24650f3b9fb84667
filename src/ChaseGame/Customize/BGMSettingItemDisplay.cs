/*
 * Draws one BGM slot: a jacket sprite loaded from the CDJacket UI asset group, a base image, and
 * new and in-use marks driven by BGMSettingItemData. On each InitializeData it either clears the
 * slot when the data is disabled, or loads the jacket for the item's icon path unless that path is
 * already shown. The loaded asset handle is held until it is replaced, cleared or the component is
 * destroyed, and is released at each of those points.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
    /// <summary>
    /// BGM設定アイテム表示コンポーネント
    /// </summary>
    public class BGMSettingItemDisplay : MonoBehaviour
    {
        private const string INVALID_PATH = "";

        [SerializeField]
        private BGMSettingItemData m_data;

        [SerializeField]
        private Image m_base;

        [SerializeField]
        private Image m_iconImage;

        [SerializeField]
        private Image m_useMark;

        [SerializeField]
        private Image m_newMark;

        private ContentsAssetLoadOperator<Sprite> m_IconImageAsset;
        /// <summary>
        /// Path of the jacket currently shown; reset to the invalid path when the slot is cleared,
        /// so the next enabled item forces a fresh load.
        /// </summary>
        private string BeforePath = INVALID_PATH;

        private void Awake()
        {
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

        private void OnDestroy()
        {
            if(m_IconImageAsset != null)
            {
                m_IconImageAsset.Release();
                m_IconImageAsset = null;
            }
        }

        private void SetupButton(BGMSettingItemData data)
        {
            if(!data.IsEnable)
            {
                if(m_IconImageAsset != null)
                {
                    m_IconImageAsset.Release();
                    m_IconImageAsset = null;
                }
                BeforePath = INVALID_PATH;
                m_newMark.enabled = false;
                m_useMark.enabled = false;
                SetEnable(false);
                return;
            }

            // Icon paths are stored without an extension; an icon_path of covers/a01 loads
            // covers/a01.png.
            string path = $"{data.ItemParam.icon_path}.png";
            if(BeforePath != path)
            {
                if(m_IconImageAsset != null)
                {
                    m_IconImageAsset.Release();
                    m_IconImageAsset = null;
                }
                m_IconImageAsset = ContentsAssetLoader.LoadUIAsset<Sprite>("CDJacket", path);
                // Base and icon are shown and BeforePath is updated only once loading completes,
                // so until then the slot keeps its previous look and a repeat call with the same
                // path starts a new load.
                m_IconImageAsset.completed += (_obj)=> {
                    m_iconImage.sprite = _obj.result2;
                    m_newMark.enabled = data.IsNew;
                    m_useMark.enabled = data.Selected;
                    SetEnable(true);
                    BeforePath = path;
                };
            }
            else
            {
                // Same jacket as before: only the marks are refreshed, skipping a reload.
                m_newMark.enabled = data.IsNew;
                m_useMark.enabled = data.Selected;
            }
        }

        private void SetSelect(bool isSelect)
        {
            m_useMark.enabled = isSelect;
        }

        public void SetEnable(bool isEnable)
        {
            m_base.enabled = isEnable;
            m_iconImage.enabled = isEnable;
        }
    }
}
