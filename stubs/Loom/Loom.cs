// Stand-in for Loom, the third-party main-thread dispatcher (global namespace). Actions queued from
// any thread are kept in a locked queue and run on the main thread, in the Update of a hidden Loom
// component on a DontDestroyOnLoad GameObject ("~Loom") made on first use. An action queued with a
// delay runs in the first Update at which Time.time has reached the queue time plus the delay;
// one queued without a delay runs in the next Loom Update. An action that throws is logged and
// the others still run. The hidden object is made by the main thread (the first caller; after
// Engine.Reset destroyed it, the main thread's next call). Reset also drops what was still queued.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class Loom : MonoBehaviour
{
    private struct Delayed
    {
        public float Due;
        public Action Action;
    }

    private static readonly object gate = new object();
    private static readonly List<Action> queued = new List<Action>();
    private static readonly List<Delayed> delayed = new List<Delayed>();
    private static Loom current;
    private static int mainThreadId = -1;

    /// <summary>Runs the action on the main thread in the next Loom Update.</summary>
    public static void QueueOnMainThread(Action action)
    {
        QueueOnMainThread(action, 0f);
    }

    /// <summary>Runs the action on the main thread once `time` seconds of game time have passed.</summary>
    public static void QueueOnMainThread(Action action, float time)
    {
        if (action == null) throw new ArgumentNullException("action");
        EnsureRunner();
        lock (gate)
        {
            if (time != 0f) delayed.Add(new Delayed { Due = Time.time + time, Action = action });
            else queued.Add(action);
        }
    }

    private static void EnsureRunner()
    {
        lock (gate)
        {
            if (current != null) return;
            int thread = Thread.CurrentThread.ManagedThreadId;
            if (mainThreadId != -1 && thread != mainThreadId) return;
            mainThreadId = thread;
            GameObject host = new GameObject("~Loom");
            UnityEngine.Object.DontDestroyOnLoad(host);
            current = host.AddComponent<Loom>();
        }
    }

    private void Update()
    {
        List<Action> run = new List<Action>();
        lock (gate)
        {
            if (current != this) return;
            run.AddRange(queued);
            queued.Clear();
            float now = Time.time;
            for (int i = 0; i < delayed.Count; i++)
            {
                if (delayed[i].Due <= now)
                {
                    run.Add(delayed[i].Action);
                    delayed.RemoveAt(i);
                    i--;
                }
            }
        }
        foreach (Action action in run)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    private void OnDestroy()
    {
        lock (gate)
        {
            if (current != this) return;
            current = null;
            queued.Clear();
            delayed.Clear();
        }
    }
}
