/*
 * Shows a short message window that closes by itself and then runs a callback the caller gave.
 * SetWindowData picks the text from InfoMessageTable, plays the open animation and sound, and
 * starts CoCloseWait. The coroutine closes the window about three seconds after opening, or
 * earlier on a mouse release. A press still held when the window opens is not counted. Close ends
 * the wait at once instead. Both close paths run the stored callback, clear IsOpenWindow and move
 * the animator from the in trigger to the out trigger.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TMPro;
using GameConstants = ChaseGame.GameConstants;

namespace ChaseGame.Customize
{
    public class LvupSettingWindow : MonoBehaviour
    {
        [SerializeField]
        Animator m_animator = default;
        [SerializeField]
        TextMeshProUGUI m_bonusText = default;

        public enum InfoType
        {
            NOT_ENOUGH_BONUS,
            ABILITY_MASTER,
        }

        readonly IReadOnlyDictionary<InfoType, string> InfoMessageTable = new Dictionary<InfoType, string>()
        {
            [InfoType.NOT_ENOUGH_BONUS] = "ボーナス点が不足しています",
            [InfoType.ABILITY_MASTER] = "好きなキャラクターにセット可能になりました",
        };

        /// <summary>
        /// Callback stored by SetWindowData; each of the two close paths runs it when it closes the
        /// window.
        /// </summary>
        Action OutputAction;
        Coroutine m_closeWaitCoroutine;

        internal bool IsOpenWindow { get; set; } = false;

        internal void SetWindowData(InfoType type, Action output)
        {
            this.OutputAction = output;
            // Indexing throws KeyNotFoundException for an InfoType with no table entry; both
            // current values have one.
            m_bonusText.text = InfoMessageTable[type];

            // An out trigger that is still set would fire right after the open animation, so it is
            // cleared before in is set.
            m_animator.ResetTrigger("out");
            m_animator.SetTrigger("in");
            IsOpenWindow = true;
            OBLAZAAudio.PlaySfx("SFX_SYS_WINDOW1");

            // Any earlier wait coroutine is stopped first, so only this one fires the close steps.
            if (m_closeWaitCoroutine != null) StopCoroutine(m_closeWaitCoroutine);
            m_closeWaitCoroutine = StartCoroutine(CoCloseWait());
        }

        IEnumerator CoCloseWait()
        {
            // The deadline is fixed before the held-button wait below, so time spent holding the
            // button counts against the three seconds.
            DateTime limit = DateTime.Now.AddSeconds(3);
            // Skips a press that is still held, so the click that opened the window does not also
            // close it. This wait has no time limit: a button held for four seconds makes the loop
            // below end right after release.
            yield return new WaitUntil(() => !Input.GetMouseButton(0));
            while (DateTime.Now < limit)
            {
                // GetMouseButtonUp is true only on the frame of a release, so this needs a fresh
                // press and release inside the time window.
                if (Input.GetMouseButtonUp(0)) break;
                yield return null;
            }

            // The callback runs before the out animation starts, and IsOpenWindow is still true
            // while it runs.
            this.OutputAction.InvokeSafety();
            OBLAZAAudio.PlaySfx("SFX_SYS_WINDOW2");
            IsOpenWindow = false;
            m_animator.SetTrigger("out");
            m_animator.ResetTrigger("in");
        }

        /// <summary>
        /// Closes straight away without the close sound and stops a running CoCloseWait, so
        /// the callback runs only once.
        /// </summary>
        internal void Close()
        {
            if (m_closeWaitCoroutine != null)
            {
                StopCoroutine(m_closeWaitCoroutine);
                m_closeWaitCoroutine = null;
            }
            this.OutputAction.InvokeSafety();
            IsOpenWindow = false;
            m_animator.SetTrigger("out");
            m_animator.ResetTrigger("in");
        }
    }
}
