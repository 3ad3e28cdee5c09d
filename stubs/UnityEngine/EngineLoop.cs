// The host's part of the engine stand-in (not an engine API): the frame loop and the scene-builder registry
// that the start and the tests drive, as the engine's player loop would.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        internal static Coroutine.Phase phase;
        static UnitySynchronizationContext context = new UnitySynchronizationContext();

        /// <summary>Other parts of the stand-in add the reset of their own static state here.</summary>
        internal static event Action OnReset;

        /// <summary>Registers how to build a scene; SceneManager.LoadScene(buildIndex or name) runs it.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build) => SceneManager.builders[buildIndex] = (name, build);

        public static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++) Frame(deltaTime);
        }

        /// <summary>One frame, with the main thread's context in force: the continuations posted before it,
        /// pending Start, FixedUpdate and physics, Update, Invoke, coroutines, LateUpdate, end of frame,
        /// then the destroys that are due.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            SynchronizationContext host = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try { Step(deltaTime); }
            finally { SynchronizationContext.SetSynchronizationContext(host); }
        }

        static void Step(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledTime += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            context.Run();
            Each(null);
            if (Time.timeScale > 0)
            {
                float dt = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Coroutine.Run(Coroutine.Phase.Fixed);
                Time.deltaTime = dt;
            }
            Each("Update");
            MonoBehaviour.RunInvokes();
            SceneManager.RunPending();
            Coroutine.Run(Coroutine.Phase.Update);
            Each("LateUpdate");
            Coroutine.Run(Coroutine.Phase.EndOfFrame);
            foreach (var d in destroys.ToArray())
                if (Time.time >= d.time)
                {
                    destroys.Remove(d);
                    d.obj.DestroyNow();
                }
        }

        /// <summary>Sends a message to every active, enabled script that has started (null: runs the pending Starts).</summary>
        static void Each(string message)
        {
            foreach (GameObject g in GameObject.all.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || !mb.enabledCalled || mb.destroyed) continue;
                    if (message != null) { if (mb.started) mb.Message(message); }
                    else if (!mb.started) { mb.started = true; mb.Message("Start"); }
                }
            }
        }

        /// <summary>Destroys every object and clears the scenes, assets, time and the other statics of the stand-in.</summary>
        public static void Reset()
        {
            foreach (GameObject g in GameObject.all.ToArray())
                if (g.transform.parent == null) g.DestroyNow();
            GameObject.all.Clear();
            foreach (ScriptableObject so in ScriptableObject.all.ToArray()) so.DestroyNow();
            Coroutine.running.Clear();
            MonoBehaviour.invokes.Clear();
            destroys.Clear();
            phase = Coroutine.Phase.Update;
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            context = new UnitySynchronizationContext();
            OnReset?.Invoke();
        }
    }
}
