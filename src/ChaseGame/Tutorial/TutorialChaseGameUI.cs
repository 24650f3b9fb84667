/*
 * Drives the tutorial game HUD. SetEvent passes the UI and common event objects to each child
 * widget and subscribes three handlers on the UI event. OnDisable disposes the widgets and removes
 * those handlers. A phase change hides the meter items; from the Dying phase on, it also shows the
 * timer and score and moves the frame animator's "status" from 0 to 2. The end of an initialize
 * step then moves it from 2 to 3. SetButtonEnable switches the skill buttons by number, and
 * SetTimerEvent wires only the timer widget.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Tutorial
{
    public class TutorialChaseGameUI : MonoBehaviour
    {
        /// <summary>
        /// どちらでも処理できるボタンの対応付け
        /// </summary>
        public enum SkillButtonType
        {
            /// <summary>
            /// スキル1ボタン
            /// </summary>
            Skill1,
            /// <summary>
            /// スキル2ボタン
            /// </summary>
            Skill2
        }

        /// <summary>
        /// ゲーム画面の枠アニメーター
        /// </summary>
        [SerializeField]
        private Animator gameFrameAnimator;

        /// <summary>
        /// タイマーオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject timerObj;
        /// <summary>
        /// スコアオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject scoreObj;
        /// <summary>
        /// メーター類は非表示にしておく
        /// </summary>
        [SerializeField]
        private GameObject[] m_hideItems;

        /// <summary>
        /// ミニマップUI
        /// </summary>
        [SerializeField]
        private TutorialGameUIMinimap uIMiniMap;

        /// <summary>
        /// ネームプレートUI
        /// </summary>
        [SerializeField]
        TutorialGameUIPlayerNamePlates uINamePlate;

        /// <summary>
        /// 残り人数UI
        /// </summary>
        [SerializeField]
        TutorialGameUIRemainingHito remainingHito;

        /// <summary>
        /// ダッシュゲージUI
        /// </summary>
        [SerializeField]
        TutorialGameUIDashgauge dashgauge;

        /// <summary>
        /// サブモニタUI
        /// </summary>
        [SerializeField]
        TutorialGameUISubMonitor submonitor;

        /// <summary>
        /// ダイアログ送りボタンUI
        /// </summary>
        [SerializeField]
        TutorialGameUINextDialogButton dialogButton;

        /// <summary>
        /// Both are kept from SetEvent. uiEvent is needed so OnDisable can remove the same
        /// handlers, and it is nulled there so a second disable skips that step.
        /// </summary>
        TutorialUIEvent uiEvent;
        TutorialCommonEvent commonEvent;

#pragma warning disable 0649
        [SerializeField]
        private Button uiSkill1Button;

        [SerializeField]
        private Button uiSkill2Button;
#pragma warning restore 0649


        /// <summary>
        /// UIイベントセット
        /// </summary>
        /// <param name="uEvent"></param>
        public void SetEvent(TutorialUIEvent uEvent, TutorialCommonEvent cmnEvent)
        {
            uiEvent = uEvent;
            commonEvent = cmnEvent;

            // ゲームUI表示変更イベントをクリア
            uEvent.ChangeTutorialUIEvent = null;

            // Every widget is optional, so a scene may leave any of them unset and its SetEvent
            // call is skipped.
            uIMiniMap?.SetEvent(uiEvent, commonEvent);
            uINamePlate?.SetEvent(uiEvent, commonEvent);
            dashgauge?.SetEvent(uiEvent, commonEvent);
            submonitor?.SetEvent(uiEvent, commonEvent);
            remainingHito?.SetEvent(uiEvent, commonEvent);
            dialogButton?.SetEvent(uiEvent, commonEvent);
            // The timer and score widgets are found as components on their GameObjects; if either
            // component is absent, the call does nothing.
            timerObj?.GetComponent<TutorialGameUITime>()?.SetEvent(uiEvent, commonEvent);
            scoreObj?.GetComponent<TutorialGameUIScore>()?.SetEvent(uiEvent, commonEvent);

            // The handlers are added with +=. Calling SetEvent twice without an OnDisable in
            // between subscribes them twice, so each event then runs them twice.
            uiEvent.ButtonEnableEvent += SetButtonEnable;
            uiEvent.FinishInitializeStep += OnFinishInitializeStep;
            uiEvent.ChangeGameUIEvent += OnChangeDisplay;
        }

        /// <summary>
        /// スキルボタンの押下有効化を設定する
        /// </summary>
        /// <param name="type">ボタンの種類</param>
        /// <param name="enableFlag">押下を有効にする場合はtrue</param>
        public void SetButtonEnable(int type, bool enableFlag)
        {
            // Only 1 and 2 are handled, and any other value changes nothing. The Button
            // component's enabled flag is switched; the GameObject stays active.
            switch (type)
            {
                case 1:
                    uiSkill1Button.enabled = enableFlag;
                    break;
                case 2:
                    uiSkill2Button.enabled = enableFlag;
                    break;
            }
        }

        public void SetTimerEvent(TutorialUIEvent timerEvent)
        {
            // Drops any handlers already on TutorialTimerEvent, then gives the event object to the
            // timer widget if it is present.
            timerEvent.TutorialTimerEvent = null;
            timerObj?.GetComponent<TutorialGameUITime>()?.SetTimerEvent(timerEvent);
        }

        private void OnDisable()
        {
            uIMiniMap?.Dispose();
            uINamePlate?.Dispose();
            dashgauge?.Dispose();
            submonitor?.Dispose();
            remainingHito?.Dispose();
            dialogButton?.Dispose();
            timerObj?.GetComponent<TutorialGameUITime>()?.Dispose();
            scoreObj?.GetComponent<TutorialGameUIScore>()?.Dispose();

            // Skips the unsubscribe when SetEvent was never called or this component was already
            // disabled once.
            if (uiEvent != null)
            {
                uiEvent.ChangeGameUIEvent -= OnChangeDisplay;
                uiEvent.FinishInitializeStep -= OnFinishInitializeStep;
                uiEvent.ButtonEnableEvent -= SetButtonEnable;
                uiEvent = null;
            }
        }

        private void OnChangeDisplay(TutorialPhase phase)
        {
            //項目非表示
            if(m_hideItems.Length > 0)
            {
                // Runs on every phase change whatever the phase, so these items stay hidden for
                // the whole tutorial.
                foreach(GameObject obj in m_hideItems)
                {
                    obj.SetActive(false);
                }
            }

            //指定フェーズより前はUI演出は表示しない
            bool isDisplay = phase >= TutorialPhase.Dying;

            // The test depends on the declaration order of TutorialPhase: every phase declared
            // after Dying also counts as displayed.
            if (isDisplay == true)
            {
                // The frame goes from 0 to 2 only once. Later calls find 2 or 3 and leave it,
                // while the timer and score are re-activated each time.
                if (gameFrameAnimator.GetInteger("status") == 0)
                {
                    gameFrameAnimator?.SetInteger("status", 2);
                }
                timerObj?.SetActive(true);
                scoreObj?.SetActive(true);
            }
        }

        private void OnFinishInitializeStep(TutorialPhase phase)
        {
            // Only 2 becomes 3. An initialize step that finishes before the frame reached 2 leaves
            // status unchanged.
            if (gameFrameAnimator.GetInteger("status") == 2)
            {
                gameFrameAnimator?.SetInteger("status", 3);
            }
        }
    }
}
