/*
 * A coroutine wait that ends when the condition turns true or the time limit passes, whichever
 * comes first; a null condition waits out the full limit.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ChaseGame
{
    public class WaitWithCondition : IEnumerator
    {
        readonly float m_EndTime;
        readonly Func<bool> m_Condition;

        public WaitWithCondition(float a_limit, Func<bool> a_condition)
        {
            // The deadline is fixed at construction, in scaled game time.
            m_EndTime = Time.time + a_limit;
            m_Condition = a_condition;
        }

        public WaitWithCondition(Func<bool> predicate, float duration) : this(duration, predicate)
        {
        }

        public bool IsTimeOut => Time.time >= m_EndTime;

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsTimeOut && (m_Condition == null || !m_Condition());

        void IEnumerator.Reset()
        {
        }
    }
}
