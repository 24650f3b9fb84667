/*
 * Drives the mission page screen. Init sets up the reward icons and the page toggles, then turns
 * on the first toggle; its listener calls InvokePageUpdate to fill in the title name, reward and
 * mission rows for that title. When no page can be shown, Init sets m_isNotOpen and stops.
 * LoadRewardPage and ShowRewardGet make up the reward flow for a finished title. The first
 * prepares the reward icon, shows that title's page and locks the buttons and toggles. The second
 * opens the item popup and waits on a skip or confirm condition before closing it.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ChaseGame.UserData;

namespace ChaseGame.Mission
{
    public class MissionPage : MonoBehaviour
    {
        #region インスペクター
        [SerializeField]
        private TextMeshProUGUI m_pageName = null;
        [SerializeField]
        private List<MissionList> m_missionLists = null;
        [SerializeField]
        private MissionSelectPageToggles m_selectToggles = null;
        [SerializeField]
        private MissionReward m_missionReward = null;
        [SerializeField]
        private Image m_completeImg = null;
        [SerializeField]
        private MissionModel m_missionModel = MasterDataManager.GetInstance().Mission;
        [SerializeField]
        private MissionRewardModel m_missionReawrdModel = MasterDataManager.GetInstance().MissionReward;
        [Header("ミッション報酬の獲得処理をするなら必要")]
        [SerializeField]
        private ItemAcquisitionPopup m_getItemPopup = null;
        [SerializeField]
        private ButtonTrigger m_skipItemTrigger = null;
        #endregion インスペクター

        #region メンバー変数
        /// <summary>
        /// Reward master entry of the page on screen. UpdatePage reloads from it, so a page must
        /// have been shown first.
        /// </summary>
        private MissionRewardParam m_currentPageParam = null;
        private readonly ItemIconPool m_itemIconPool = new ItemIconPool();

        /// <summary>
        /// Set by Init when the toggles report that there is nothing to show.
        /// </summary>
        public bool m_isNotOpen = false;
        /// <summary>
        /// Passed to WaitWithCondition in ShowRewardGet together with the skip condition.
        /// </summary>
        private int m_waitRewardTime = 6;

        /// <summary>
        /// Handed to the toggles, which invoke it with a title id when a toggle is turned on.
        /// </summary>
        private event Action<int> m_changePageAction;
        #endregion メンバー変数

        #region 初期化メソッド
        /// <summary>
        /// 初期化
        /// </summary>
        /// <returns></returns>
        public IEnumerator Init()
        {
            //アイコン変更
            m_completeImg.enabled = false;

            //イベントの登録
            m_changePageAction += InvokePageUpdate;

            //報酬の初期化
            yield return m_missionReward.Setup();

            // The event is passed by value, so the handler must be added before this call.
            // Otherwise the toggles would receive null.
            m_selectToggles.Setup(m_changePageAction);
            if (m_selectToggles.m_isAllClear)
            {
                m_isNotOpen = true;
                yield break;
            }

            // Turning on the first toggle fires its listener, which calls InvokePageUpdate for
            // that title.
            m_selectToggles.InitCurrentButton(m_selectToggles.GetTopPageTitleId());
        }
        /// <summary>
        /// UIを更新
        /// </summary>
        /// <param name="titleId"></param>
        private void InvokePageUpdate(int titleId)
        {
            // This title's reward entry, which also supplies the page name.
            MissionRewardParam currentPageParam = m_missionReawrdModel.param.FirstOrDefault(x => x.titleId == titleId);

            m_currentPageParam = currentPageParam;
            int count;

            //ミッションリストの初期化
            foreach (MissionList list in m_missionLists)
            {
                // Every row is hidden first, so slots beyond this title's mission count stay
                // empty.
                list.ObjEnable(false);
            }

            //ページ名の変更
            m_pageName.text = currentPageParam.titleName;

            //報酬の変更
            m_missionReward.ShowReward(currentPageParam.reward, currentPageParam.rewardCount);

            //ミッションのUI変更
            count = 0;
            foreach (MissionParam param in m_missionModel.GetMissionList(titleId))
            {
                //配置数以上は何もせず終了
                if (count >= m_missionLists.Count)
                {
                    // Missions beyond the number of placed rows are not shown. Example: with 5
                    // rows, the sixth mission is dropped.
                    break;
                }

                m_missionLists[count].UpdateUI(param);
                count++;
            }

            //表示の変更
            m_completeImg.enabled = XrpcDataManager.Instance.MissionData.IsAllClear(titleId);
        }
        /// <summary>
        /// 再読み込み
        /// </summary>
        public void UpdatePage()
        {
            InvokePageUpdate(m_currentPageParam.titleId);
        }
        #endregion 初期化メソッド

        #region 報酬処理メソッド
        public IEnumerator LoadRewardPage(int titleId)
        {
            // Both reward methods do nothing unless the popup and the skip trigger are assigned.
            if (m_getItemPopup == null || m_skipItemTrigger == null)
            {
                yield break;
            }

            MissionRewardParam param = MasterDataManager.GetInstance().MissionReward.GetMissionRewardParam(titleId);
            var List = new List<string> { param.reward };
            // Loads only this title's reward icon into the page's own pool, and the popup is then
            // given that pool.
            yield return m_itemIconPool.Reload(List);
            m_getItemPopup.ItemIconPool = m_itemIconPool;
            InvokePageUpdate(titleId);
            foreach (MissionList list in m_missionLists)
            {
                list.EnableTextBtn(false);
            }
            m_selectToggles.EnabaleToggles(false);

            // The sound is silenced before the selection change below, so switching to the reward
            // page plays no sound.
            m_selectToggles.m_isAllSilent = true;
            // Turns on this title's toggle; its listener calls InvokePageUpdate again.
            m_selectToggles.InitCurrentButton(titleId);
        }
        public IEnumerator ShowRewardGet(int titleId)
        {
            if (m_getItemPopup == null || m_skipItemTrigger == null)
            {
                yield break;
            }

            MissionRewardParam param = MasterDataManager.GetInstance().MissionReward.GetMissionRewardParam(titleId);
            m_getItemPopup.Rebuild(param.reward, param.rewardCount, $"ミッション「{param.titleName}」をクリアした", null);
            m_getItemPopup.Open();
            // The output flag and the input wait begin only after the popup has fully appeared.
            yield return new WaitUntil(() => m_getItemPopup.IsAppeared);

            UJKIO.SetBoolean(BooleanOutputType.MissionFinished, true);

            // The condition reports true on the skip trigger, which also plays a confirm sound, or
            // on the decide input.
            yield return new WaitWithCondition(m_waitRewardTime, () =>
            {

                if (m_skipItemTrigger.IsTriggered)
                {
                    UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                    return true;
                }

                return UJKIO.IsDecideTrigger();
            });

            m_getItemPopup.Close();
            // Gives the popup time to close before the caller continues.
            yield return new WaitForSeconds(1);
        }
        #endregion 報酬処理メソッド

        #region 消滅時メソッド
        private void OnDestroy()
        {
            m_changePageAction -= InvokePageUpdate;
            // Releases the icon loaded by LoadRewardPage.
            m_itemIconPool.Dispose();
        }
        #endregion 消滅時メソッド

    }
}
