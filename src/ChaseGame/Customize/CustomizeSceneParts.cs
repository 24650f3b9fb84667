/*
 * Base for each customize subscene. On Start it points the canvas at the shared camera, then runs
 * CoIn, CoMain and CoOut in that order, each to its end before the next begins. CoIn runs the
 * all-screen WipeOut and resumes the shared timer. CoOut pauses the timer, plays a closing wipe
 * chosen by whether the flow is leaving the customize scenes, waits for it and calls Exit.
 * Subclasses supply CoMain and override the others, yielding the base versions to keep the wipe
 * and timer handling.
 */
using System.Collections;
using ChaseGame.UserData;
using UnityEngine;

namespace ChaseGame.Customize
{
    public abstract class CustomizeSceneParts : SceneStackBase
    {
        [SerializeField]
        private Canvas m_mainCanvas;

        protected abstract IEnumerator CoMain();

        /// <summary>
        /// Unity runs Start as a coroutine because it returns IEnumerator; the camera is set only
        /// when both the shared camera and the canvas are assigned.
        /// </summary>
        protected virtual IEnumerator Start()
        {
            // キャンバスのカメラ設定
            if (CustomizeSceneData.MainCamera != null &&
                m_mainCanvas  != null)
            {
                m_mainCanvas.worldCamera = CustomizeSceneData.MainCamera;
            }

            yield return CoPartsFlow();
        }

        protected IEnumerator CoPartsFlow()
        {
            yield return CoIn();
            yield return CoMain();
            yield return CoOut();
        }

        /// <summary>
        /// 立ち上がり演出
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerator CoIn()
        {
            // The timer resumes only after the wipe has finished on all screens, so the countdown
            // does not run during the transition.
            WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.SCREEN_ALL);
            yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.SCREEN_ALL);

            CustomizeSceneData.TimerSystem?.ResumeTimer();
        }

        /// <summary>
        /// 終了演出
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerator CoOut()
        {
            // Paused before the wipe, so time spent in the exit transition is not counted.
            CustomizeSceneData.TimerSystem?.PauseTimer();

            // The leaving branch is taken when the step is NextScene or the timer has run out; for
            // example, a timeout while Step is still Customize also takes it.
            if (CustomizeSceneData.Step == CustomizeSelectRoot.CustomizeStep.NextScene ||
               (CustomizeSceneData.TimerSystem != null && CustomizeSceneData.TimerSystem.IsFinish))
            {
                bool privateMatch   = TestModeSkeleton.CabinetManager.Game.unSaveData.PrivateMatch == TestModeSkeleton.CabinetDef.GameOptionsDef.PrivateMatch.MATCH_ON;
                bool rankingMatch   = XrpcDataManager.Instance.UserPlay.MatchingRank == GameConstants.MatchingRank.RANKING;
                bool casualMatch    = (GameConstants.Mode.CasualMatch == XrpcDataManager.Instance.UserCustomize.SelectMode);
                bool isNizMode      = false;

                var dataManager     = XrpcDataManager.Instance;

                // フロアモードの魔女チェック
                if (dataManager.UserCustomize.SelectMode == GameConstants.Mode.Floor)
                {
                    // 選択中のフロア
                    int floorId             = dataManager.UserCustomize.SelectFloorID;
                    SakasamaTowerParam param  = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(floorId);
                    // isNizMode is true only in floor mode, and only when the selected floor's
                    // master data has special mode SPECIAL_31.
                    isNizMode = (param.specialMode == SakasamaTowerParam.SPECIAL_TYPE.SPECIAL_31);
                }

                // Private, ranking, casual or that floor mode gets the OUT02 wipe on the Oni
                // screen; any other mode gets OUT_ONITOHITO.
                if (privateMatch || rankingMatch || isNizMode || casualMatch)
                {
                    WipeManager.Instance.WipeIn(WipeType.OUT02, WipeManager.ScreenFlag.SCREEN_ONI);
                }
                else
                {
                    WipeManager.Instance.WipeIn(WipeType.OUT_ONITOHITO, WipeManager.ScreenFlag.SCREEN_ONI);
                }

                WipeManager.Instance.WipeIn(WipeType.IN02, WipeManager.ScreenFlag.SCREEN_HITO);
                yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.SCREEN_ALL);
            }
            else
            {
                // Staying in the customize flow uses OUT_HITOTOONI on the Oni screen; both
                // branches put IN02 on the Hito screen and wait for all screens.
                WipeManager.Instance.WipeIn(WipeType.OUT_HITOTOONI, WipeManager.ScreenFlag.SCREEN_ONI);
                WipeManager.Instance.WipeIn(WipeType.IN02, WipeManager.ScreenFlag.SCREEN_HITO);
                yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.SCREEN_ALL);
            }

            // Exit is called only after the chosen wipe has finished.
            Exit();
        }
    }
}
