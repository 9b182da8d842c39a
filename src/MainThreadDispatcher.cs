/*
 * Queues actions from any thread under a lock. Flush runs them in order outside the lock,
 * including any that are queued while it runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

public static class MainThreadDispatcher
{
    static readonly Queue<Action> queue = new Queue<Action>();
    public static void Enqueue(Action action) { lock (queue) { queue.Enqueue(action); } }
    public static void Flush()
    {
        while (true)
        {
            Action a = null;
            lock (queue) { if (queue.Count > 0) a = queue.Dequeue(); }
            if (a == null) break;
            a();
        }
    }
}
