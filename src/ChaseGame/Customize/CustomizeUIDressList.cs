/*
 * Shows the names of the accessories a character has equipped in five slots: head, body, foot,
 * weapon and others. A UiUpdateEvent passed to SetEvent supplies the data: Initialize caches the
 * character customize and possession data, ChangeCharacter switches character ID and display role,
 * and DataStoredLocal redraws after a local save. Each redraw looks up the current character's
 * equipped IDs in the accessory lists, picks the ONI or non-ONI ID set by role, and writes the
 * matching names, which AdjustText squeezes into a fixed width.
 */
using System.Linq;
using ChaseGame.UserData;
using TMPro;
using UnityEngine;

namespace ChaseGame.Customize
{
    /// <summary>
    /// 着せ替え服アイテム管理
    /// </summary>
    public class CustomizeUIDressList : CustomizeUIBase
    {
        /// <summary>
        /// Target visible width for each name label, used by AdjustText; longer text is scaled down
        /// to it.
        /// </summary>
        private const int textWidth = 160;
        
        [SerializeField] private AccessaryScriptableObjs m_scriptableObjs;

        [SerializeField] private TextMeshProUGUI headItemName;
        [SerializeField] private TextMeshProUGUI bodyItemName;
        [SerializeField] private TextMeshProUGUI FootItemName;
        [SerializeField] private TextMeshProUGUI WeaponItemName;
        [SerializeField] private TextMeshProUGUI OthersItemName;

        [SerializeField] private Animator m_animator;
        
        /// <summary>
        /// Character and role last received; UpdateAccessaryList reads these rather than taking
        /// them as parameters.
        /// </summary>
        private int m_charaID;
        private CustomizeConstants.DisplayRole m_role;
        /// <summary>
        /// Cached from Initialize or a stored-data event so a character change can redraw without
        /// new data.
        /// </summary>
        private CharaCustomizeData m_charaData;
        private UserPossessionData m_possessionData;
        
        private void Awake()
        {
        }

        /// <summary>
        /// イベント登録
        /// </summary>
        /// <param name="e"></param>
        public override void SetEvent(UiUpdateEvent e)
        {
            // SetEvent must run before this component is disabled, since OnDisable unsubscribes
            // from the stored event without a null check.
            m_uiUpdateEvent = e;
            m_uiUpdateEvent.Initialize += OnInitialize;
            m_uiUpdateEvent.DataStoredLocal += UpdateAccessaryList;    // データ保存をした場合
            m_uiUpdateEvent.ChangeCharacter += OnChangeCharacter;
        }
        /// <summary>
        /// イベント登録解除
        /// </summary>
        protected override void OnDisable()
        {
            m_uiUpdateEvent.Initialize -= OnInitialize;
            m_uiUpdateEvent.DataStoredLocal -= UpdateAccessaryList;    // データ保存をした場合
            m_uiUpdateEvent.ChangeCharacter -= OnChangeCharacter;
            
            // Clearing the reference means the next enable needs another SetEvent call to receive
            // updates.
            m_uiUpdateEvent = null;
        }
        
