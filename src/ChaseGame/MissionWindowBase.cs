/*
 * Animated window that opens and closes through a three-state machine. SetupWindow must run first:
 * it resets the state, hooks the close button and subscribes to the Open and Close animation
 * events. Those events are the only way out of MOVING. The open, close and toggle requests each
 * start PlayWindowAnim, given the state being left: CLOSE plays "in" and starts the subclass's
 * UpdateInput, and OPEN plays "out" and stops it. A request is ignored while the state is MOVING
 * or another animation coroutine is running. Subclasses hook Init, BeforeOpenSetUp,
 * BeforeCloseSetUp and UpdateInput, and m_isNotOpen can block animation altogether.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ChaseGame
{
namespace Mission
{
    public class MissionWindowBase : MonoBehaviour
    {
        [SerializeField] Animator m_windowAnim = null;
        [SerializeField] Button m_CloseButton = null;
        [SerializeField] AnimationEventManager m_AEManager = null;

        /// <summary>
        /// Non-null while an open or close runs; it blocks overlapping requests until
        /// PlayWindowAnim clears it.
        /// </summary>
        Coroutine m_windowAnimCo = null;
        /// <summary>
        /// Input coroutine started when opening and stopped when closing.
        /// </summary>
        protected Coroutine m_windowInputCo = null;

        /// <summary>
        /// Holds MOVING from the trigger until the matching animation event.
        /// </summary>
        WINDOW_STATE m_winState = WINDOW_STATE.CLOSE;

        /// <summary>
        /// When true, PlayWindowAnim returns without animating; Init resets it to false.
        /// </summary>
        protected bool m_isNotOpen = false;

        public IEnumerator SetupWindow()
        {
            m_winState = WINDOW_STATE.CLOSE;
            m_CloseButton.onClick.AddListener(CloseWindow);
            m_windowAnimCo = null;
            m_windowInputCo = null;


            // The animation events end the MOVING state, so the window's animations must fire
            // them.
            m_AEManager.Subscribe(AnimationEventManager.AnimationSignal.Open, () =>
            {
                m_winState = WINDOW_STATE.OPEN; ;
            });

            m_AEManager.Subscribe(AnimationEventManager.AnimationSignal.Close, () =>
            {
                m_winState = WINDOW_STATE.CLOSE; ;
            });

            // Subclass setup runs after the subscriptions exist.
            yield return Init();
        }

        //初期化処理
        protected virtual IEnumerator Init()
        {
            yield return null;
            // Cleared one frame after Init starts.
            m_isNotOpen = false;
        }



        //ウィンドウ開く
        public void OpenWindow()
        {
            if (m_winState == WINDOW_STATE.MOVING || m_windowAnimCo != null)
            {
                return;
            }
            //ウィンドウ開く演出
            m_windowAnimCo = StartCoroutine(PlayWindowAnim(WINDOW_STATE.CLOSE));
        }

        //ウィンドウ閉じる
        public void CloseWindow()
        {
            //ウィンドウアニメ中は何もしない
            if (m_winState == WINDOW_STATE.MOVING || m_windowAnimCo != null)
            {
                return;
            }
            //ウィンドウ閉じる演出
            m_windowAnimCo = StartCoroutine(PlayWindowAnim(WINDOW_STATE.OPEN));
        }

        protected void JudgeOpenWindow()
        {
            //ウィンドウアニメ中は何もしない
            if (m_winState == WINDOW_STATE.MOVING || m_windowAnimCo != null)
            {
                return;
            }

            // Toggles the window: a closed window opens and an open window closes.
            m_windowAnimCo = StartCoroutine(PlayWindowAnim(m_winState));
        }

        protected virtual void BeforeOpenSetUp()
        {
            return;
        }
        protected virtual void BeforeCloseSetUp()
        {
            return;
        }

        protected virtual IEnumerator UpdateInput()
        {
            yield return null;
        }

        //ウィンドウ開閉アニメーションを再生
        IEnumerator PlayWindowAnim(WINDOW_STATE state)
        {
            // The one-frame delay means m_isNotOpen set in the same frame still blocks the
            // animation.
            yield return null;
            if(m_isNotOpen == true)
            {
                m_windowAnimCo = null;
                yield break;
            }
            switch (state)
            {
                case WINDOW_STATE.CLOSE:
                    BeforeOpenSetUp();
                    m_windowAnim.SetTrigger("in");
                    UJKAudio.PlaySfx("SFX_SYS_WINDOW1");
                    m_windowInputCo = StartCoroutine(UpdateInput());
                    break;
                case WINDOW_STATE.OPEN:
                    BeforeCloseSetUp();
                    m_windowAnim.SetTrigger("out");
                    UJKAudio.PlaySfx("SFX_SYS_WINDOW2");
                    if (m_windowInputCo != null)
                    {
                        StopCoroutine(m_windowInputCo);
                        m_windowInputCo = null;
                    }
                    break;

                // MOVING matches no case, so nothing plays and the coroutine slot is freed.
                default:
                    m_windowAnimCo = null;
                    yield break;
            }

            // Set after the trigger; only the Open or Close animation event replaces it.
            m_winState = WINDOW_STATE.MOVING;
            //1フレーム後にアニメーションが開始されるためここにWSを噛ませておく。
            yield return null;
            yield return new WaitWhile(() => m_winState == WINDOW_STATE.MOVING);

            // Clearing the slot lets the next open or close request through.
            m_windowAnimCo = null;
        }

        //state取得用関数
        public bool IsOpen()
        {
            if (m_winState != WINDOW_STATE.OPEN)
            {
                return false;
            }

            return true;
        }
        public bool IsMoving()
        {
            if (m_winState != WINDOW_STATE.MOVING)
            {
                return false;
            }

            return true;
        }
        public bool IsClose()
        {
            if (m_winState != WINDOW_STATE.CLOSE)
            {
                return false;
            }

            return true;
        }

        public bool GetisNotOpen()
        {
            return m_isNotOpen;
        }
        /// <summary>
        /// Shows or hides the close button's GameObject.
        /// </summary>
        public void EnableCloseButton(bool flag)
        {
            m_CloseButton.gameObject.SetActive(flag);
        }

        protected virtual void OnDestroy()
        {
            m_windowAnimCo = null;
            m_windowInputCo = null;
            // Drops the animation event subscriptions and the close listener added in SetupWindow.
            m_AEManager.ReleaseAll();
            m_CloseButton.onClick.RemoveListener(CloseWindow);
        }

    }
}
}
