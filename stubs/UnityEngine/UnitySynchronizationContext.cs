// Stand-in for the Unity engine: the main thread's synchronization context, so an await begun in a
// frame resumes on the main thread. The frame loop runs the continuations posted before each frame.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    internal sealed class UnitySynchronizationContext : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> m_Posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => m_Posted.Enqueue((d, state));

        /// <summary>Runs what was posted before this call (what it posts runs next time); a failure is logged.</summary>
        internal void Run()
        {
            for (int n = m_Posted.Count; n > 0 && m_Posted.TryDequeue(out var work); n--)
            {
                try { work.callback(work.state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
