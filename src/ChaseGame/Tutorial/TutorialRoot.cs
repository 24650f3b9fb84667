/*
 * Runs the tutorial scene from start to exit as one coroutine chain. Start clears the shared
 * TutoData and runs CoMain, which loads the sub-scenes and sounds, wires TutoData, the event hubs
 * and the controller, and picks the start phase. It then starts the follow camera and waits until
 * the tutorial flow stops running. CoOut then wipes the screen, tears down the run, audio and
 * sub-scenes and sets IsFinish before Exit. Later steps read the timer, UI and hub that earlier
 * steps stored in TutoData, so the order of the steps matters.
 */
using System.Collections;
using CheckPoint = CheckPointMlapi;
using ChaseGame.Timer;
using ChaseGame.VoicePlay;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ChaseGame.Tutorial
{
    /// <summary>
    /// チュートリアルのルート
    /// </summary>
    public class TutorialRoot : SceneStackBase
    {
        #region 属性

        /// <summary>
        /// 開始フェーズ
        /// </summary>
        public TutorialPhase StartPhase { get; set; }

        /// <summary>
        /// False from the start of loading until CoOut has unloaded both sub-scenes, then true.
        /// </summary>
        public bool IsFinish { get; private set; }
        
        [SerializeField]
        private ChaseGame.Timer.TimerSystem m_timerSystem;
        
        [SerializeField]
        private System.TutorialDataSet m_tutorialDataSet;
        [SerializeField]
        private TutorialController FTutorialController;
        [SerializeField]
        private TutorialDataAccess FTutorialDataAccess;
        [SerializeField]
        private TutorialPresenter FTutorialPresenter;

        public global::System.Collections.Generic.Dictionary<int, CheckPoint> CheckPoints { get; private set; }

        [SerializeField] private TutorialFlow tutorialFlow;

        /// <summary>
        /// Found in the TutorialRun sub-scene once it has loaded; CoOut calls FinalizeTutorial on
        /// it.
        /// </summary>
        private TutorialRun m_tutorialRun;

        #endregion

        #region 関数
        #region unity function

        protected void Start()
        {
            // Clears anything left in TutoData before any step reads it.
            TutoData.ResetTutoData();

            StartCoroutine(CoMain());
        }

        private void OnDisable()
        {
            // Disposes the dialog before the reset below drops the reference to it.
            TutoData.TutorialUI.InfoDialog?.Dispose();
            TutoData.ResetTutoData();
            UJKAudio.StopBattleBgm(0.5f);
            UJKAudio.StopBattleSubBgm();
        }
        #endregion

        /// <summary>
        /// The steps run strictly in sequence: CoSetUp needs the sub-scenes and TutorialRun from
        /// CoLoadData, and CoIn sets StartPhase before it is announced below.
        /// </summary>
        private IEnumerator CoMain()
        {
            yield return CoLoadData();

            yield return CoSetUp();

            yield return CoIn();

            //カメラを切り替える
            var eventHub = FindObjectOfType<NetworkingEventHub>();
            var client = TutoData.EventHub.GameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit();
            var danger = TutoData.EventHub.GameMainDataStores.RuleJudgements.ClientDanger;
            eventHub.FollowCameraEventHub.CameraStart?.Invoke(client, danger);
            // Announces the phase chosen in CoIn, so the tutorial begins there.
            TutoData.EventHub.TutorialCommonEventHub.OnChangePhase?.Invoke(StartPhase);

            //終了条件
            yield return new WaitWhile(() =>
            {
                //チュートリアルフローが終了している、またはデバッグビルドでESCキーが押された時
                return tutorialFlow.Running &&
                       (!Input.GetKey(KeyCode.Escape) || !Debug.isDebugBuild);
            });
            
            // Reached once tutorialFlow.Running turns false, or, in a debug build only, while
            // Escape is held.
            yield return CoOut();
            Exit();
        }

        private IEnumerator CoLoadData()
        {
            IsFinish = false;
            MasterDataManager.LoadMasterData();
            AddSubScene("TutorialGameUI");
            // WaitWhile checks every frame until the sub-scene reports it is loaded.
            yield return new WaitWhile(() => !SceneManager.GetSceneByName("TutorialGameUI").isLoaded);
            
            AddSubScene("TutorialRun");
            yield return new WaitWhile(() => !SceneManager.GetSceneByName("TutorialRun").isLoaded);

            //サウンド読み込み
            var loaderTutoSfx = new CallbackReceiver();
            UJKAudio.LoadSfx(UJKAudio.SfxKind.Tutorial, loaderTutoSfx.Callback);
            // The receiver's Callback is handed to the loader, and the receiver itself is yielded
            // as the wait for the tutorial sounds.
            yield return loaderTutoSfx;

            m_tutorialRun = FindObjectOfType<TutorialRun>();
            // Setup must not start until TutorialRun reports it has started.
            yield return new WaitUntil(() => m_tutorialRun.IsStarted);
        }

        private IEnumerator CoSetUp()
        {
            //init
            TutoData.Timer = m_timerSystem;
            TutoData.DataSet = m_tutorialDataSet;
            // The intro's cut scenes play on the cut-scene manager of the run scene.
            TutoData.TutorialCutMng = FindObjectOfType<CutSceneMng>();
            TutoData.TutorialUI = GameObject.Find("TutorialUI").GetComponent<TutorialGameUI>();
            
            var playerUnitRoot = FindObjectOfType<BattlePlayerUnitRoot>();
            playerUnitRoot.BattlePlayerUnit(0);
            
            var tutoUI = GameObject.Find("TutoUIManager").GetComponent<TutorialChaseGameUI>();
            tutoUI.SetEvent(TutoData.EventHub.TutorialUIEventHub, TutoData.EventHub.TutorialCommonEventHub);
            tutoUI.SetTimerEvent(TutoData.EventHub.TutorialUIEventHub);

            TutoData.TutorialUI.InfoDialog.SetButtonEvent(TutoData.EventHub.TutorialCommonEventHub);

            tutorialFlow.Init(TutoData.EventHub.TutorialCommonEventHub);
            
            yield return null;

            // After one frame, the hub found in the loaded scenes is stored in TutoData and passed
            // to the data access, presenter and use case below.
            TutoData.EventHub = FindObjectOfType<TutorialEventHub>();
            
            var netEVH = FindObjectOfType<NetworkingEventHub>();
            FTutorialDataAccess.SetEventHub(TutoData.EventHub);
            FTutorialPresenter.SetEvent(TutoData.EventHub, netEVH);
            FTutorialController.UseCase = new TutorialUseCase(TutoData.EventHub, FTutorialPresenter, FTutorialDataAccess);

            TutoData.TutorialStageMng = GameObject.Find("Stage").GetComponent<TutorialStage>();
            TutoData.TutorialStageMng.StartTurorial(TutoData.EventHub.TutorialCommonEventHub);
            // Player 0 goes to the stage's start point, and every other unit slot is parked at
            // UnuseCharaPosition; with four units that is indices 1 to 3.
            playerUnitRoot.WarpToMatchMakePosition(0, TutoData.TutorialStageMng.StartPoint);
            for (var i = 1; i < playerUnitRoot.BattlePlayerUnits.Length; i++)
            {
                playerUnitRoot.WarpToMatchMakePosition(i, TutoData.TutorialStageMng.UnuseCharaPosition);    
            }
            

            var guiER = FindObjectOfType<GameUIEventReceiver>();
            Debug.Log($"{GetType()} guiER:[{guiER}]");

            var bcvER = FindObjectOfType<BattleConditionVoiceEventReceiver>();
            Debug.Log($"{GetType()} bcvER:[{bcvER}]");

            UJKAudio.PlayMenuBgm("BGM_TUTORIAL");
            
            bool isConstrollerStartFinish = false;
            // The callback sets the local flag, so the WaitUntil below holds setup until
            // ActionStart reports it has finished.
            FTutorialController.ActionStart(guiER, bcvER, () => isConstrollerStartFinish = true);
            yield return new WaitUntil(() => isConstrollerStartFinish);
            
            // Enters the Game phase, using this object's hash code as the key.
            TutoData.EventHub.GameMainDataStores.PhaseStore.OnStateEnter(GameMainPhaseDefine.Phase.Game, this.GetHashCode());
            
            GameObject.Find("Stage").GetComponent<TutorialInvisibleCheckPointManager>().SetEvent(TutoData.EventHub.TutorialCommonEventHub);

            // Runs beside CoMain and is not waited on; it loops until TutoData.Timer is null.
            StartCoroutine(CoUpdateTimer());
        }

        private IEnumerator CoUpdateTimer()
        {
            // Starts from the current value, so the first event is sent only at the first change.
            var beforeTime = TutoData.Timer.NowInt;
            while (TutoData.Timer != null)
            {
                TutoData.Timer?.SetTickTimeAgingMode(UJKAgingPlayManager.EnableAging && UJKAgingPlayManager.isShortMode);
                
                // Forwards the timer only when its integer value changes; for example, a drop from
                // 10 to 9 sends one event carrying 9, not one event per frame.
                if (beforeTime != TutoData.Timer.NowInt)
                {
                    TutoData.EventHub.TutorialUIEventHub.TutorialTimerEvent?.Invoke(TutoData.Timer.NowInt);
                    beforeTime = TutoData.Timer.NowInt;
                }
                yield return null;
            }
        }

        private IEnumerator CoIn()
        {
            ChaseGame.System.GimmickManager.Instance
                .PlayGimmick(System.GimmickPattern.InGameDirectional);
            
            // With no userData or no sceneArg, the tutorial starts at Introduction_In; otherwise
            // sceneArg is cast to TutorialPhase.
            StartPhase = userData == null || userData.sceneArg == null
                ? TutorialPhase.Introduction_In
                : (TutorialPhase)userData.sceneArg;
            yield return null;
        }

        private IEnumerator CoOut()
        {
            UJKAudio.StopMenuBgm();

            yield return new WaitForSeconds(0.3f);

            WipeManager.Instance.WipeIn(WipeType.AllCutOut, WipeManager.ScreenFlag.Big, false);
            // Teardown waits for the wipe to finish, so it happens behind a covered screen.
            yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.All);

            m_tutorialRun.FinalizeTutorial();

            UJKAudio.StopBattleSubBgm();
            UJKAudio.UnloadSfx(UJKAudio.SfxKind.Tutorial);

            GameObject.Find("Stage").GetComponent<TutorialInvisibleCheckPointManager>().Dispose();
            
            StageLoader.DestroyInstance();
            UnityEngine.SceneManagement.Scene tutorial = SceneManager.GetSceneByName("TutorialGameUI");
            // Each sub-scene is unloaded only while it is still valid, and each unload is awaited
            // before the next one.
            if (tutorial.IsValid())
            {
                yield return SceneManager.UnloadSceneAsync("TutorialGameUI");
            }

            if (SceneManager.GetSceneByName("TutorialRun").IsValid())
            {
                yield return SceneManager.UnloadSceneAsync("TutorialRun");
            }

            CharacterLoader.DestroyInstance();
            TutoData.Timer?.SetTickTimeAgingMode(false);
            // Set last, after the sub-scenes are gone and the timer's aging mode is turned off.
            IsFinish = true;
        }
        #endregion
    }
}