        /// <summary>
        /// キャラ切り替え時データセット
        /// </summary>
        /// <param name="charaID"></param>
        /// <param name="role"></param>
        /// <param name="customize"></param>
        void OnChangeCharacter(int charaID, CustomizeConstants.DisplayRole role, CharaCustomizeData customize)
        {
            m_charaID = charaID;
            m_role = role;
            // OnInitialize must have run first, because this redraw reads the cached m_charaData
            // and m_possessionData.
            UpdateAccessaryList(m_charaData, m_possessionData, CustomizeConstants.SettingMode.ALL);
        }
        /// <summary>
        /// 初期化データセッティング
        /// </summary>
        /// <param name="playerID"></param>
        /// <param name="charaID"></param>
        /// <param name="role"></param>
        /// <param name="charaData"></param>
        /// <param name="userCustomize"></param>
        /// <param name="possessionData"></param>
        private void OnInitialize(int playerID, int charaID, CustomizeConstants.DisplayRole role, CharaCustomizeData charaData, UserCustomizeData userCustomize, UserPossessionData possessionData)
        {
            m_charaData = charaData;
            m_possessionData = possessionData;
            // Stores the character and role, which also redraws once from the just-cached data;
            // the next line redraws with the same inputs.
            OnChangeCharacter(charaID,role,charaData);
            UpdateAccessaryList(charaData, possessionData, CustomizeConstants.SettingMode.ALL);
        }
        /// <summary>
        /// アクセサリ一覧を更新
        /// </summary>
        /// <param name="charaData"></param>
        /// <param name="possessionData"></param>
        /// <param name="mode"></param>
        private void UpdateAccessaryList(CharaCustomizeData charaData, UserPossessionData possessionData,CustomizeConstants.SettingMode mode)
        {
            // Only COLOR and ALL modes refresh the labels; any other save mode leaves them and the
            // cached data untouched.
            if(mode == CustomizeConstants.SettingMode.COLOR || mode == CustomizeConstants.SettingMode.ALL)
            {
                m_charaData = charaData;
                m_possessionData = possessionData;
                var data = charaData.GetCharaData(m_charaID);
                // For ONI the Oni head ID is matched, otherwise the Hito one; no match leaves
                // headItemData null and the fixed no-equipment label is shown.
                var headItemData = m_scriptableObjs.CharaHeadItemList.param.FirstOrDefault(x => (m_role == CustomizeConstants.DisplayRole.ONI ? x.id == data.OniHeadAccessaryId : x.id == data.HitoHeadAccessaryId));
                // Each label field is optional, so a layout may omit any slot.
                if (headItemName != null)
                {
                    headItemName.text = headItemData != null ? headItemData.name : "装備無し";
                    AdjustText(headItemName);
                }
                
                var bodyItemData = m_scriptableObjs.CharaBodyItemList.param.FirstOrDefault(x => (m_role == CustomizeConstants.DisplayRole.ONI ? x.id == data.OniBodyAccessaryId : x.id == data.HitoBodyAccessaryId));
                if (bodyItemName != null)
                {
                    bodyItemName.text = bodyItemData != null ? bodyItemData.name : "装備無し";
                    AdjustText(bodyItemName);
                }
                
                var footItemData = m_scriptableObjs.CharaFootItemList.param.FirstOrDefault(x => (m_role == CustomizeConstants.DisplayRole.ONI ? x.id == data.OniFootAccessaryId : x.id == data.HitoFootAccessaryId));
                if (FootItemName != null)
                {
                    FootItemName.text = footItemData != null ? footItemData.name : "装備無し";
                    AdjustText(FootItemName);
                }

                // The weapon uses a single ID for both roles, and for ONI a fixed text replaces
                // any name.
                var weaponItemData = m_scriptableObjs.CharaWeaponItemList.param.FirstOrDefault(x => (x.id == data.weaponAccessaryId));
                if (WeaponItemName != null)
                {
                    if (m_role == CustomizeConstants.DisplayRole.ONI)
                    {
                        WeaponItemName.text = "なし";
                    }
                    else
                    {
                        WeaponItemName.text = weaponItemData != null ? weaponItemData.name : "装備無し";
                    }
                    AdjustText(WeaponItemName);
                }

                var OthersItemData = m_scriptableObjs.CharaOthersItemList.param.FirstOrDefault(x => (m_role == CustomizeConstants.DisplayRole.ONI ? x.id == data.OniOthersAccessaryId : x.id == data.HitoOthersAccessaryId));
                if (OthersItemName != null)
                {
                    OthersItemName.text = OthersItemData != null ? OthersItemData.name : "装備無し";
                    AdjustText(OthersItemName);
                }
            }
        }
        /// <summary>
        /// テキストを調整する
        /// </summary>
        /// <param name="item"></param>
        void AdjustText(TextMeshProUGUI item)
        {
            // Long text keeps its full layout width and is squeezed horizontally: a preferred
            // width of 200 gives ratio 160/200 = 0.8, so the rect is 200 wide at x scale 0.8 and
            // appears 160 wide.
            if (item.preferredWidth > textWidth)
            {
                var ratio = textWidth / item.preferredWidth;
                var size = item.rectTransform.sizeDelta;
                size.x = item.preferredWidth;
                item.rectTransform.sizeDelta = size;
                var scale = item.rectTransform.localScale;
                scale.x = ratio;
                item.rectTransform.localScale = scale;
            }
            else
            {
                // Short text gets the 160 width at full scale, undoing any squeeze left from a
                // longer name shown earlier.
                var size = item.rectTransform.sizeDelta;
                size.x = textWidth;
                item.rectTransform.sizeDelta = size;
                var scale = item.rectTransform.localScale;
                scale.x = 1;
                item.rectTransform.localScale = scale;
            }
        }
    }
}
