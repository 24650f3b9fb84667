/*
 * Plays one gimmick pattern at a time. PlayGimmick records the pattern and starts a coroutine that
 * waits PatternTime seconds, then clears the running handle and calls the callback. current keeps
 * the last pattern after it finishes.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ChaseGame.System
{
    public class GimmickManager : SingletonBehaviour<GimmickManager>
    {
        public const float PatternTime = 1f;

        Coroutine m_Playing;

        public GimmickPattern current { get; private set; } = GimmickPattern.DefaultOff;
        public bool isPlaying => m_Playing != null;

        public void PlayGimmick(GimmickPattern pattern, Action onFinish = null)
        {
            // Starting a new pattern stops the old coroutine, so the old onFinish never runs.
            if (m_Playing != null)
            {
                StopCoroutine(m_Playing);
            }
            current = pattern;
            m_Playing = StartCoroutine(CoPlay(onFinish));
        }

        IEnumerator CoPlay(Action onFinish)
        {
            yield return new WaitForSeconds(PatternTime);
            // The handle is cleared before the callback, so onFinish can start the next pattern
            // without stopping its own run.
            m_Playing = null;
            onFinish?.Invoke();
        }
    }
}
