/*
 * Displays one medal entry. Assigning MedalData fills the name and experience text slots, and
 * assigning null clears the icon and name and writes a fixed zero string for experience. Icon sets
 * the image on its own. The name width is measured on the first non-null assignment and reused for
 * every later name. A held sprite asset handle is released when the component is destroyed.
 */
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UJKNET.UjkXrpcModuleTypes;

namespace ChaseGame
{
    public class MedalPlate : MonoBehaviour
    {
        /// アイコン画像．
        public Sprite Icon
        {
            // Both accessors tolerate an unassigned image: the getter then returns null and the
            // setter does nothing.
            get => medalImage ? medalImage.sprite : null;
            set
            {
                if (medalImage)
                    medalImage.sprite = value;
            }
        }

        /// メダルデータ．
        public MedalDataParam MedalData
        {
            get => m_medal;
            set
            {
                m_medal = value;
                if (m_medal == null)
                {
                    if (medalImage)
                        medalImage.sprite = null;
                    if (nameText)
                        nameText["reward_name"] = null;
                    if (expText)
                        expText["exp"] = "０";
                }
                else
                {
                    if (nameText != null)
                    {
                        nameText["reward_name"] = m_medal.name;
                        var text = nameText.GetComponent<TextMeshProUGUI>();
                        // Zero marks the width as not yet measured, so only the first named medal
                        // captures the rect width, and every later name is fitted to that same
                        // value.
                        if (nameTextWidth == 0f)
                            nameTextWidth = text.rectTransform.rect.width;
                        TextMeshProUtility.AdjustWidth(text, nameTextWidth);
                    }

                    if (expText)
                        expText["exp"] = CGPUtility.ReplaceToWideNumber(m_medal.exp, "D");
                }
            }
        }

        private void OnDestroy()
        {
            if (m_MedalSpriteAsset != null)
            {
                m_MedalSpriteAsset.Release();
                m_MedalSpriteAsset = null;
            }
        }

        /// イメージ表示領域．
        [SerializeField] Image medalImage;

        /// 名称表示領域．
        [SerializeField] TextPrerenderProcessor nameText;

        /// 獲得経験値表示領域．
        [SerializeField] TextPrerenderProcessor expText;

        /// 名前の横幅．
        /// @note 装飾が載った状態で計測するため，初期状態では抽出できない．
        float nameTextWidth;

        /// @copydoc MedalData．
        MedalDataParam m_medal;

        /// アイコンのアセット．
        ContentsAssetLoadOperator<Sprite> m_MedalSpriteAsset;
    }
}
