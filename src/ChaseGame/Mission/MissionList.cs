/*
 * One mission row on a page. MissionPage calls UpdateUI with a mission, which fills in the name,
 * progress text, gauge, clear mark and icon, then shows the row. Clicking the row starts
 * MissionInfo.ShowInfo for the mission last passed to UpdateUI, and the button is disabled for
 * cleared missions. Icons are cached per title and mission, so revisiting a page does not load
 * them again. All loads are released in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ChaseGame.UserData;
using TMPro;


namespace ChaseGame.Mission
{
    public class MissionList : MonoBehaviour
    {
        #region インスペクター
        [SerializeField]
        private Button m_textButton = null;
        [SerializeField]
        private TextMeshProUGUI m_missionText = null;
        [SerializeField]
        private TextMeshProUGUI m_missionNum = null;
        [SerializeField]
        private Image m_iconImg = null;
        [SerializeField]
        private Image m_clearImg = null;
        [SerializeField]
        private Image m_gaugeBar = null;
        [SerializeField]
        private MissionInfo m_missionInfo = null;
        [SerializeField]
        private MissionModel m_missionModel = MasterDataManager.GetInstance().Mission;
        #endregion インスペクター

        #region メンバー変数
        /// <summary>
        /// Loaded icons, keyed by the title id as two digits plus the mission id. Example: title 3,
        /// mission 7 gives "03_7".
        /// </summary>
        private Dictionary<string, Sprite> m_iconDic = new Dictionary<string, Sprite>();
        private List<ContentsAssetLoadOperator<Sprite>> m_Assets = new List<ContentsAssetLoadOperator<Sprite>>();

        /// <summary>
        /// The mission shown last. The click handler reads it, so the row must be updated before it
        /// can be clicked.
        /// </summary>
        private MissionParam m_currentMission;

        /// <summary>
        /// Width captured in Start and used as the fit width for the mission name.
        /// </summary>
        private float m_missionTextSizeX;
        private float m_missionTextSizeY;

        /// <summary>
        /// Width captured in Start and used as the fit width for the progress text.
        /// </summary>
        private float m_missionNumSizeX;
        private float m_missionNumSizeY;
        #endregion メンバー変数

        #region サイズセット
        /// <summary>
        /// テキストサイズをセット
        /// </summary>
        private void SetTMPSize()
        {
            m_missionTextSizeX = m_missionText.rectTransform.sizeDelta.x;
            m_missionTextSizeY = m_missionText.rectTransform.sizeDelta.y;

            m_missionNumSizeX = m_missionNum.rectTransform.sizeDelta.x;
            m_missionNumSizeY = m_missionNum.rectTransform.sizeDelta.y;
        }
        #endregion サイズセット

        #region ボタン系
        /// <summary>
        /// ボタンの有効化
        /// </summary>
        /// <param name="flag">True:クッリクでき、Falseはできない</param>
        public void EnableTextBtn(bool flag)
        {
            m_textButton.interactable = flag;
        }
        #endregion ボタン系
        #region 表示系メソッド
        private void OnEnable()
        {
            //リスナー登録
            m_textButton.onClick.RemoveListener(OnClickButton);
            // Removing the listener first keeps a single registration when the object is enabled
            // again.
            m_textButton.onClick.AddListener(OnClickButton);
        }
        /// <summary>
        /// 初期設定
        /// </summary>
        /// <returns></returns>
        private IEnumerator Start()
        {
            //サイズを格納
            SetTMPSize();
            // Waits for the info window's setup after the text widths have been stored.
            yield return m_missionInfo.SetupWindow();
        }
        /// <summary>
        /// オブジェクトのアクティブ状態
        /// </summary>
        /// <param name="flag"></param>
        public void ObjEnable(bool flag)
        {
            // Hiding a row is how MissionPage leaves unused slots empty.
            gameObject.SetActive(flag);
        }
        /// <summary>
        /// UIに値をセット
        /// </summary>
        /// <param name="param"></param>
        public void UpdateUI(MissionParam param)
        {
            bool isCleared = XrpcDataManager.Instance.MissionData.IsClearMission(param.titleId, param.missionId);
            // A cleared mission cannot open the info window.
            m_textButton.interactable = !isCleared;

            TextMeshProUtility.SetTextAdjust(m_missionText, param.missionName, m_missionTextSizeX);

            int missionCount = XrpcDataManager.Instance.MissionData.GetMissionCount(param.titleId, param.missionId);
            // Example: 4 done of a target of 5 fills the gauge to 0.8. The converted 4 and 5 are
            // shown as full-width text joined by "／", followed by the unit.
            float rate = (float)missionCount / (float)param.count;

            string rateStr = m_missionModel.ConvertRate(param.type, missionCount).ToString();
            string maxRateStr = m_missionModel.ConvertRate(param.type, (int)param.count).ToString();

            TextMeshProUtility.SetTextAdjust(m_missionNum, TextMeshProUtility.ConvertFullWidthChar(rateStr) +  "／"
                + TextMeshProUtility.ConvertFullWidthChar(maxRateStr) + m_missionModel.GetUnit(param.type), m_missionNumSizeX);

            m_gaugeBar.fillAmount = rate;
            m_clearImg.enabled = isCleared;

            m_currentMission = param;
            // The row is shown here, after MissionPage has hidden every row before filling them.
            ObjEnable(true);

            string key = $"{param.titleId:d2}_{param.missionId}";

            //アイコン読み込み
            if (m_iconDic.ContainsKey(key))
            {
                m_iconImg.sprite = m_iconDic[key];
            }
            else
            {
                // On a cache miss the icon loads asynchronously, so the previous sprite stays
                // visible until the new one arrives.
                StartCoroutine(LoadIconImgCo(param, key));
            }
        }
        /// <summary>
        /// ミッションイメージを読み込む
        /// </summary>
        /// <param name="param"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private IEnumerator LoadIconImgCo(MissionParam param, string key)
        {
            string iconPath = $"{param.path}";
            var spriteResult = ContentsAssetLoader.LoadUIAsset<Sprite>("Mission",
                string.Format("Textures/icon/ui_mission_icon_{0}.png", iconPath));

            m_Assets.Add(spriteResult);
            if (spriteResult != null)
            {
                yield return spriteResult;

                // Another load for the same key may have finished first, so only the first result
                // is cached. The image then takes the cached sprite.
                if (!m_iconDic.ContainsKey(key))
                {
                    m_iconDic.Add(key, spriteResult.resource);
                }
                m_iconImg.sprite = m_iconDic[key];
            }
        }
        #endregion 表示系メソッド
        #region リスナーメソッド
        /// <summary>
        /// お知らせウィンドウを開く
        /// </summary>
        private void OnClickButton()
        {
            // Runs on this row's object, so Unity stops the coroutine if the row is deactivated.
            StartCoroutine(m_missionInfo.ShowInfo(m_currentMission.titleId, m_currentMission.missionId));
        }
        #endregion リスナーメソッド
        #region 破棄メソッド
        private void OnDestroy()
        {
            //リスナー登録抹消
            m_textButton.onClick.RemoveListener(OnClickButton);

            //読み込んでいるデータを全て破棄
            foreach (ContentsAssetLoadOperator<Sprite> perm in m_Assets)
            {
                perm?.Release();
            }
            m_Assets.Clear();
            // Replaced with a new map because the cached sprites came from the loads released
            // above.
            m_iconDic = new Dictionary<string, Sprite>();
        }
        #endregion 破棄メソッド
    }
}
