// Stand-in for the Unity engine (UnitySynchronizationContext): an await on the game's thread resumes there, run by the frame loop.
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine.StandIn
{
    internal sealed class FrameSynchronizationContext : SynchronizationContext
    {
        internal static readonly FrameSynchronizationContext Main = new FrameSynchronizationContext();
        readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue((d, state)); }
        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;

        // Runs what was posted before this call; what those callbacks post waits for the next frame.
        internal void Run()
        {
            SetSynchronizationContext(this);
            int n;
            lock (queue) n = queue.Count;
            for (; n > 0; n--)
            {
                (SendOrPostCallback d, object s) item;
                lock (queue) item = queue.Dequeue();
                try { item.d(item.s); } catch (System.Exception ex) { Engine.Report(ex); }
            }
        }

        internal void Clear() { lock (queue) queue.Clear(); }
    }
}
