/*
 * Switches the tutorial's blocking fences on and off as the player reaches checkpoints. SetEvent
 * hooks setActive onto the common event's OnReachDistination, each arrival passes the phase and a
 * progress count, and Dispose unhooks the handler. From ExplainRule_OniIn on, the fences are
 * lifted, with the key-power fences kept up for the skill phases. In earlier phases every fence is
 * raised, and then only the groups the current step still needs open are lowered.
 */
using UnityEngine;
using System;

namespace ChaseGame.Tutorial
{
    /// <summary>
    /// 進めないようにする柵を管理
    /// </summary>
    public class TutorialFence : MonoBehaviour, ITutorialObject, IDisposable
    {
        /// <summary>
        /// 道の最初にあるやつ
        /// </summary>
        [SerializeField] GameObject[] StopFenceStartPoint;

        /// <summary>
        /// 元気くん１回目のジャンプ時に使用
        /// </summary>
        [SerializeField] GameObject[] StopFenceJump1st;

        /// <summary>
        /// 元気くん２回目のジャンプ時に使用
        /// </summary>
        [SerializeField] GameObject[] StopFenceJump2nd;

        /// <summary>
        /// 元気くん１回目のスライディング時に使用
        /// </summary>
        [SerializeField] GameObject[] StopFenceSliding1st;

        /// <summary>
        /// 元気くん２回目のスライディング時に使用
        /// </summary>
        [SerializeField] GameObject[] StopFenceSliding2nd;

        /// <summary>
        /// キーパワーゾーン入口（内側から見たとき）のやつ
        /// </summary>
        [SerializeField] GameObject[] StopFenceKeyPower;

        /// <summary>
        /// Kept so that Dispose can remove the handler from the same event object.
        /// </summary>
        TutorialCommonEvent tutorialCommonEvent;

        public void SetEvent(TutorialCommonEvent tutorialEvent)
        {
            this.tutorialCommonEvent = tutorialEvent;

            tutorialCommonEvent.OnReachDistination += setActive;
        }
        public void Dispose()
        {
            if (tutorialCommonEvent != null)
            {
                tutorialCommonEvent.OnReachDistination -= setActive;
            }
        }

        /// <summary>
        /// Relies on the TutorialPhase values being ordered, since both branches compare phases
        /// with &lt;= rather than matching them one by one.
        /// </summary>
        void setActive(TutorialPhase phase, int progress)
        {
            // For example, ExplainRule_Skill1 turns every fence off and then turns only
            // StopFenceKeyPower back on, while ExplainRule_Attack leaves all of them off.
            if (TutorialPhase.ExplainRule_OniIn <= phase)
            {
                // オニになったら通行制限なし
                SetActiveAllFence(false);
                // Key-power fences come back up only from Skill1 through Skill2 inclusive.
                if (TutorialPhase.ExplainRule_Skill1 <= phase
                 && phase <= TutorialPhase.ExplainRule_Skill2)
                {
                    foreach (var go in StopFenceKeyPower)
                    {
                        go.SetActive(true);
                    }
                }
                return;
            }

            // オニになるまでは囚人と同じ
            SetActiveAllFence(true);

            // Fences that no case lowers stay raised, and in any phase this switch does not list,
            // every group stays raised, including the key-power fences.
            switch (phase)
            {
                // With progress 1, Walk opens the start-point fences; with progress 2 or more it
                // keeps them closed. The key-power fences are opened in all three listed steps.
                case TutorialPhase.BasicAction_Walk:
                    if (progress < 2)
                    {
                        // チェックポイント1を通る前は無効
                        foreach (var go in StopFenceStartPoint)
                        {
                            go.SetActive(false);
                        }
                    }
                    foreach (var go in StopFenceKeyPower)
                    {
                        go.SetActive(false);
                    }
                    break;
                case TutorialPhase.BasicAction_Jump:
                    // Both jump checks share the same threshold, so the two groups open together.
                    // With progress 2, both jump groups open while the start-point and sliding
                    // groups stay closed; at progress 3, both stay closed.
                    if (progress < 3)
                    {
                        // ステッパーの制限回数分ジャンプを完了するまでは無効
                        foreach (var go in StopFenceJump1st)
                        {
                            go.SetActive(false);
                        }
                    }
                    if (progress < 3)
                    {
                        // ステッパーの制限回数分手前のジャンプを完了するまでは無効
                        foreach (var go in StopFenceJump2nd)
                        {
                            go.SetActive(false);
                        }
                    }
                    foreach (var go in StopFenceKeyPower)
                    {
                        go.SetActive(false);
                    }
                    break;
                case TutorialPhase.BasicAction_Sliding:
                    if (progress < 3)
                    {
                        // ステッパーの制限回数分スライディングを完了するまでは無効
                        foreach (var go in StopFenceSliding1st)
                        {
                            go.SetActive(false);
                        }
                    }
                    if (progress < 3)
                    {
                        // ステッパーの制限回数分手前のスライディングを完了するまでは無効
                        foreach (var go in StopFenceSliding2nd)
                        {
                            go.SetActive(false);
                        }
                    }
                    foreach (var go in StopFenceKeyPower)
                    {
                        go.SetActive(false);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// すべての柵の表示状態を切り替え
        /// </summary>
        /// <param name="isActive"></param>
        public void SetActiveAllFence(bool isActive)
        {
            foreach (var go in StopFenceStartPoint)
            {
                go.SetActive(isActive);
            }
            foreach (var go in StopFenceJump1st)
            {
                go.SetActive(isActive);
            }
            foreach (var go in StopFenceJump2nd)
            {
                go.SetActive(isActive);
            }
            foreach (var go in StopFenceSliding1st)
            {
                go.SetActive(isActive);
            }
            foreach (var go in StopFenceSliding2nd)
            {
                go.SetActive(isActive);
            }
            foreach (var go in StopFenceKeyPower)
            {
                go.SetActive(isActive);
            }
        }
    }
}
