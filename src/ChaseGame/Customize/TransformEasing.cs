/*
 * Extension coroutines that ease a Transform's local position over a time span, or its local
 * position or scale over a frame count, along a linear or quintic ease-out curve. Two static
 * dictionaries keyed by Transform coordinate overlapping eases: m_runningState holds INIT, RUNNING
 * or FINISH, and m_newestEase holds a token object that each ease replaces when it starts. On each
 * frame an ease checks that the state is RUNNING and that its token is still the newest; if either
 * fails, it stops where it is, so a later ease on the same Transform takes over. After the inner
 * coroutine ends, the public wrapper removes both entries unless a newer ease is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.Customize
{
    public static class TransformEasing
    {
        public enum EasingMode
        {
            LINER = 0,
            QUINT_OUT,
        }

        public enum ParamMode
        {
            Position = 0,
            Scale,
        }

        private enum STATE
        {
            INIT    = 0,
            RUNNING = 1,
            FINISH  = 2
        }

        /// <summary>
        /// Per-Transform state: the public methods add INIT, the inner coroutines set RUNNING,
        /// completion sets FINISH, and a stopped newest ease falls back to INIT.
        /// </summary>
        private static Dictionary<Transform,STATE> m_runningState = new Dictionary<Transform, STATE>();

        /// <summary>
        /// The newest ease on each Transform: an earlier one that finds another here stops where it is.
        /// </summary>
        private static Dictionary<Transform, object> m_newestEase = new Dictionary<Transform, object>();

        /// <summary>
        /// Easingを実行する(Coroutine内で呼び出し)
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="endPos"></param>
        /// <param name="duration"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static IEnumerator Easing(this Transform trans, Vector3 endPos, float duration, EasingMode mode = EasingMode.LINER)
        {
            // If the Transform is already running, its state is set to FINISH and the new ease takes
            // it over, so the earlier coroutine stops at its next check.
            if (!m_runningState.ContainsKey(trans))
            {
                // A Transform seen for the first time gets an INIT entry; an entry that is not
                // RUNNING is left alone, because the inner coroutine sets RUNNING anyway.
                m_runningState.Add(trans, STATE.INIT);
            }
            else
            {
                if (m_runningState[trans] == STATE.RUNNING)
                {
                    m_runningState[trans] = STATE.FINISH;
                }
            }

            // Yielding the inner IEnumerator makes Unity run it as a nested coroutine to its end
            // before the cleanup below.
            yield return EasingAsync(trans, endPos, duration, mode);

            // An ease stopped by a newer one leaves the entry, which the newer one still runs on.
            if (m_runningState.GetValueOrDefault(trans) != STATE.RUNNING) { m_runningState.Remove(trans); m_newestEase.Remove(trans); }
        }

        /// <summary>
        /// Easingの非同期処理
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="endPos"></param>
        /// <param name="duration"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        private static IEnumerator EasingAsync(Transform trans, Vector3 endPos, float duration, EasingMode mode)
        {
            m_runningState[trans] = STATE.RUNNING;
            // The fresh token is what stops an earlier ease. If ease A is running and B starts,
            // B's wrapper sets FINISH and B's inner coroutine sets RUNNING again at once, so A
            // passes the state check but fails the token check and stops.
            var ease = m_newestEase[trans] = new object();

            var startPos = trans.localPosition;
            // Starts at one frame's delta rather than 0, so the first frame already moves; for
            // example, duration 1 at 0.02 s per frame gives a ratio of 0.02 on the first step.
            float currentTime = Time.deltaTime;

            // If duration is not larger than that first delta (0 or negative included), the loop
            // is skipped and the Transform jumps straight to endPos.
            while (currentTime < duration)
            {
                if (m_runningState.TryGetValue(trans, out var state) && state == STATE.RUNNING && m_newestEase.GetValueOrDefault(trans) == ease)
                {
                    switch (mode)
                    {
                        case EasingMode.LINER:
                            trans.localPosition = LinerEasing(startPos, endPos, currentTime, duration);
                            break;
                        case EasingMode.QUINT_OUT:
                            trans.localPosition = QuintOutEasing(startPos, endPos, currentTime, duration);
                            break;
                        default:
                            trans.localPosition = LinerEasing(startPos, endPos, currentTime, duration);
                            break;
                    }

                    yield return null;
                }
                else
                {
                    // A stopped ease leaves the object where it was and does not snap to the end;
                    // the state of a newer ease on the Transform is left to it.
                    if (m_newestEase.GetValueOrDefault(trans) == ease) m_runningState[trans] = STATE.INIT;
                    yield break;
                }

                // Time advances after the frame yield; every in-loop step stays below duration,
                // and the end value is set exactly after the loop.
                currentTime += Time.deltaTime;
            }

            // A newer ease that took the Transform over in this last frame keeps it.
            if (m_newestEase.GetValueOrDefault(trans) != ease) yield break;
            // Placed exactly at endPos and marked FINISH, so the wrapper then removes both
            // entries.
            trans.localPosition = endPos;
            m_runningState[trans] = STATE.FINISH;
        }

        /// <summary>
        /// Easingをフレーム単位で行う
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="endParam"></param>
        /// <param name="duration"></param>
        /// <param name="param"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static IEnumerator EasingPerFrame(this Transform trans, Vector3 endParam, int duration, ParamMode param, EasingMode mode = EasingMode.LINER)
        {
            // Same takeover handling as Easing, but duration counts frames and ParamMode picks
            // position or scale.
            if (!m_runningState.ContainsKey(trans))
            {
                m_runningState.Add(trans, STATE.INIT);
            }
            else
            {
                if (m_runningState[trans] == STATE.RUNNING)
                {
                    m_runningState[trans] = STATE.FINISH;
                }
            }

            yield return EasingPerFrameAsync(trans, endParam, duration, param, mode);

            if (m_runningState.GetValueOrDefault(trans) != STATE.RUNNING) { m_runningState.Remove(trans); m_newestEase.Remove(trans); }
        }

        /// <summary>
        /// Easingをフレーム単位で行う非同期処理
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="endParam"></param>
        /// <param name="duration"></param>
        /// <param name="paramMode"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        private static IEnumerator EasingPerFrameAsync(Transform trans, Vector3 endParam, int duration, ParamMode paramMode, EasingMode mode)
        {
            m_runningState[trans] = STATE.RUNNING;
            var ease = m_newestEase[trans] = new object();

            var startPos = trans.localPosition;
            // startPos is taken from the position, or from the scale in Scale mode, so the curve
            // starts from the value being eased.
            switch (paramMode)
            {
                case ParamMode.Position:
                    startPos = trans.localPosition;
                    break;

                case ParamMode.Scale:
                    startPos = trans.localScale;
                    break;
                
                default:
                    break;
            }
            
            // Frames count from 1. With duration 4, the loop applies ratios 1/4, 2/4 and 3/4 on
            // successive frames, then sets the end value once the count reaches 4; a duration of 1
            // or less sets it at once. The ints become floats in the curve calls, so the ratio is
            // not truncated.
            int currentFrame = 1;

            while (currentFrame < duration)
            {
                if (m_runningState.TryGetValue(trans, out var state) && state == STATE.RUNNING && m_newestEase.GetValueOrDefault(trans) == ease)
                {
                    // Zero is only an initial value; every mode branch overwrites it.
                    Vector3 currentParam = Vector3.zero;

                    switch (mode)
                    {
                        case EasingMode.LINER:
                            currentParam = LinerEasing(startPos, endParam, currentFrame, duration);
                            break;
                        case EasingMode.QUINT_OUT:
                            currentParam = QuintOutEasing(startPos, endParam, currentFrame, duration);
                            break;
                        default:
                            currentParam = LinerEasing(startPos, endParam, currentFrame, duration);
                            break;
                    }

                    switch (paramMode)
                    {
                        case ParamMode.Position:
                            trans.localPosition = currentParam;
                            break;

                        case ParamMode.Scale:
                            trans.localScale = currentParam;
                            break;
                    }
                    

                    yield return null;
                }
                else
                {
                    if (m_newestEase.GetValueOrDefault(trans) == ease) m_runningState[trans] = STATE.INIT;
                    yield break;
                }

                currentFrame++;
            }

            // As in EasingAsync, a newer ease that took over during the last frame keeps the
            // Transform, and this one writes no end value.
            if (m_newestEase.GetValueOrDefault(trans) != ease) yield break;
            switch (paramMode)
            {
                case ParamMode.Position:
                    trans.localPosition = endParam;
                    break;

                case ParamMode.Scale:
                    trans.localScale = endParam;
                    break;
            }

            m_runningState[trans] = STATE.FINISH;
        }

        /// <summary>
        /// Interpolates by currentTime / duration without clamping; for example, start 0, end 10
        /// and time 0.5 of 2 gives 2.5.
        /// </summary>
        private static Vector3 LinerEasing(Vector3 startPos, Vector3 endPos, float currentTime, float duration)
        {
            return (endPos - startPos) * (currentTime / duration) + startPos;
        }

        /// <summary>
        /// With t = ratio − 1 the result is start + (end − start)·(t⁵ + 1), fast at first and
        /// slowing near the end; for example, ratio 0.5 gives t = −0.5 and t⁵ = −0.03125, so about
        /// 96.9% of the way.
        /// </summary>
        private static Vector3 QuintOutEasing(Vector3 startPos, Vector3 endPos, float currentTime, float duration)
        {
            Vector3 v = (endPos - startPos);
            float t = (currentTime / duration) - 1;
            return ( v * ( (t * t * t * t * t) + 1) + startPos );
        }
    }
}
