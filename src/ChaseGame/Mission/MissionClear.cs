/*
 * Watches the player's mission progress while this object exists and pops up a clear notice for
 * each mission that becomes cleared. Start links the animation start and end signals to the window
 * state and turns IsStartWatch on, which launches WatchClearMission once. That coroutine takes a
 * snapshot of the missions not yet cleared and then polls them every second. Each mission that
 * turns cleared goes to ShowMissionClear, which fills in the texts, gauge and icon, plays the "in"
 * animation and waits on the window state for the open and close signals. Loaded icon sprites are
 * kept in a list and released in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ChaseGame.UserData;

namespace ChaseGame.Mission
{
    public class MissionClear : MonoBehaviour
    {
        #region インスペクター
        [SerializeField]
        private Animator m_clearAnim = null;
        [SerializeField]
        private Image m_gaugeBar = null;
        [SerializeField]
        private Image m_iconImg = null;
        [SerializeField]
        private TextMeshProUGUI m_missionText = null;
        [SerializeField]
        private TextMeshProUGUI m_missionNum = null;
        [SerializeField]
        private MissionModel m_missionModel = MasterDataManager.GetInstance().Mission;
        [SerializeField]
        private AnimationEventManager m_aEManager = null;
        #endregion インスペクター
        #region メンバー変数
        /// <summary>
        /// Every load operation started by LoadIconImgCo, null results included, is kept here so
        /// OnDestroy can release it.
        /// </summary>
        private List<ContentsAssetLoadOperator<Sprite>> m_Assets = new List<ContentsAssetLoadOperator<Sprite>>();

        /// <summary>
        /// Width captured by SetTMPSize and passed to SetTextAdjust as the space the mission name
        /// may fill.
        /// </summary>
        private float m_missionTextSizeX;
        private float m_missionTextSizeY;

        /// <summary>
        /// Width captured by SetTMPSize and used as the fit width for the progress text.
        /// </summary>
        private float m_missionNumSizeX;
        private float m_missionNumSizeY;

        /// <summary>
        /// Loop condition of WatchClearMission; turning it off ends the loop after the pass in
        /// progress.
        /// </summary>
        private bool m_isStartWatch = false;
        /// <summary>
        /// Handle of the running watch coroutine, or null when none runs. The coroutine resets it
        /// to null itself when it exits.
        /// </summary>
        private Coroutine m_watchCo = null;

        /// <summary>
        /// One shared one-second wait, reused on every poll so a new wait object is not allocated
        /// each time.
        /// </summary>
        private WaitForSeconds m_waitSeconds = new WaitForSeconds(1);

        /// <summary>
        /// ミッションクリアチェック用シート
        /// (titleId, missionIdのリスト)
        /// </summary>
        private Dictionary<int, List<int>> m_CheckSheetDic = new Dictionary<int, List<int>>();

        /// <summary>
        /// 窓の開閉状態
        /// </summary>
        private WINDOW_STATE m_winState;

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
        #region プロパティ
        public bool IsStartWatch
        {
            get
            {
                return m_isStartWatch;
            }
            set
            {
                //falseからtrue、またはtrueからfalseに変わったときに変更する
                //同じ値が代入された時の対策
                if ((m_isStartWatch && !value) || (!m_isStartWatch && value))
                {
                    m_isStartWatch = value;
                    // A new coroutine starts only when none is still running. If the flag goes
                    // false and then true before the old loop exits, the old coroutine keeps
                    // running because its loop sees true again.
                    if (value && m_watchCo == null)
                    {
                        m_watchCo = StartCoroutine(WatchClearMission());
                    }
                }
            }
        }
        #endregion プロパティ
        #region 表示系メソッド
        /// <summary>
        /// 起動時にミッションクリアの監視を開始
        /// </summary>
        private void Start()
        {
            //開始と終了時の処理登録
            m_aEManager.Subscribe(AnimationEventManager.AnimationSignal.StartAnimation, () => m_winState = WINDOW_STATE.OPEN);
            // Animation events drive the window state: the start signal marks the window open and
            // the end signal marks it closed. ShowMissionClear waits on exactly these changes.
            m_aEManager.Subscribe(AnimationEventManager.AnimationSignal.EndAnimation, () => m_winState = WINDOW_STATE.CLOSE);

            // Goes through the setter so that the watch coroutine is started.
            IsStartWatch = true;
        }
        /// <summary>
        /// Missions that are already cleared when watching starts are never shown, because the
        /// check sheet holds only uncleared ones and is never rebuilt. Example: title 2 has
        /// missions 1 and 2 uncleared at start, and mission 2 is cleared later. The next poll shows
        /// mission 2 once and records it in clearedDic, so later polls skip it.
        /// </summary>
        private IEnumerator WatchClearMission()
        {
            //サイズを格納
            SetTMPSize();

            //チェックシートを作成
            Dictionary<int, List<int>> checkSheet = MakeCheckSheet();

            //見るべきミッションが存在しないのでコルーチン終了
            if (checkSheet.Count == 0)
            {
                // Nothing to watch, so the handle is reset to show that no coroutine is running.
                m_watchCo = null;
                yield break;
            }

            //Dictionary<titleId, List<missionId>>
            Dictionary<int, List<int>> clearedDic = new Dictionary<int, List<int>>();

            // Runs until IsStartWatch is turned off; each pass waits one second before checking.
            while (m_isStartWatch)
            {
                yield return m_waitSeconds;
                //既にクリアされている場合は表示しない
                foreach (int titleId in checkSheet.Keys)
                {
                    m_missionModel.GetMissionList(titleId);
                    foreach (int missionId in checkSheet[titleId])
                    {
                        if (clearedDic.ContainsKey(titleId) && clearedDic[titleId].Contains(missionId))
                        {
                            //既に表示していたらスルー
                            continue;
                        }

                        //現在のタイトルの全ミッションをクリアしていなければチェック
                        if (XrpcDataManager.Instance.MissionData.IsClearMission(titleId, missionId)
                            && !(XrpcDataManager.Instance.MissionData.GetAllCleared(titleId)))
                        {
                            // Waits for the whole notice (open, close and the trailing second)
                            // before checking the next mission, so notices never overlap.
                            yield return ShowMissionClear(m_missionModel.GetMissionData(titleId, missionId));
                            // The mission is recorded after it is shown, so later polls do not
                            // show it again.
                            if (!clearedDic.ContainsKey(titleId))
                            {
                                clearedDic.Add(titleId, new List<int>());
                            }

                            if (!clearedDic[titleId].Contains(missionId))
                            {
                                clearedDic[titleId].Add(missionId);
                            }
                        }
                    }
                }
            }

            // Reached only after IsStartWatch has turned false.
            m_watchCo = null;
        }
        /// <summary>
        /// Builds a map from titleId to missionId lists for every page listed in the system data.
        /// Only missions not yet cleared are kept, and duplicates are skipped. When there is no
        /// mission system data, the map is empty.
        /// </summary>
        private Dictionary<int, List<int>> MakeCheckSheet()
        {
            Dictionary<int, List<int>> checkSheetDic = new Dictionary<int, List<int>>();
            
            if (SystemDataManager.Instance.Mission == null)
            {
                return checkSheetDic;
            }

            foreach (int titlePageNum in
                SystemDataManager.Instance.Mission.missionPageList)
            {
                foreach (MissionParam param
                    in m_missionModel.GetMissionList(titlePageNum))
                {
                    if (!XrpcDataManager.Instance.MissionData.IsClearMission
                        (param.titleId, param.missionId))
                    {
                        if (!checkSheetDic.ContainsKey(param.titleId))
                        {
                            checkSheetDic.Add(param.titleId, new List<int>());
                        }

                        if (!checkSheetDic[param.titleId].Contains(param.missionId))
                        {
                            checkSheetDic[param.titleId].Add(param.missionId);
                        }
                    }
                }
            }

            return checkSheetDic;
        }
        /// <summary>
        /// Fills in the notice and plays it through, leaving the window state closed at the end.
        /// </summary>
        private IEnumerator ShowMissionClear(MissionParam param)
        {
            TextMeshProUtility.SetTextAdjust(m_missionText, param.missionName, m_missionTextSizeX);
            int missionCount = XrpcDataManager.Instance.MissionData.GetMissionCount(param.titleId, param.missionId);
            // Example: 3 done of a target of 10 gives a fill of 0.3. Both counts also go through
            // ConvertRate, ConvertFullWidthChar and the type's unit to form the "current／target"
            // text.
            float rate = (float)missionCount / (float)param.count;
            m_gaugeBar.fillAmount = rate;

            string rateStr = m_missionModel.ConvertRate(param.type, (int)param.count).ToString();
            string cleardRateStr = m_missionModel.ConvertRate(param.type, missionCount).ToString();

            TextMeshProUtility.SetTextAdjust(m_missionNum, TextMeshProUtility.ConvertFullWidthChar(cleardRateStr) + "／"
                + TextMeshProUtility.ConvertFullWidthChar(rateStr) + m_missionModel.GetUnit(param.type), m_missionNumSizeX);

            // The icon is loaded before the animation starts, so the notice appears with its
            // picture.
            yield return LoadIconImgCo(param);
            // Set before the trigger so the wait below holds until the start signal marks the
            // window open.
            m_winState = WINDOW_STATE.MOVING;

            //アニメーションの再生
            m_clearAnim.SetTrigger("in");

            //フラグの管理はアニメーションイベントで管理
            yield return new WaitWhile(() => m_winState == WINDOW_STATE.MOVING);

            //次に移る前に1フレーム待機 例：一つ目のアニメイベントの同じフレームで、すべて上書きされてしまうため
            yield return null;

            //閉じている最中にフラグが初期化されて、直後のWhileを通り抜けてしまうのを防ぐため
            m_winState = WINDOW_STATE.MOVING;
            // Holds until the end signal marks the window closed.
            yield return new WaitWhile(() => m_winState == WINDOW_STATE.MOVING);

            // A one-second gap before the next notice or poll.
            yield return new WaitForSeconds(1);
        }
        private IEnumerator LoadIconImgCo(MissionParam param)
        {
            string iconPath = $"{param.path}";
            var spriteResult = ContentsAssetLoader.LoadUIAsset<Sprite>("Mission", string.Format("Textures/icon/ui_mission_icon_{0}.png", iconPath));

            // Added even when null so that OnDestroy handles every result; null entries are
            // skipped there.
            m_Assets.Add(spriteResult);
            if (spriteResult != null)
            {
                // Yielding the operator waits on it before its resource is read.
                yield return spriteResult;
                m_iconImg.sprite = spriteResult.resource;
            }
        }
        #endregion 表示系メソッド
        #region 破棄メソッド
        /// <summary>
        /// Stops watching and releases every loaded icon.
        /// </summary>
        private void OnDestroy()
        {
            if (m_watchCo != null)
            {
                StopCoroutine(m_watchCo);
            }
            m_isStartWatch = false;
            m_watchCo = null;
            //読み込んでいるデータを全て破棄
            foreach (ContentsAssetLoadOperator<Sprite> perm in m_Assets)
            {
                if (perm != null)
                {
                    perm.Release();
                }
            }
            m_Assets.Clear();

        }
        #endregion 破棄メソッド
    }
}
