// Stand-in for the Unity engine: base of the scripts (coroutines, Invoke, messages run by EngineLoop).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time, rate;
            public int frame;
        }

        internal static readonly List<Invocation> invokes = new List<Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new System.NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Coroutine.running.Where(c => c.owner == this && c.routine == routine).ToArray()) c.Stop();
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Coroutine.running.Where(c => ReferenceEquals(c.owner, this)).ToArray()) c.Stop();
        }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            invokes.Add(new Invocation { owner = this, method = methodName, time = Time.time + time, rate = repeatRate, frame = Time.frameCount });
        public void CancelInvoke() => invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
        public void CancelInvoke(string methodName) => invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);

        internal static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.owner == null) { invokes.Remove(i); continue; }
                if (Time.frameCount <= i.frame || Time.time < i.time || !invokes.Contains(i)) continue;
                if (i.rate > 0) { i.time += i.rate; i.frame = Time.frameCount; }
                else invokes.Remove(i);
                if (!i.owner.Message(i.method)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }
    }
}
