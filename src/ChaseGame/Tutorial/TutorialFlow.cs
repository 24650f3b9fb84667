/*
 * Runs the tutorial script phase by phase. Whenever the common event announces a phase change, it
 * picks the step object that owns that phase (introduction, basic action, human-side rules or
 * oni-side rules) and starts that object's StartStep for the phase as a coroutine on this
 * component. Init must be called with the common event first; the handler is added there or in
 * OnEnable, removed in OnDisable and OnDestroy, and guarded by a flag. Running becomes true after
 * any listed phase and false after Tutorial_Finish or an unlisted phase.
 */
using UnityEngine;

namespace ChaseGame.Tutorial
{
    /// <summary>
    /// チュートリアル全体の進行
    /// </summary>
    public class TutorialFlow : MonoBehaviour
    {
        private TutorialIntroduction introduction;

        private TutorialBasicAction basicAction;

        private TutorialOniAction oniAction;

        private TutorialHitoAction hitoAction;

        private TutorialCommonEvent CommonEvent;

        // イベント追加と削除の判定に使用するフラグが無いと、二重追加になる可能性がある
        private bool isRegistered = false;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="ce"></param>
        public void Init(TutorialCommonEvent ce)
        {
            // CommonEvent must be set before SetMethod, because SetMethod does nothing while it is
            // null. That is why the registration in OnEnable, which can run before Init, is
            // repeated here.
            CommonEvent = ce;
            SetMethod();

            // The step objects are created fresh on every Init call.
            introduction = new TutorialIntroduction();
            basicAction = new TutorialBasicAction();
            oniAction = new TutorialOniAction();
            hitoAction = new TutorialHitoAction();
        }

        Coroutine m_currentCoroutine;

        #region スクリプト制御

        /// <summary>
        /// 再生が始まったフラグ（チュートリアルが再生中か？）
        /// </summary>
        bool isRunning = false;
        public bool Running
        {
            get { return isRunning; }
        }

        void OnEnable()
        {
            SetMethod();
        }
        void OnDisable()
        {
            ResetMethod();
        }
        void OnDestroy()
        {
            ResetMethod();
        }
        #endregion

        #region メソッド操作
        private void SetMethod()
        {
            // Adds the handler once; the flag keeps OnEnable after Init, or a later re-enable,
            // from adding it twice.
            if (CommonEvent != null && !isRegistered)
            {
                CommonEvent.OnChangePhase += OnChangePhase;
                isRegistered = true;
            }
        }
        private void ResetMethod()
        {
            // Removing only when registered lets OnDisable and OnDestroy both run without a second
            // removal.
            if (CommonEvent != null && isRegistered)
            {
                CommonEvent.OnChangePhase -= OnChangePhase;
                isRegistered = false;
            }
        }

        /// <summary>
        /// フェーズ変更時のコマンド再生
        /// </summary>
        /// <param name="phase"></param>
        private void OnChangePhase(TutorialPhase phase)
        {
            // Set before the switch and cleared again only for Tutorial_Finish or an unlisted
            // phase.
            isRunning = true;
            
            switch (phase)
            {
                // Each case returns right after starting the coroutine, so this handler never
                // waits for a step to finish.
                case TutorialPhase.Introduction_In:
                case TutorialPhase.Introduction_CutIn:
                case TutorialPhase.Introduction_Main:
                case TutorialPhase.Introduction_Comic:
                case TutorialPhase.Introduction_End:
                    StartCoroutine(introduction.StartStep(phase));
                    break;

                case TutorialPhase.BasicAction_In:
                case TutorialPhase.BasicAction_Camera:
                case TutorialPhase.BasicAction_CameraForward:
                case TutorialPhase.BasicAction_Fingering:
                case TutorialPhase.BasicAction_Walk:
                case TutorialPhase.BasicAction_Jump:
                case TutorialPhase.BasicAction_Sliding:
                case TutorialPhase.BasicAction_Dash:
                case TutorialPhase.BasicAction_End:
                    StartCoroutine(basicAction.StartStep(phase));
                    break;

                // The start and end of the rule explanation are grouped with the human-side steps,
                // not with the oni ones.
                case TutorialPhase.ExplainRule_RuleIn:
                case TutorialPhase.ExplainRule_HitoRoleChange:
                case TutorialPhase.ExplainRule_HitoRuleIn:
                case TutorialPhase.ExplainRule_HitoGetItem:
                case TutorialPhase.ExplainRule_HitoUseItem:
                case TutorialPhase.ExplainRule_HitoCheckPoint:
                case TutorialPhase.ExplainRule_HitoChargePoint:
                case TutorialPhase.ExplainRule_HitoEscape:
                case TutorialPhase.ExplainRule_End:
                    StartCoroutine(hitoAction.StartStep(phase));
                    break;

                case TutorialPhase.ExplainRule_OniIn:
                case TutorialPhase.ExplainRule_Attack:
                case TutorialPhase.ExplainRule_Skill1:
                case TutorialPhase.ExplainRule_Skill2:
                case TutorialPhase.ExplainRule_FreeAttack:
                case TutorialPhase.ExplainRule_OniOut:
                    StartCoroutine(oniAction.StartStep(phase));
                    break;
                case TutorialPhase.Tutorial_Finish:
                default:
                    isRunning = false;
                    break;
            }
        }

        #endregion
    }
}
