// Stand-in for the Unity engine: coroutines and the instructions they yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Waits while keepWaiting is true (checked once a frame, as the engine does).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float time;
        float until = -1;
        public WaitForSecondsRealtime(float time) { this.time = time; }
        /// <summary>The wait starts when it is first asked and starts again after it ended, so one object can be yielded again.</summary>
        public override bool keepWaiting
        {
            get
            {
                // Time.realtimeSinceStartup advances only by each simulated frame's deltaTime in
                // this stub. Unity measures it by the wall clock, so here a realtime wait counts
                // frames rather than elapsed real time.
                if (until < 0) until = Time.realtimeSinceStartup + time;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1;
                return false;
            }
        }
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

    /// <summary>A running operation; derived stand-ins (scene loads, web requests) call SetDone when finished.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool done;

        public virtual bool isDone => done;

        internal void SetDone() => done = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, Fixed, EndOfFrame }

        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        int readyFrame;
        float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
            running.Add(this);
        }

        internal void Stop()
        {
            done = true;
            running.Remove(this);
        }

        bool Ready(Phase phase)
        {
            if (done || Time.frameCount < readyFrame) return false;
            switch (wait)
            {
                // In this stub the fixed phase comes once per frame, and only while Time.timeScale
                // is above zero. Unity runs zero or more fixed steps per frame from accumulated
                // time.
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.time >= resumeAt;
                case Coroutine c: return phase == Phase.Update && c.done;
                case AsyncOperation a: return phase == Phase.Update && a.isDone;
                default: return phase == Phase.Update;
            }
        }

        /// <summary>Runs the routine to its next yield; nested enumerators run inside it.</summary>
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) Stop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                wait = y;
                readyFrame = Time.frameCount + (y is WaitForEndOfFrame && EngineLoop.phase != Phase.EndOfFrame ? 0 : 1);
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
        }

        internal static void Run(Phase phase)
        {
            EngineLoop.phase = phase;
            foreach (Coroutine c in running.ToArray())
                if (c.owner == null) c.Stop();
                else if (c.Ready(phase)) c.Step();
            EngineLoop.phase = Phase.Update;
        }
    }
}
