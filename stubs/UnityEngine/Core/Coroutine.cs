// Stand-in for the Unity engine (UnityEngine core): coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        float until;
        internal int lastFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        internal void Stop() { done = true; stack.Clear(); Engine.coroutines.Remove(this); }

        internal bool Ready(bool endOfFrame)
        {
            if (done || lastFrame == Time.frameCount) return false;
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            return wait switch
            {
                WaitForSeconds => Time.time >= until,
                Coroutine c => c.done,
                AsyncOperation a => a.isDone,
                _ => true,
            };
        }

        internal void Advance()
        {
            lastFrame = Time.frameCount;
            wait = null;
            while (stack.Count > 0)
            {
                var e = stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex)
                {
                    Engine.Report(ex);
                    Stop();
                    return;
                }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                var cur = e.Current;
                if (cur is IEnumerator nested) { stack.Push(nested); continue; }
                if (cur is WaitForSeconds ws) until = Time.time + ws.seconds;
                wait = cur;
                return;
            }
            done = true;
            Engine.coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float progressValue;
        internal bool finished;
        internal Func<bool> step;
        Action<AsyncOperation> completedHandlers;
        public bool isDone => finished;
        public float progress => finished ? 1f : progressValue;
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Only stored; nothing here orders operations by it, while Unity uses it to order queued
        /// async operations.
        /// </summary>
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (finished) value(this); else completedHandlers += value; }
            remove => completedHandlers -= value;
        }
        internal void Finish()
        {
            progressValue = 1f;
            finished = true;
            Engine.operations.Remove(this);
            if (completedHandlers != null) foreach (Action<AsyncOperation> h in completedHandlers.GetInvocationList()) try { h(this); } catch (Exception ex) { Engine.Report(ex); }
        }
        internal void Begin(Func<bool> stepper) { step = stepper; Engine.operations.Add(this); }
    }

}
