/*
 * Lets other threads hand work to Unity's main thread. Callers enqueue actions on a concurrent
 * queue, and each Update drains it, running the queued actions in order. DelayedAction runs one
 * action after a delay using a coroutine.
 */
using System.Collections;
using System.Collections.Concurrent;
using UnityEngine;

public class ExecuteOnMainThread : GILES.pb_MonoBehaviourSingleton<ExecuteOnMainThread>
{
    public readonly ConcurrentQueue<System.Action> RunOnMainThread = new ConcurrentQueue<System.Action>();

    void Update()
    {
        if (RunOnMainThread.IsEmpty)
        {
            return;
        }
        while (RunOnMainThread.TryDequeue(out var action))
        {
            action();
        }
    }

    public void DelayedAction(System.Action action, float time)
    {
        StartCoroutine(DelayAction(action, time));
    }

    IEnumerator DelayAction(System.Action action, float time)
    {
        yield return new WaitForSeconds(time);
        action();
    }
}
