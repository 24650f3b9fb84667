/*
 * Drives a distance-based event across one play. Init reads the stored run count. If the count is
 * still below the last threshold, Init finds the current round and its progress and loads the
 * reward icons. PlayOpening shows that round's scene behind the opening shutter. PlayResult adds
 * this play's runs and animates the scene up to the new progress. Finish writes the count back and
 * marks the user data dirty. StartRound and StartRate from Init are reused by PlayOpening and
 * PlayResult, so Init must run first.
 */
using System.Collections;
using System.Collections.Generic;
using UJKNET.UjkXrpcModuleTypes;
using ChaseGame.UserData;
using UnityEngine;

namespace ChaseGame
{
    public class TsubakiEvent : MonoBehaviour, IEventMain
    {
        [SerializeField] EventShutter OPScene;
        [SerializeField] EventShutter FirstScene;
        [SerializeField] EventShutter EDScene;
        [SerializeField] List<TsubakiEventScene> RunStartScenes;
        private ItemIconPool ItemIconPool;

        void Awake()
        {
            ItemIconPool = new();
        }
        void OnDestroy()
        {
            if(ItemIconPool != null)
            {
                ItemIconPool.Dispose();
                ItemIconPool = null;
            }
        }

        // イベント用表示データ（XRPC受信時に取得した内容）
        SystemEventData2304Tsubaki SystemData { get; set; }
        // プレイヤーが保有するイベント進行データ
        Event2304Data UserData => XrpcDataManager.Instance.EventData.Event2304;

        // イベント開催状態
        public bool IsOpen { get; private set; }
        // 初回イベント状態
        public bool IsFirstEvent { get => !UserData.isStartEvent; set => UserData.isStartEvent = !value; }
        // マイルタイム累計距離
        public int RunCount { get; set; }
        /// <summary>
        /// Round index and progress within that round (0 to 1) before and after this play. Init
        /// sets the start pair and PlayResult sets the end pair.
        /// </summary>
        int StartRound { get; set; }
        int EndRound { get; set; }

        float StartRate { get; set; }
        float EndRate { get; set; }

        // イベント開始処理
        public IEnumerator Init(SystemEventDataBase systemEventData)
        {
            // Any other event data type leaves SystemData unset and IsOpen false.
            if (systemEventData is SystemEventData2304Tsubaki)
            {
                SystemData = systemEventData as SystemEventData2304Tsubaki;

                var maxRunCount = SystemData.distance.Count;

                RunCount = UserData.runDistance;

                IsOpen = CheckEventOpen(SystemData, RunCount);

                if (IsOpen)
                {
                    (StartRound, StartRate) = GetStartCheck(SystemData, RunCount);

                    // 先に表示するトロフィーアイコンを取ってくる
                    yield return ItemIconPool.Reload(SystemData.reward);
                }
            }
        }

        // イベント終了処理
        public IEnumerator Finish()
        {
            IsFirstEvent = false;

            UserData.runDistance = RunCount;

            UserData.dirty = true;

            // とりあえず終了タイミングで使用アイコン分は解放
            ItemIconPool.Dispose();

            OBLAZAAudio.StopBgm("BGM_EVENT4");

            yield return null;
        }

        public IEnumerator PlayOpening()
        {
            if (OPScene != null)
            {
                // 強制暗転
                OPScene.Close(2.6f);

                // BGM変更
                OBLAZAAudio.PlayMenuBgm("BGM_EVENT4");

                // The round scene is initialised only after the shutter reports closed.
                // RunStartScenes needs an entry for every round index that GetStartCheck can
                // return.
                yield return new WaitUntil(() => OPScene.IsClosed);

                // 第1マイルスタート演出
                yield return RunStartScenes[StartRound].Init(ItemIconPool, SystemData.reward, SystemData.period_message, StartRate);

                // オープニング演出
                yield return OPScene.Open();

                // 初回チュートリアル
                if (IsFirstEvent)
                {
                    FirstScene.Close(3.0f);
                    yield return FirstScene.Open();
                }
            }
        }

        // ポストプレイ
        public IEnumerator PlayResult(IResultInfo resultInfo)
        {
            // 実施回数取得
            RunCount += GetRunCount(resultInfo);

            (EndRound, EndRate) = GetResultCheck(SystemData, RunCount);

            // Only the StartRound scene is returned, so the run animation plays once, going from
            // StartRate to EndRate.
            var list = GetPlayScene(StartRound, EndRound);
            if (list != null && list.Count > 0)
            {
                foreach (var scene in list)
                {
                    yield return scene.PlayRunAnim(StartRate, EndRate);
                }
            }
        }

        public IEnumerator PlayModeSelect()
        {
            // なにもしない

            yield return null;
        }
        public IEnumerator PlayEnding()
        {
            if(EDScene != null)
            {
                // 強制暗転
                EDScene.Close();

                yield return new WaitUntil(() => EDScene.IsClosed);
            }
        }
        #region UserFunc
        // 実施回数を計算（骨格）
        int GetRunCount(IResultInfo result)
        {
            // Each finished play counts as one run.
            return 1;
        }

        // 開催開始位置
        (int round, float rate) GetStartCheck(SystemEventData2304Tsubaki system, int runCount)
        {
            // Finds the first threshold strictly above runCount. round is that threshold's index,
            // and rate is the share of the gap from the previous threshold. For example,
            // thresholds 10, 25, 40 with 25 runs give round 2 at 0 / 15 = 0. Init calls this only
            // while the event is open, so the last threshold is above runCount and a match is
            // always found.
            float remainCount = runCount;

            float roundDistance = 0f;
            int round = 0;
            int prevDistance = 0;

            foreach (var distance in system.distance)
            {
                if(distance > runCount)
                {
                    roundDistance = distance - prevDistance;
                    remainCount -= prevDistance;
                    break;
                }

                round++;
                prevDistance = distance;
            }

            return (round, remainCount / roundDistance);
        }
        // リザルト開始位置
        (int round, float rate) GetResultCheck(SystemEventData2304Tsubaki system, int runCount)
        {
            // Uses >= so that a count landing exactly on a threshold stays in the round it
            // completes. With thresholds 10, 25, 40 and 25 runs this gives round 1 at 15 / 15 =
            // 1.0, which makes the scene play its rewards. The next GetStartCheck then puts 25 in
            // round 2 at 0.
            float remainCount = runCount;

            float roundDistance = 0f;
            int round = 0;
            int prevDistance = 0;

            foreach (var distance in system.distance)
            {
                if (distance >= remainCount)
                {
                    roundDistance = distance - prevDistance;
                    remainCount -= prevDistance;
                    break;
                }

                round++;
                prevDistance = distance;
            }

            return (round, remainCount / roundDistance);
        }

        // イベント開催有無
        bool CheckEventOpen(SystemEventData2304Tsubaki system, int runCount)
        {
            // The event is open while the last threshold is above the count, so reaching that
            // threshold closes it.
            return system.distance[^1] > runCount;
        }
        List<TsubakiEventScene> GetPlayScene(int startRound, int endRound)
        {
            List<TsubakiEventScene> list = new();

            list.Add(RunStartScenes[startRound]);

            return list;
        }
        #endregion
    }
}
