/*
 * Customize subscene that loads the CustomizeDataUpdate and CustomizeUI scenes additively, then
 * raises Initialize with the selected character and the data manager's data. It waits for the UI
 * to answer with InitComplete before the shared wipe-in. CoMain keeps the scene open until
 * MatchingCustomizeExit (through StepEnd) or the shared timer ends it. CoOut then sets the next
 * step in CustomizeSceneData (NextScene on timeout, CharacterSelect otherwise), unloads both
 * scenes and removes its handlers. The achievement view, when assigned, is filled for the current
 * character and refreshed on each ChangeCharacter event.
 */
using ChaseGame.UserData;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ChaseGame.Customize
{
    public class CustomizeMain : CustomizeSceneParts
    {
        private bool                isChangingRole;
        protected Scene             m_dataUpdate;
        protected Scene             m_mainUi;
        private CustomizeEventHub   m_eventHub;
        private int                 m_charaID;
        /// <summary>
        /// Set only by OnEndInit; CoIn waits on it so the base wipe-in does not start before the UI
        /// reports that it has finished initializing.
        /// </summary>
        private bool                isMainUIInit;
        private MissionWindow       m_missionWindow;
        /// <summary>
        /// Optional; when left unassigned, CoIn skips the view setup and the ChangeCharacter
        /// subscription, and CoOut skips the matching unsubscribe.
        /// </summary>
        [SerializeField]
        private CharacterAchievementView m_achievementView;

        /// <summary>
        /// Becomes true only after InitComplete has been received, just before the base wipe-in
        /// runs.
        /// </summary>
        public bool IsInitFinish { get; set; }

        /// <summary>
        /// Ends the CoMain loop when true; StepEnd sets it on MatchingCustomizeExit, and CoOut sets
        /// it again on the way out.
        /// </summary>
        public bool IsFinish { get; set; }

        protected override IEnumerator CoIn()
        {
            // Reset at the start of each CoIn so flags left from an earlier run cannot skip the
            // waits below.
            isMainUIInit    = false;
            IsFinish        = false;
            IsInitFinish    = false;

            // May be null when no MissionWindow exists in the loaded scenes; CoMain checks for
            // that before each use.
            m_missionWindow = FindObjectOfType<MissionWindow>();

            //Dataロード
            var dataop = SceneLoader.LoadSceneAsync("CustomizeDataUpdate", LoadSceneMode.Additive); yield return dataop;

            // EvenyHubからイベント登録
            GameObject objEventHub = GameObject.Find("CustomizeEventHub");
            // m_eventHub ends up null both when no object has that name and when the object lacks
            // the component.
            m_eventHub = objEventHub?.GetComponent<CustomizeEventHub>();
            if (m_eventHub == null)
            {
                Debug.LogError("CustomizeEventHub not found");
                // Leaves CoIn without the base wipe-in and without setting IsInitFinish.
                yield break;
            }
            // 他のイベントとの整合性を考えて、一度クリアしてから動作させる
            m_eventHub.UiUpdateEvent.InitComplete = null;
            // Subscribed before the UI scene loads, so an InitComplete raised while the UI starts
            // up is not missed.
            m_eventHub.UiUpdateEvent.InitComplete += OnEndInit;

            yield return null;

            //UIロード
            var mainUiOp = SceneLoader.LoadSceneAsync("CustomizeUI", LoadSceneMode.Additive); yield return mainUiOp;

            // The scene handles are read from the finished load operations; CoOut unloads exactly
            // these two scenes.
            m_dataUpdate    = dataop.resource.Scene;
            m_mainUi        = mainUiOp.resource.Scene;

            yield return null;

            // UI初期化開始イベント発行
            m_charaID = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;

            // The null-conditional skips the call when nothing has subscribed; in that case the
            // wait below holds until some other code raises InitComplete.
            m_eventHub.UiUpdateEvent.Initialize?.Invoke(
                0,
                m_charaID,
                CustomizeSceneData.CharaRole,
                XrpcDataManager.Instance.CharaCustomize,
                XrpcDataManager.Instance.UserCustomize,
                XrpcDataManager.Instance.PossessionData);

            // アビリティビュー初期化
            if (m_achievementView)
            {
                CharaStats powerLevelStatus = XrpcDataManager.Instance.StatsData.GetAchievementByCharacter(m_charaID);
                // The display role is mapped to the game role: Oni maps to Oni, and any other
                // value maps to Hito.
                int  ownAccessoryCount      = XrpcDataManager.Instance.PossessionData.GetAccessaryPossesionCountSliceChara(
                    m_charaID,
                    CustomizeSceneData.CharaRole == CustomizeConstants.DisplayRole.Oni ? GameConstants.Role.Oni : GameConstants.Role.Hito
                );
                m_achievementView.Apply(powerLevelStatus, ownAccessoryCount);
                // Subscribed only when the view exists, matching the guarded unsubscribe in CoOut.
                m_eventHub.UiUpdateEvent.ChangeCharacter += OnChangeCharacter;
            }

            // 初期化待ち
            yield return new WaitUntil(() => isMainUIInit);

            // 一応初期化イベントから切り離しておく
            m_eventHub.UiUpdateEvent.InitComplete -= OnEndInit;

            // Set only once the UI has reported InitComplete, and before the shared wipe-in
            // starts.
            IsInitFinish = true;

            yield return base.CoIn();
        }

        /// <summary>
        /// InitComplete handler: it releases the wait in CoIn, then passes MatchingCustomizeVisible
        /// and true to CallbackUtil so listeners show the matching customize display.
        /// </summary>
        private void OnEndInit()
        {
            isMainUIInit = true;
            CallbackUtil.InvokeSafety(m_eventHub.UiUpdateEvent.MatchingCustomizeVisible, true);
        }

        /// <summary>
        /// Recomputes the achievement stats and accessory count for the newly chosen character and
        /// role, using the same Oni/Hito mapping as CoIn, and reapplies them to the view.
        /// </summary>
        private void OnChangeCharacter(int characterID, CustomizeConstants.DisplayRole role, CharaCustomizeData customize)
        {
            // アビリティビュー再初期化
            CharaStats powerLevelStatus = XrpcDataManager.Instance.StatsData.GetAchievementByCharacter(characterID);
            int ownAccessoryCount      = XrpcDataManager.Instance.PossessionData.GetAccessaryPossesionCountSliceChara(
                characterID,
                (role == CustomizeConstants.DisplayRole.Oni ? GameConstants.Role.Oni : GameConstants.Role.Hito)
            );
            m_achievementView.Apply(powerLevelStatus, ownAccessoryCount);
        }

        protected override IEnumerator CoMain()
        {
            // The mission button is enabled only while CoMain runs and is turned off, or its
            // window closed, after the loop.
            if (m_missionWindow != null)
            {
                m_missionWindow.EnableMissionButton(true);
            }

            // Subscribed only for the length of CoMain and removed at its end, so StepEnd runs
            // only while this loop is active.
            m_eventHub.UiUpdateEvent.MatchingCustomizeExit += StepEnd;

            // The condition amounts to "no timer, or the timer has not finished"; with TimerSystem
            // null, only IsFinish can end the loop.
            while (CustomizeSceneData.TimerSystem==null || (CustomizeSceneData.TimerSystem!=null && !CustomizeSceneData.TimerSystem.IsFinish))
            {
                if (IsFinish)
                {
                    break;
                }

                yield return null;
            }

            if (m_missionWindow != null)
            {
                // An open window is closed; otherwise only its mission button is disabled.
                if (m_missionWindow.IsOpen())
                {
                    m_missionWindow.CloseWindow();
                }
                else
                {
                    m_missionWindow.EnableMissionButton(false);
                }
            }

            m_eventHub.UiUpdateEvent.MatchingCustomizeExit -= StepEnd;
        }

        /// <summary>
        /// Writes the current character's customize data (only when SaveNewData's local debug flag
        /// is on) and then ends the CoMain loop.
        /// </summary>
        private void StepEnd()
        {
            SaveNewData(m_charaID);
            IsFinish = true;
        }

        protected override IEnumerator CoOut()
        {
            // 時間切れの場合にはマッチング画面はリセットする
            if ((CustomizeSceneData.TimerSystem != null) && CustomizeSceneData.TimerSystem.IsFinish)
            {
                // On timeout the selected character says its DECIDE1 line with the voice type for
                // the current role, and the flow moves to NextScene.
                if (CustomizeSceneData.CharaRole == CustomizeConstants.DisplayRole.Hito)
                {
                    UJKAudio.PlayCharaVox(UJKAudio.SLOT.VOICE_FOR_PRIVATE, m_charaID, UJKAudio.CharaType.Hito, "DECIDE1");
                }
                else if (CustomizeSceneData.CharaRole == CustomizeConstants.DisplayRole.Oni) // 鬼
                {
                    UJKAudio.PlayCharaVox(UJKAudio.SLOT.VOICE_FOR_PRIVATE, m_charaID, UJKAudio.CharaType.Oni, "DECIDE1");
                }
                
                CustomizeSceneData.Step = CustomizeSelectRoot.CustomizeStep.NextScene;
            }
            else
            {
                // Without a timeout, CustomizeSelectRoot's loop sees CharacterSelect and runs that
                // subscene again.
                CustomizeSceneData.Step = CustomizeSelectRoot.CustomizeStep.CharacterSelect;
            }

            // The unload calls are not awaited; CoOut moves on in the same frame.
            SceneLoader.UnloadSceneAsync(m_dataUpdate);
            SceneLoader.UnloadSceneAsync(m_mainUi);

            if (m_achievementView != null)
            {
                m_eventHub.UiUpdateEvent.ChangeCharacter -= OnChangeCharacter;
            }

            // Set here too, so IsFinish is true after CoOut even when the timer, not StepEnd,
            // ended CoMain.
            IsFinish = true;

            yield return base.CoOut();
        }

        /// <summary>
        /// Does nothing unless DebugIO.LoadLocalCustomize is set. Otherwise the id is cast to the
        /// Character enum, and that enum name becomes the file name under a dressup folder one
        /// level above Application.dataPath.
        /// </summary>
        public static void SaveNewData(int charaID)
        {
            if(DebugIO.LoadLocalCustomize)
            {
                GameConstants.Character chara       = (GameConstants.Character)(charaID);
                UserCustomizeCharaData customizeData   = XrpcDataManager.Instance.CharaCustomize.GetCharaData(charaID);
                var file                            = Application.dataPath + "/../dressup/" + chara.ToString() + ".json";
                // StringEnumConverter writes enum values as names; Formatting.None keeps the JSON
                // on one line.
                var customizeJson                   = JsonConvert.SerializeObject(customizeData, Formatting.None, new StringEnumConverter());

                // FileMode.Create replaces any existing file of that name; the using block flushes
                // and closes the writer.
                using (var sw = new StreamWriter(new FileStream(file, FileMode.Create)))
                {
                    sw.Write(customizeJson);
                }
            }
        }
    }
}
