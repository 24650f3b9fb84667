/*
 * Shows the selected tower's name and deepest reached floor on two alternating text panels, along
 * with the tower image and its frame. Init fills both panels and then subscribes SetTower and
 * SetTowerImage to TowerSelect's change event. On each change, SetTower writes the new text into
 * the hidden panel and flips the Animator to show it. GetTowerInfo reads the name from master data
 * and the reached floor from the user play data.
 */
using System;
using System.Collections.Generic;
using TMPro;
using ChaseGame.UserData;
using UnityEngine.UI;
using UnityEngine;

namespace ChaseGame
{
    public class TowerInfo : MonoBehaviour
    {
        // --- 表示用オブジェクト --- //

        [SerializeField]
        private Animator InfoChangeAnim;

        [SerializeField]
        private TextMeshProUGUI TowerNameTextA;

        [SerializeField]
        private TextMeshProUGUI ReachFloorTextA;

        [SerializeField]
        private TextMeshProUGUI TowerNameTextB;

        [SerializeField]
        private TextMeshProUGUI ReachFloorTextB;

        [SerializeField]
        private List<GameObject> TowerImageObj;

        [SerializeField]
        private Image WakuImage;

        [SerializeField]
        private List<Sprite> WakuImageSprite;

        [SerializeField]
        private TowerSelect TowerSelect;

        /// <summary>
        /// Tells which panel is shown: true after the animator has switched to the B texts, so the
        /// next SetTower writes into the A texts.
        /// </summary>
        private bool IsChangeB;

        /// <summary>
        /// Removes the handlers that Init added, so a destroyed panel is no longer called by
        /// TowerSelect.
        /// </summary>
        private void OnDestroy()
        {
            if (TowerSelect != null)
            {
                TowerSelect.SelectTowerChange -= SetTower;
                TowerSelect.SelectTowerChange -= SetTowerImage;
            }
        }

        // Unity関連ここまで

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(int towerId, int towerRuleType)
        {
            // Both panels get the same text first, so the flip done by the SetTower call below
            // shows correct text on either side.
            var (towerName, reachFloor) = GetTowerInfo(towerId);

            // テキストを更新
            TowerNameTextA.text = towerName;
            TowerNameTextB.text = towerName;
            ReachFloorTextA.text = reachFloor;
            ReachFloorTextB.text = reachFloor;
            IsChangeB = false;

            // With IsChangeB just reset to false, this writes panel B and sets changeB to true.
            // The next tower change then writes A and sets it back to false.
            SetTower(towerId, towerRuleType);
            SetTowerImage(towerId, towerRuleType);

            // オブジェクトが存在していたら
            if (TowerSelect != null)
            {
                // Init must run before any tower change reaches this panel, because the
                // subscription is made only here.
                TowerSelect.SelectTowerChange += SetTower;
                TowerSelect.SelectTowerChange += SetTowerImage;
            }
        }
        /// <summary>
        /// 塔のテキストをセット
        /// </summary>
        public void SetTower(int towerId, int towerRuleType)
        {
            // Text goes into the panel that is not currently shown, then the animator switches to
            // it. Example: IsChangeB is true, so A is updated, the flag becomes false and
            // "changeB" false brings A into view.
            var (towerName, reachFloor) = GetTowerInfo(towerId);

            // テキストを更新
            if (IsChangeB)
            {
                TowerNameTextA.text = towerName;
                ReachFloorTextA.text = reachFloor;
            }
            else
            {
                TowerNameTextB.text = towerName;
                ReachFloorTextB.text = reachFloor;
            }

            IsChangeB = !IsChangeB;

            InfoChangeAnim.SetBool("changeB", IsChangeB);
        }

        /// <summary>
        /// 塔に応じた表示に変更
        /// </summary>
        private void SetTowerImage(int towerID, int towerRuleType)
        {
            // 存在しないデータだったら返す
            if (towerID < 1 || towerID > TowerImageObj.Count)
                return;
            // Tower IDs are 1-based: ID 1 maps to TowerImageObj[0]. The rule type must be a
            // defined TOWER_WAKU_TYPE value and is also used directly as the index into
            // WakuImageSprite.
            if (!Enum.IsDefined(typeof(SakasamaTowerParam.TOWER_WAKU_TYPE), towerRuleType))
                return;

            // 塔の画像を更新
            for (int i = 0; i < TowerImageObj.Count; i++)
                TowerImageObj[i]?.SetActive(i + 1 == towerID);

            // 枠の画像を更新
            WakuImage.sprite = WakuImageSprite[towerRuleType];
        }

        private (string towerName, string reachFloor) GetTowerInfo(int towerID)
        {
            // 塔の名前
            string towerName = MasterDataManager.GetInstance().SakasamaTowerData.
                GetSakasamaTowerData(towerID, 1).towerName;

            // 到達階層
            string reachFloor = "未挑戦";
            // A non-zero reached floor is shown with a B prefix, for example 3 becomes "B3". Zero
            // falls through to the status check for floor 1.
            int reachInt = XrpcDataManager.Instance.UserPlay.
                GetSakasamaReachFloorNumber(towerID);

            if (reachInt != 0)
            {
                // 到達したとき
                reachFloor = "B" + reachInt.ToString();
            }
            // 挑戦可能で未到達のとき
            else if (XrpcDataManager.Instance.UserPlay.GetSakasamaFloorStatus(towerID, 1)
                == GameConstants.SakasamaFloorStatus.CANCHALLENGE)
            {
                // Floor 1 can be challenged but no floor has been reached yet. Any other status
                // keeps the "未挑戦" text.
                reachFloor = "未達成";
            }

            return (towerName, reachFloor);
        }
    }
}
