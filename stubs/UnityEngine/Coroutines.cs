// Stand-in for Unity's coroutines: Coroutine, YieldInstruction, CustomYieldInstruction, WaitForSeconds,
// WaitForSecondsRealtime, WaitUntil, WaitWhile, WaitForEndOfFrame, WaitForFixedUpdate and AsyncOperation, and the
// scheduler that steps them on the engine loop (EngineLoop.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;

        // What the coroutine waits for.
        internal int m_ResumeFrame;
        internal float m_ResumeTime = float.NegativeInfinity;
        internal bool m_EndOfFrame;
        internal Coroutine m_WaitCoroutine;
        internal AsyncOperation m_WaitOperation;

        internal Coroutine() { }

        internal bool Ready
        {
            get
            {
                if (m_EndOfFrame) return false;
                if (Time.frameCount < m_ResumeFrame) return false;
                if (Time.time < m_ResumeTime) return false;
                if (m_WaitCoroutine != null && !m_WaitCoroutine.m_Done) return false;
                if (m_WaitOperation != null && !m_WaitOperation.isDone) return false;
                return true;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// The scheduler here has no case for WaitForFixedUpdate, so it falls to the default case and
    /// the coroutine resumes in the next frame's coroutine phase, after Update; Unity resumes it
    /// after the next FixedUpdate step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    // Waits on unscaled time (Time.realtimeSinceStartup follows the engine loop's frames, so runs repeat).
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntil;
                if (!wait) m_WaitUntil = -1f;
                return wait;
            }
        }

        public override void Reset() { m_WaitUntil = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    // An operation that completes on a later frame (scene loads); coroutines wait on it until isDone.
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unity's AsyncOperation also has a completed event and a priority; this stub has neither,
        /// and code outside the stub can only read isDone and progress.
        /// </summary>
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Step(co);
            return co;
        }

        // Runs the coroutine up to its next yield and records what it waits for.
        static void Step(Coroutine co)
        {
            co.m_ResumeFrame = 0;
            co.m_ResumeTime = float.NegativeInfinity;
            co.m_EndOfFrame = false;
            co.m_WaitCoroutine = null;
            co.m_WaitOperation = null;
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0)
                {
                    Finish(co);
                    ResumeWaiters(co);
                    return;
                }
                IEnumerator e = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex, co.m_Owner);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object y = e.Current;
                switch (y)
                {
                    case IEnumerator nested:
                        co.m_Stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        co.m_ResumeFrame = Time.frameCount + 1;
                        co.m_ResumeTime = Time.time + w.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.m_EndOfFrame = true;
                        return;
                    case Coroutine other:
                        co.m_WaitCoroutine = other;
                        if (other.m_Done) continue;
                        return;
                    case AsyncOperation op:
                        co.m_WaitOperation = op;
                        if (op.isDone) continue;
                        return;
                    default:
                        co.m_ResumeFrame = Time.frameCount + 1;
                        return;
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Stack.Clear();
        }

        // A coroutine that waits on one that has just run to its end goes on in the same frame, as in Unity.
        static void ResumeWaiters(Coroutine finished)
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (!co.m_Done && co.m_WaitCoroutine == finished && OwnerAlive(co) && co.Ready) Step(co);
        }

        static bool OwnerAlive(Coroutine co)
            => !co.m_Owner.m_Destroyed && co.m_Owner.m_GameObject != null && co.m_Owner.m_GameObject.activeInHierarchy;

        // The coroutine phase of a frame (after Update).
        internal static void RunFrame()
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done) continue;
                if (!OwnerAlive(co)) { Finish(co); continue; }
                if (co.Ready) Step(co);
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        // The end of a frame: coroutines waiting for WaitForEndOfFrame go on.
        internal static void RunEndOfFrame()
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done || !co.m_EndOfFrame) continue;
                if (!OwnerAlive(co)) { Finish(co); continue; }
                Step(co);
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        internal static void Stop(Coroutine co)
        {
            if (co != null) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Running)
                if (ReferenceEquals(co.m_Owner, owner)) Finish(co);
        }

        internal static void Clear()
        {
            foreach (Coroutine co in s_Running) Finish(co);
            s_Running.Clear();
        }
    }
}
