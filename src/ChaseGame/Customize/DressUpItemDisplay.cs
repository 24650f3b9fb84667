/*
 * Shows one dress-up choice by listening to events on a DressUpItemData component. OnEnable
 * subscribes three handlers and OnDisable removes them, so updates reach the view only while it is
 * enabled. On initialization, the icon sprite is loaded asynchronously from a path built from the
 * part type and the data's resource path. When a load completes, its handle replaces and releases
 * the previously shown one. UpdateDisplay then turns the frame, shadow, icon, selection mark and
 * new mark on or off from the data's flags.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
    /// <summary>
    /// 着せ替え選択肢
    /// </summary>
    public class DressUpItemDisplay : MonoBehaviour
    {
        // 着せ替え選択肢データ
        [SerializeField] private DressUpItemData m_data = default;
        // アイコン
        [SerializeField] private Image m_iconImage = default;
        // アニメーター
        [SerializeField] private Animator m_animator = default;
        // New
        [SerializeField] private Image m_newMark = default;
        // 選択
        [SerializeField] private Image m_selectMark = default;
        // アイテム枠
        [SerializeField] private Image m_item = default;
        // アイテム影
        [SerializeField] private Image m_shadow = default;
        // アイコンのパス
        private string BeforePath = string.Empty;
        // アセット担当
        private ContentsAssetLoadOperator<Sprite> m_IconImageAssetLoading = default;
        /// <summary>
        /// Handle whose sprite is shown on m_iconImage. It is kept until a newer load completes or
        /// the object is destroyed, and it is released at either point.
        /// </summary>
        private ContentsAssetLoadOperator<Sprite> m_IconImageAsset = default;

        //****************プロセス**************

        //---Unity---

        private void Awake() { }

        // 有効化
        private void OnEnable()
        {
            m_data.InitializeData += SetupButton;
            m_data.UpdateItemSelect += UpdateItemSelect;
            m_data.UpdateItemEnable += UpdateItemEnable;
        }

        // 無効化
        private void OnDisable()
        {
            m_data.InitializeData -= SetupButton;
            m_data.UpdateItemSelect -= UpdateItemSelect;
            m_data.UpdateItemEnable -= UpdateItemEnable;
        }

        // 消滅
        private void OnDestroy()
        {
            // Releasing both handles here drops the shown sprite's asset and any load still in
            // flight when this display goes away.
            if (m_IconImageAssetLoading != null)
            {
                m_IconImageAssetLoading.Release();
                m_IconImageAssetLoading = null;
            }
            if (m_IconImageAsset != null)
            {
                m_IconImageAsset.Release();
                m_IconImageAsset = null;
            }
        }

        // 初期化
        private void SetupButton(DressUpItemData data)
        {
            // 読み込み中のアセットを解放
            if (m_IconImageAssetLoading != null)
            {
                // An earlier request that is still loading is dropped before this setup decides
                // what to show.
                m_IconImageAssetLoading.Release();
                m_IconImageAssetLoading = null;
            }

            // 無効な選択肢
            if (!data.IsEnable)
            {
                // Clearing the remembered path forces a fresh load the next time this choice
                // becomes valid, even if the path is unchanged. Because IsEnable is false,
                // UpdateDisplay hides every image.
                BeforePath = string.Empty;
                UpdateDisplay();
                return;
            }

            // アイコンを設定する
            string Rstr;
            // Picks the folder from the part type. For example, HEAD with resource path "a" gives
            // "Textures/DressIcon/Head/a.png". A part type not listed leaves only
            // "Textures/DressIcon/".
            switch (data.PartsType)
            {
                case (CustomizeConstants.TargetDressParts.HEAD):
                    Rstr = "Head/" + m_data.ResourcePath + ".png";
                    break;
                case (CustomizeConstants.TargetDressParts.BODY):
                    Rstr = "Body/" + m_data.ResourcePath + ".png";
                    break;
                case (CustomizeConstants.TargetDressParts.FOOT):
                    Rstr = "Foot/" + m_data.ResourcePath + ".png";
                    break;
                case (CustomizeConstants.TargetDressParts.WEAPON):
                    Rstr = "Weapon/" + m_data.ResourcePath + ".png";
                    break;
                case (CustomizeConstants.TargetDressParts.OTHER):
                    Rstr = "Others/" + m_data.ResourcePath + ".png";
                    break;
                default:
                    Rstr = "";
                    break;
            }
            var path = "Textures/DressIcon/" + Rstr;

            // When the path differs, the display refresh waits until the new sprite arrives. When
            // it matches, nothing is loaded and the display refreshes at once.
            if (BeforePath != path)
            {
                // 設定した画像が違う
                m_IconImageAssetLoading = ContentsAssetLoader.LoadUIAsset<Sprite>("DressUp", path);
                // On completion, the sprite is assigned and the previously shown handle is
                // released. The pending handle is then promoted to shown, the display is
                // refreshed, and the path is remembered.
                m_IconImageAssetLoading.completed += _obj =>
                {
                    m_iconImage.sprite = _obj.result2;
                    if (m_IconImageAsset != null)
                    {
                        m_IconImageAsset.Release();
                    }
                    m_IconImageAsset = m_IconImageAssetLoading;
                    m_IconImageAssetLoading = null;
                    UpdateDisplay();
                    BeforePath = path;
                };
            }
            else
            {
                // 設定した画像が同じ
                UpdateDisplay();
            }
        }

        // 表示更新
        private void UpdateDisplay()
        {
            // IsEnable gates every image. The new mark is hidden while selected, so the selection
            // and new marks never show together.
            m_item.enabled = m_data.IsEnable;
            m_shadow.enabled = m_data.IsEnable;
            m_iconImage.enabled = m_data.IsEnable;
            m_selectMark.enabled = m_data.Selected && m_data.IsEnable;
            m_newMark.enabled = !m_data.Selected && m_data.IsNew && m_data.IsEnable;
        }

        // ボタン選択
        private void UpdateItemSelect(bool isSelect)
        {
            // The "Pressed" trigger fires on every selection change whatever isSelect is. The
            // marks then follow m_data.Selected rather than the argument.
            m_animator.SetTrigger("Pressed");
            UpdateDisplay();
        }

        // ボタンを有効化
        private void UpdateItemEnable(bool isEnable)
        {
            UpdateDisplay();
        }
    }
}
