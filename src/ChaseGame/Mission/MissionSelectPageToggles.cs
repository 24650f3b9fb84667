/*
 * Builds one toggle per mission page that can be played. A title is left out when it is all
 * cleared, or when any title it requires is not all cleared. Each toggle joins this object's
 * ToggleGroup. When turned on, it calls the action given to Setup with its title id and plays the
 * select animation; when turned off, it plays the normal animation. m_isAllClear tells MissionPage
 * that no page was created.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ChaseGame.UserData;

namespace ChaseGame.Mission
{
    public class MissionSelectPageToggles : MonoBehaviour
    {
        #region インスペクター
        [SerializeField]
        private GameObject m_pageToggleObj = null;
        [SerializeField]
        private MissionRewardModel m_missionRewardModel = MasterDataManager.GetInstance().MissionReward;
        [SerializeField]
        private MissionModel m_missionModel = MasterDataManager.GetInstance().Mission;
        #endregion インスペクター

        #region メンバー変数
        /// <summary>
        /// Toggle of each page shown, keyed by title id.
        /// </summary>
        private Dictionary<int, Toggle> m_pageTogglesDic = new Dictionary<int, Toggle>();

        /// <summary>
        /// While set, selecting a toggle plays no sound; MissionPage sets it for the reward flow.
        /// </summary>
        public bool m_isAllSilent = false;
        public bool m_isAllClear = false;
        #endregion メンバー変数


        #region 初期化メソッド
        /// <summary>
        /// ミッションページのボタン生成
        /// </summary>
        /// <param name="action"></param>
        public void Setup(global::System.Action<int> action)
        {
            if (SystemDataManager.Instance.Mission == null)
            {
                //すべてクリアされている場合
                m_isAllClear = true;
                return;
            }

            var currentObjCount = 0;
            // Captured by every listener, so only the very first toggle turned on, whichever page
            // it belongs to, stays silent.
            bool firstFlag = true;
            foreach (int titleId in
                SystemDataManager.Instance.Mission.missionPageList)
            {
                if (XrpcDataManager.Instance.MissionData.GetAllCleared(titleId) || !IsAllOkConditions(titleId))
                {
                    continue;
                }
                
                // A new toggle is made while the number of pages handled has not fallen below the
                // number already created.
                if(currentObjCount >= m_pageTogglesDic.Count)
                {
                    GameObject obj = Instantiate(m_pageToggleObj);
                    obj.transform.SetParent(this.transform, false);
                    m_pageTogglesDic.Add(titleId, obj.GetComponent<Toggle>());
                }

                // Joining the group on this object means turning one toggle on turns the others
                // off, which runs their "normal" branch.
                if (m_pageTogglesDic[titleId].group == null)
                {
                    m_pageTogglesDic[titleId].group = GetComponent<ToggleGroup>();
                }

                // Copy of the title id held by this toggle's listener.
                int tmpId = titleId;
                m_pageTogglesDic[titleId].onValueChanged.AddListener
                    ((flag) =>
                {
                    Animator anim = m_pageTogglesDic[tmpId].GetComponent<Animator>();

                    if (flag)
                    {
                        if (firstFlag)
                        {
                            firstFlag = false;
                        }
                        else
                        {
                            if (!m_isAllSilent)
                            {
                                // サウンド再生
                                UJKAudio.PlaySfx("SFX_SYS_INPUT2");
                            }
                        }

                        // Runs before the select animation, so the page content is refreshed
                        // first.
                        action(tmpId);

                        anim.SetTrigger("select");
                        return;
                    }

                    anim.SetTrigger("normal");
                });
                currentObjCount++;
            }
            // No page passed the filters, so the screen is treated as all cleared.
            if(currentObjCount <= 0)
            {
                m_isAllClear = true;
            }
        }
        public void InitCurrentButton(int titleId)
        {
            // The title must have a toggle from Setup. Setting isOn fires the listener whenever
            // the value changes.
            m_pageTogglesDic[titleId].isOn = true;
        }
        #endregion 初期化メソッド

        #region 追加処理
        public int GetTopPageTitleId()
        {
            // Key of the first entry in the map, or 0 when no toggle exists.
            return m_pageTogglesDic.FirstOrDefault().Key;
        }
        public void EnabaleToggles(bool flag)
        {
            foreach(int key in m_pageTogglesDic.Keys)
            {
                m_pageTogglesDic[key].interactable = flag;
            }
        }
        #endregion 追加処理

        #region 表示設定処理
        /// <summary>
        /// 条件を満たしているか
        /// </summary>
        /// <returns></returns>
        private bool IsAllOkConditions(int titleId)
        {
            //前提となるタイトルが無ければ条件なし
            if (m_missionRewardModel.GetMissionRewardParam(titleId).clearedTitle.Count == 0)
            {
                // A title with no required titles is always allowed.
                return true;
            }
            if (IsCleared(titleId))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 必要なミッションをクリアしているか
        /// </summary>
        /// <param name="titleId">チェックするタイトルID</param>
        /// <returns>True:ミッションクリア済み</returns>
        private bool IsCleared(int titleId)
        {
            // Every required title must be all cleared. Example: requirements 1 and 2, with only
            // title 1 all cleared, give false, and the page gets no toggle.
            foreach (int clearId in m_missionRewardModel.GetMissionRewardParam(titleId).clearedTitle)
            {
                if (!XrpcDataManager.Instance.MissionData.IsAllClear(clearId))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion 表示設定処理
    }
}
