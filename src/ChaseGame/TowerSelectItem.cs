/*
 * Draws one carousel slot. Its 1-based Number picks a tower id from the shared name-sorted array.
 * The slot then shows that tower's sprite, its frame sprite, its name fitted to the field and a
 * progress label. A slot without a tower record stays visible but cannot be selected, and a shield
 * covers it.
 */
using ChaseGame.SimpleScroll;
using ChaseGame.UserData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    public class TowerSelectItem : SimpleScrollItem
    {
        [SerializeField] private TextMeshProUGUI towerName;

        /// <summary>
        /// Widths are captured in Awake from the layout, and SetTextAdjust fits text into them.
        /// </summary>
        private float towerNameSize;

        [SerializeField] private TextMeshProUGUI levelText;

        private float levelTextSize;

        [SerializeField] private Image towerImage;

        [SerializeField] private Image wakuImage;

        [SerializeField] private Image disableShield;

        [SerializeField] private SakasamaTowerModel data = MasterDataManager.GetInstance().SakasamaTowerData;

        private TowerImageLoader imageLoader;

        private int[] towerIdList;

        private void Awake()
        {
            towerNameSize = towerName.rectTransform.sizeDelta.x;
            levelTextSize = levelText.rectTransform.sizeDelta.x;
        }

        public void InitItem(TowerImageLoader loader, int[] towerIdList)
        {
            imageLoader = loader;
            this.towerIdList = towerIdList;
        }

        public override void UpdateData()
        {
            // A slot past the sorted id array (the carousel has more slots than towers) shows no tower.
            var towerId = Number >= 1 && Number <= towerIdList.Length ? towerIdList[Number - 1] : 0;
            // The tower's floor 1 record serves as its representative record.
            var id = data.GetSakasamaTowerData(towerId, 1);
            // A null result covers both empty slots and ids without data; in that case both
            // sprites are hidden.
            if (id == null)
            {
                Visible = true;
                IsSelectable = false;
                disableShield.enabled = true;
                towerImage.enabled = false;
                wakuImage.enabled = false;
                return;
            }
            
            var towerWakuType = id.towerWakuType;
            var towerSp = imageLoader.GetTowerResource(towerId);
            var wakuSp = imageLoader.GetWakuResource(towerWakuType);

            Visible = true;
            IsSelectable = true;
            disableShield.enabled = false;
            // A null sprite leaves the image's previous sprite and its enabled state untouched.
            if (towerSp != null)
            {
                towerImage.sprite = towerSp;
                towerImage.enabled = true;
            }

            if (wakuSp != null)
            {
                wakuImage.sprite = wakuSp;
                wakuImage.enabled = true;
            }

            TextMeshProUtility.SetTextAdjust(towerName, id.towerName, towerNameSize);

            var lastReachFloorNumber =
                XrpcDataManager.Instance.UserPlay.GetSakasamaReachFloorNumber(towerId);

            // Zero means no floor has been reached. The label then reads "not achieved" (未達成) if
            // floor 1 is OPEN, and otherwise "not challenged" (未挑戦).
            if (lastReachFloorNumber == 0)
            {
                if (XrpcDataManager.Instance.UserPlay.GetSakasamaFloorStatus(towerId, 1) ==
                    GameConstants.SakasamaFloorStatus.OPEN)
                {
                    TextMeshProUtility.SetTextAdjust(levelText, "未達成", levelTextSize);
                }
                else
                {
                    TextMeshProUtility.SetTextAdjust(levelText, "未挑戦", levelTextSize);
                }
            }
            else
            {
                // Otherwise the label shows the reached floor as a basement number in full-width
                // characters, so floor 3 appears as a full-width B3.
                TextMeshProUtility.SetTextAdjust(levelText,
                    TextMeshProUtility.ConvertFullWidthChar($"B{lastReachFloorNumber}"), levelTextSize);
            }
        }
    }
}
