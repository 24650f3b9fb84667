/*
 * Draws one entry of the floor scroll. The tower, reach level and clear level are set once through
 * InitFloorSelect, and each UpdateData redraw uses the base item's Number as the floor. An entry
 * is hidden when the floor is missing, can be selected up to the reach level, is colored by
 * cleared, reachable or locked, and shows a reward icon while the floor's reward is still pending.
 */
using TMPro;
using UnityEngine;
using ChaseGame.SimpleScroll;
using ChaseGame.UserData;

namespace ChaseGame
{
    public class FloorSelectItem : SimpleScrollItem
    {
        [SerializeField]
        private TextMeshProUGUI floorText;

        [SerializeField]
        private GameObject rewardIcon;

        private int TowerID;
        private int ReachLevel;
        private int ClearLevel;

        [SerializeField]
        private Color clearedTextColor;
        [SerializeField]
        private Color activeTextColor;
        [SerializeField]
        private Color notClearedTextColor;
        [SerializeField]
        private Color noneTextColor;

        [SerializeField]
        private SakasamaTowerModel data = MasterDataManager.GetInstance().SakasamaTowerData;

        void OnDestroy()
        {
        }

        /// <summary>
        /// Must be called before the scroll draws the item, since UpdateData reads these levels.
        /// </summary>
        public void InitFloorSelect(int towerID, int reachLevel, int clearLevel)
        {
            TowerID = towerID;
            ReachLevel = reachLevel;
            ClearLevel = clearLevel;
        }

        public override void UpdateData()
        {
            var floorLevel = Number;
            var currentData = data.GetSakasamaTowerData(TowerID, floorLevel);
            var reachFloorData = data.GetSakasamaTowerData(TowerID, ReachLevel);

            rewardIcon.SetActive(false);

            // Numbers outside the tower's floors become invisible, unselectable placeholders.
            if (currentData == null)
            {
                Visible = false;
                IsSelectable = false;
                floorText.color = noneTextColor;
                return;
            }

            Visible = true;
            // Floors above the reach level cannot be selected.
            IsSelectable = (currentData.floorNumber <= ReachLevel) ? true : false;
            floorText.text = TextMeshProUtility.ConvertFullWidthChar("B" + currentData.floorNumber.ToString());

            // With ClearLevel 3 and ReachLevel 4, floors 1–3 use the cleared color, floor 4 the
            // active color and floors from 5 up the not-cleared color.
            floorText.color = (currentData.floorNumber <= ClearLevel) ? clearedTextColor
                            : (currentData.floorNumber <= ReachLevel) ? activeTextColor
                            : notClearedTextColor;

            // The icon shows only when the floor has a reward id and the user data check on that
            // id returns false.
            if (!string.IsNullOrEmpty(currentData.rewardID) && !XrpcDataManager.Instance.Check(currentData.rewardID))
            {
                rewardIcon.SetActive(true);
            }
        }
    }
}
