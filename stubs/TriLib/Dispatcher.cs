// Stand-in for TriLib (outside package): runs actions queued from any thread on the main thread,
// in its Update on the frame after they were queued.
using System.Collections.Concurrent;
using TriLibCore.General;
using UnityEngine;

namespace TriLibCore.Utils
{
    public class Dispatcher : MonoBehaviour
    {
        private static readonly ConcurrentQueue<(int frame, ContextualizedAction action)> queue = new ConcurrentQueue<(int, ContextualizedAction)>();
        private static Dispatcher instance;

        /// <summary>
        /// Makes the dispatcher object if there is none, kept across scene loads; a new one starts
        /// with an empty queue.
        /// </summary>
        public static void CheckInstance()
        {
            if (!instance)
            {
                queue.Clear();
                instance = new GameObject("Dispatcher").AddComponent<Dispatcher>();
                DontDestroyOnLoad(instance.gameObject);
            }
        }

        public static void InvokeAsync(ContextualizedAction action)
        {
            queue.Enqueue((Time.frameCount, action));
        }

        /// <summary>
        /// A failing action is logged and the rest still run.
        /// </summary>
        private void Update()
        {
            while (queue.TryPeek(out var next) && next.frame < Time.frameCount && queue.TryDequeue(out next))
            {
                try
                {
                    next.action.Invoke();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
