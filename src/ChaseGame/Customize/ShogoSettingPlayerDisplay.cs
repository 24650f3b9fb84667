/*
 * Shows a player's icon, name and ShogoParam name. SetPlayerData builds the icon file name from
 * the role and the character number, releases any earlier icon load and starts a new one. The
 * texts are filled in only when that load completes. The current load handle is released both on a
 * new request and on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GameConstants = ChaseGame.GameConstants;

namespace ChaseGame.Customize
{
    public class ShogoSettingPlayerDisplay : MonoBehaviour
    {
        [SerializeField]
        Image m_iconImage = default;
        [SerializeField]
        TextMeshProUGUI m_nameText = default;
        [SerializeField]
        TextMeshProUGUI m_shogoText = default;

        ContentsAssetLoadOperator<Sprite> m_IconImageAsset = null;

        float _titleTextSize = 0;

        void Awake()
        {
            _titleTextSize = m_shogoText.rectTransform.sizeDelta.x;
        }

        private void OnDestroy()
        {
            if (m_IconImageAsset != null)
            {
                m_IconImageAsset.Release();
                m_IconImageAsset = null;
            }
        }

        internal void SetPlayerData(string playerName, int charaID, CustomizeConstants.DisplayRole role, ShogoParam shogo)
        {
            string prefix = role == CustomizeConstants.DisplayRole.Hito ? "hito" : "oni";
            // Example: role Oni and charaID 7 give "ui_oni_icon_007.png"; the D3 format pads the
            // number to three digits.
            string filename = "ui_" + prefix + "_icon_" + charaID.ToString("D3") + ".png";

            if (m_IconImageAsset != null)
            {
                m_IconImageAsset.Release();
                m_IconImageAsset = null;
            }

            m_IconImageAsset = ContentsAssetLoader.LoadUIAsset<Sprite>("CharacterIcon", filename);
            m_IconImageAsset.completed += (_obj) =>
            {
                m_iconImage.sprite = _obj.result2;
                m_nameText.text = playerName;
                // The name and the title are set together with the sprite inside the callback, so
                // none of them change until loading finishes.
                m_shogoText.SetTextAdjust(shogo.name, _titleTextSize);
            };
        }
    }
}
