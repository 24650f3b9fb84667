/*
 * Root scene of the select and customize flow. Start plays the menu BGM, resets the shared scene
 * data, hands over its camera and timer, and starts the countdown. CoMain sets up the mission
 * window, swaps the loaded voice data for the select and chat labels, and runs the CharacterSelect
 * subscene. It then keeps running CharacterSelect or CustomizeMain as CustomizeSceneData.Step
 * says, until the step is NextScene or the timer runs out. Last, it turns the lamp off, restarts
 * the BGM, unloads the chat label and exits.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using ChaseGame.Timer;
using UnityEngine.SceneManagement;
using System;

namespace ChaseGame.Customize
{
    public class CustomizeSelectRoot : SceneStackBase
    {
        public enum CustomizeStep
        {
            CharacterSelect,
            Customize,
            NextScene,
        }

        /// <summary>
        /// Countdown length passed to TimerSystem.StartTimer in Start.
        /// </summary>
        [SerializeField]
        private float m_limitTime = 60.0f;

        [SerializeField] private TimerSystem    m_timerSystem;
        [SerializeField] private TimerObject    m_timerObject;
        [SerializeField] private Camera         m_mainCamera;
        [SerializeField] private MissionWindow  m_missionWindow;

        // BGMの名前
        private const string c_bgmName = "BGM_SELECT1";

        // Start is called before the first frame update
        void Start()
        {
            UJKAudio.PlayMenuBgm(c_bgmName);

            // ResetData runs before the camera and timer are assigned, so values left from an
            // earlier visit are cleared first and then replaced.
            CustomizeSceneData.ResetData();
            
            CustomizeSceneData.MainCamera = m_mainCamera;
            CustomizeSceneData.TimerSystem = m_timerSystem;

            // m_timerSystem must be assigned; the countdown starts before any subscene loads.
            CustomizeSceneData.TimerSystem.StartTimer(m_limitTime);

            m_timerObject.PlayCountSfx();

            StartCoroutine(CoMain());
        }

        private IEnumerator CoMain()
        {
            yield return m_missionWindow.SetupWindow();

            // With no card entered or a private match on, the mission window is disabled;
            // otherwise it is enabled and its close-limit watcher starts, which is stopped after
            // the loop.
            if (!UJKPlaySession.Instance.isCardEntry || TestModeSkeleton.CabinetManager.Game.unSaveData.PrivateMatch == TestModeSkeleton.CabinetDef.GameOptionsDef.PrivateMatch.MATCH_ON)
            {
                m_missionWindow.EnableSetting = false;
                m_missionWindow.EnableMissionButton(false);
            }
            else
            {
                m_missionWindow.EnableSetting = true;
                m_missionWindow.EnableMissionButton(true);
                m_missionWindow.StartCloseLimitWatcher();
            }

            // Set before the first subscene; unless a subscene changes Step, the loop below does
            // not run and the flow ends after that one CharacterSelect run.
            CustomizeSceneData.Step = CustomizeSelectRoot.CustomizeStep.NextScene;

            UJKIO.SetBoolean(BooleanOutputType.LAMP_25, true);

            // Voice data for every character in the enum is unloaded before the select and chat
            // labels load.
            foreach (GameConstants.Character chara in Enum.GetValues(typeof(GameConstants.Character)))
            {
                UJKAudio.UnloadVox(GameConstants.GetCharacterID(chara));
            }

            bool isFinish = false;
            // Each label load reports completion through its callback; the flag is reset between
            // loads so the second wait does not pass at once.
            UJKAudio.LoadVoxLabel("CharacterSelect", () => { isFinish = true; });
            yield return new WaitUntil(() => isFinish);

            isFinish = false;
            UJKAudio.LoadVoxLabel("Chat", () => { isFinish = true; });
            yield return new WaitUntil(() => isFinish);

            yield return CoExcevScene("CharacterSelect");

            // Runs while Step is not NextScene and a timer exists that has not finished; a null
            // timer also ends the loop.
            while (CustomizeSceneData.Step != CustomizeSelectRoot.CustomizeStep.NextScene && (CustomizeSceneData.TimerSystem != null && !CustomizeSceneData.TimerSystem.IsFinish))
            {
                switch (CustomizeSceneData.Step)
                {
                    case CustomizeSelectRoot.CustomizeStep.CharacterSelect:
                        yield return CoExcevScene("CharacterSelect");
                        break;
                    case CustomizeSelectRoot.CustomizeStep.Customize:
                        yield return CoExcevScene("CustomizeMain");
                        break;
                    // Any step without a subscene of its own waits one frame and checks again.
                    default:
                        yield return null;
                        break;
                }
            }

            m_missionWindow.StopCloseLimitWatcher();

            UJKIO.SetBoolean(BooleanOutputType.LAMP_25, false);

            UJKAudio.PlayMenuBgm(c_bgmName);

            isFinish = false;
            UJKAudio.UnloadVoxLabel("Chat", () => { isFinish = true; });
            yield return new WaitUntil(() => isFinish);

            userData.sceneReturn = CustomizeResult.NON;

            Exit();
        }

        /// <summary>
        /// Starts the named scene through co_scene_stack with a callback that signals the receiver.
        /// It then waits while a scene of that name is valid, and then for the callback. If the
        /// scene is not valid yet at the first check, that wait passes at once and the receiver
        /// wait alone holds the coroutine.
        /// </summary>
        private IEnumerator CoExcevScene(string name)
        {
            UnityEngine.Debug.Log("customize " + name + " start");

            CallbackReceiver callbackReceiver = new CallbackReceiver();

            StartCoroutine(co_scene_stack(name, null, (UserData _ud) => { }, () =>
            {
                callbackReceiver.Callback();
            }));
            
            yield return new WaitWhile(() => SceneManager.GetSceneByName(name).IsValid());
            yield return callbackReceiver;
            
            UnityEngine.Debug.Log("customize " + name + " end");
        }
    }
}
