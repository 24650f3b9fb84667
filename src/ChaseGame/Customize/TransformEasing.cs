using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.Customize
{
    /// <summary>
    /// Coroutine easing helpers keyed by Transform, with at most one running ease per Transform.
    /// </summary>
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
        /// Shared static state: a second ease on the same Transform sets the running one to FINISH,
        /// and the running one stops on its next frame.
        /// </summary>
        private static Dictionary<Transform,STATE> m_runningState = new Dictionary<Transform, STATE>();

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
            // If the Transform is already running, its state is set to FINISH so the earlier
            // coroutine stops at its next check.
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

            // The new ease sets RUNNING right away, so an earlier coroutine that has not yet
            // checked will keep going alongside it.
            yield return EasingAsync(trans, endPos, duration, mode);

            // Removing the entry here can also drop the state of a newer ease on the same
            // Transform, which then stops where it is.
            m_runningState.Remove(trans);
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

            var startPos = trans.localPosition;
            // Starts one frame in, so the first frame already moves; a duration at or below one
            // frame jumps straight to the end.
            float currentTime = Time.deltaTime;

            while (currentTime < duration)
            {
                if (m_runningState.TryGetValue(trans, out var state) && state == STATE.RUNNING)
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
                    // A stopped ease leaves the object where it was and does not snap to the end.
                    m_runningState[trans] = STATE.INIT;
                    yield break;
                }

                currentTime += Time.deltaTime;
            }

            // Snaps to the exact end value to remove float drift.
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

            m_runningState.Remove(trans);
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

            // The start value is the position or the scale, following paramMode.
            var startPos = trans.localPosition;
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
            
            // Frame 1 of, say, 10 applies 1/10 of the move; frames 1 to 9 interpolate and the 10th
            // snaps to the end. A duration of 1 or less just snaps.
            int currentFrame = 1;

            while (currentFrame < duration)
            {
                if (m_runningState.TryGetValue(trans, out var state) && state == STATE.RUNNING)
                {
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
                    m_runningState[trans] = STATE.INIT;
                    yield break;
                }

                currentFrame++;
            }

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

        private static Vector3 LinerEasing(Vector3 startPos, Vector3 endPos, float currentTime, float duration)
        {
            // Example: start 0, end 10, t 0.5 of 2 gives 2.5.
            return (endPos - startPos) * (currentTime / duration) + startPos;
        }

        private static Vector3 QuintOutEasing(Vector3 startPos, Vector3 endPos, float currentTime, float duration)
        {
            Vector3 v = (endPos - startPos);
            // t runs from -1 to 0; (t^5+1) rises fast and flattens out, e.g. halfway gives
            // 1-0.5^5, about 0.969.
            float t = (currentTime / duration) - 1;
            return ( v * ( (t * t * t * t * t) + 1) + startPos );
        }
    }
}
