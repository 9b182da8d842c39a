// Stand-in for Unity's MonoBehaviour.Invoke/InvokeRepeating: calls a script's method by name when its time
// (scaled Time.time) has come, in the engine loop's frame after Update.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Calls wait in one static list. Run fires the due ones earliest first, advances a repeating
    /// call one period per pass, and removes marked calls afterwards, so Cancel only marks them.
    /// </summary>
    internal static class Invoker
    {
        sealed class Call
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
            public bool Cancelled;
        }

        static readonly List<Call> s_Calls = new List<Call>();

        internal static void Add(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            if (owner.m_Destroyed) return;
            s_Calls.Add(new Call { Owner = owner, Method = methodName, Due = Time.time + time, Repeat = repeatRate > 0f ? repeatRate : -1f });
        }

        internal static void Run()
        {
            foreach (Call call in s_Calls.ToArray().OrderBy(c => c.Due))
            {
                if (call.Cancelled || call.Due > Time.time) continue;
                if (call.Owner.m_Destroyed) { call.Cancelled = true; continue; }
                if (call.Repeat > 0f) call.Due += call.Repeat;
                else call.Cancelled = true;
                MethodInfo m = Messages.FindByName(call.Owner.GetType(), call.Method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + call.Owner.GetType().Name + "." + call.Method + " couldn't be called.");
                    call.Cancelled = true;
                    continue;
                }
                Engine.Invoke(call.Owner, m, null);
            }
            s_Calls.RemoveAll(c => c.Cancelled);
        }

        internal static void Cancel(MonoBehaviour owner, string methodName)
        {
            foreach (Call call in s_Calls)
                if (ReferenceEquals(call.Owner, owner) && (methodName == null || call.Method == methodName))
                    call.Cancelled = true;
        }

        internal static void Clear() => s_Calls.Clear();
    }
}
