/*
 * Shows the currently chosen BGM: jacket image plus title and artist text fitted to widths
 * captured in Awake. Each SetBGMData releases the previous jacket handle and requests a new one;
 * the handle is released again on destroy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
    /// <summary>
    /// BGM設定プレイヤーコンポーネント
    /// </summary>
    public class BGMSettingPlayerDisplay : MonoBehaviour
    {
        [SerializeField]
        private Image m_iconImage;

        [SerializeField]
        private TextMeshProUGUI m_bgmText;

        [SerializeField]
        private TextMeshProUGUI m_artistText;

        private ContentsAssetLoadOperator<Sprite> m_IconImageAsset;
        private float _bgmTextSize;
        private float _artistTextSize;

        private void Awake()
        {
            _bgmTextSize = m_bgmText.rectTransform.sizeDelta.x;
            _artistTextSize = m_artistText.rectTransform.sizeDelta.x;
        }

        private void OnDestroy()
        {
            if(m_IconImageAsset != null)
            {
                m_IconImageAsset.Release();
                m_IconImageAsset = null;
            }
        }

        /// <summary>
        /// BGMデータのセット
        /// </summary>
        /// <param name="bgm"></param>
        internal void SetBGMData(BGMItemParam bgm)
        {
            // Releasing before loading keeps at most one jacket handle alive per player display.
            if(m_IconImageAsset != null)
            {
                m_IconImageAsset.Release();
                m_IconImageAsset = null;
            }
            m_IconImageAsset = ContentsAssetLoader.LoadUIAsset<Sprite>("CDJacket", $"{bgm.icon_path}.png");
            // Title and artist change only once the jacket has loaded, so all three update
            // together; bgm must be non-null because its icon path is read immediately.
            m_IconImageAsset.completed += (_obj)=> {
                m_iconImage.sprite = _obj.result2;

                m_bgmText.SetTextAdjust(bgm.title, _bgmTextSize);
                m_artistText.SetTextAdjust(bgm.artist, _artistTextSize);
            };
        }
    }
}
