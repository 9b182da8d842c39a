// Stand-in only (Unity has no such class): the player loop that Unity runs for the game. EngineLoop drives frames
// for the host and the tests; Engine keeps the live objects and calls the scripts' life-cycle methods as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // Raised once per frame after Update, Invoke and coroutines, before LateUpdate: plug-ins advance here.
        public static event Action Tick;

        // Raised by Reset(): plug-ins clear their static state.
        public static event Action Resetting;

        // Set by Application.Quit(); Run stops there, and the host ends its loop.
        public static bool QuitRequested { get; internal set; }

        // Runs one frame: Time advances by 1/60 s (deltaTime scaled by Time.timeScale); pending scene loads; Start;
        // FixedUpdate (at Time.fixedDeltaTime steps); Update; due Invokes; coroutines; Tick; LateUpdate; then the end
        // of the frame: WaitForEndOfFrame and the pending Destroys.
        public static void Frame()
        {
            if (Engine.InFrame) throw new InvalidOperationException("EngineLoop.Frame() called from inside a frame.");
            Engine.InFrame = true;
            try
            {
                Time.BeginFrame();
                SceneManager.ProcessPending();
                Engine.RunStarts();
                Engine.RunFixedUpdates();
                Engine.RunPhase("Update");
                Invoker.Run();
                Coroutines.RunFrame();
                RaiseTick();
                Engine.RunPhase("LateUpdate");
                // End-of-frame coroutines run here, before the frame's pending Destroys, so a
                // script destroyed during Update still resumes from WaitForEndOfFrame; Unity
                // destroys objects before rendering and resumes WaitForEndOfFrame only after
                // rendering, so such a coroutine would already be stopped there.
                Coroutines.RunEndOfFrame();
                Engine.ProcessDestroys();
            }
            finally
            {
                Engine.InFrame = false;
            }
        }

        // Runs the given number of frames, or fewer if Application.Quit() is called.
        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        // For tests: destroys every object (DontDestroyOnLoad ones too), forgets coroutines, invokes, registered
        // scenes and the scene-loaded listeners, resets Time, Random and the quit flag, then raises Resetting.
        public static void Reset()
        {
            Engine.DestroyAll();
            Coroutines.Clear();
            Invoker.Clear();
            SceneManager.ResetState();
            Time.ResetState();
            Random.ResetState();
            QuitRequested = false;
            Application.ResetState();
            if (Resetting != null)
                foreach (Action handler in Resetting.GetInvocationList())
                    Engine.Guard(handler);
        }

        static void RaiseTick()
        {
            if (Tick == null) return;
            foreach (Action handler in Tick.GetInvocationList()) Engine.Guard(handler);
        }
    }

    internal static class Engine
    {
        internal static bool InFrame;

        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static MonoBehaviour[] s_Sorted;
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> s_TimedDestroy = new List<KeyValuePair<Object, float>>();

        // ---- Registry -------------------------------------------------------------------------------------

        internal static void RegisterGameObject(GameObject go) => s_GameObjects.Add(go);

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            mb.m_Order = Messages.ExecutionOrder(mb.GetType());
            s_Behaviours.Add(mb);
            s_Sorted = null;
        }

        internal static GameObject[] LiveGameObjects() => s_GameObjects.Where(g => !g.m_Destroyed).ToArray();

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in LiveGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Behaviours in execution order (DefaultExecutionOrder first, then creation order).
        static MonoBehaviour[] Sorted()
        {
            if (s_Sorted == null)
            {
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
                // Ties keep creation order because OrderBy is stable; Unity does not guarantee any
                // order among scripts with the same execution order.
                s_Sorted = s_Behaviours.OrderBy(b => b.m_Order).ToArray();
            }
            return s_Sorted;
        }

        // ---- Life cycle -----------------------------------------------------------------------------------

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // Calls a life-cycle method if the script has one; an exception is logged and the frame goes on.
        internal static object Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = Messages.Find(mb.GetType(), message);
            if (m == null) return null;
            return Invoke(mb, m, null);
        }

        internal static object Invoke(Object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
                return null;
            }
        }

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled) return;
            mb.m_OnEnableCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (nowActive) ActivateTree(go);
            else DeactivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb) AwakeAndEnable(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (!child.m_Destroyed && child.m_GameObject.activeInHierarchy) ActivateTree(child.m_GameObject);
        }

        // Deactivating an object stops its scripts' coroutines and calls OnDisable, down the tree.
        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    Coroutines.StopAll(mb);
                    Disable(mb);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (!child.m_Destroyed && child.m_GameObject.m_ActiveSelf) DeactivateTree(child.m_GameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy) return;
            if (mb.m_Enabled) AwakeAndEnable(mb);
            else Disable(mb);
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in Sorted())
                {
                    if (mb.m_Started || !mb.m_OnEnableCalled || mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
                    // As in Unity, a script whose object was destroyed in Awake (a singleton's later copy) never starts.
                    if (s_PendingDestroy.Contains(mb) || s_PendingDestroy.Contains(mb.m_GameObject)) continue;
                    mb.m_Started = true;
                    any = true;
                    if (Call(mb, "Start") is IEnumerator routine && mb.isActiveAndEnabled)
                        Coroutines.Start(mb, routine);
                }
                if (!any) break;
            }
        }

        internal static void RunPhase(string message)
        {
            foreach (MonoBehaviour mb in Sorted())
                if (mb.m_Started && mb.m_OnEnableCalled && !mb.m_Destroyed && mb.isActiveAndEnabled)
                    Call(mb, message);
        }

        internal static void RunFixedUpdates()
        {
            Time.s_FixedAccumulator += Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && Time.s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                Time.s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.s_InFixedTimeStep = true;
                try { RunPhase("FixedUpdate"); }
                finally { Time.s_InFixedTimeStep = false; }
            }
        }

        internal static void CallOnAllActive(string message)
        {
            foreach (MonoBehaviour mb in Sorted())
                if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy)
                    Call(mb, message);
        }

        // ---- Destroy --------------------------------------------------------------------------------------

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f) s_TimedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            else if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        internal static void ProcessDestroys()
        {
            for (int i = 0; i < s_TimedDestroy.Count; i++)
            {
                if (s_TimedDestroy[i].Value > Time.time) continue;
                if (!s_PendingDestroy.Contains(s_TimedDestroy[i].Key)) s_PendingDestroy.Add(s_TimedDestroy[i].Key);
                s_TimedDestroy.RemoveAt(i--);
            }
            // OnDestroy may destroy more objects: go on until none is pending.
            for (int pass = 0; pass < 100 && s_PendingDestroy.Count > 0; pass++)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object obj in batch) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                case ScriptableObject so:
                    ScriptableObject.CallMessage(so, "OnDisable");
                    ScriptableObject.CallMessage(so, "OnDestroy");
                    so.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy) DeactivateTree(go);
            List<GameObject> all = go.Hierarchy(true).ToList();
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                    Coroutines.StopAll(mb);
                    Invoker.Cancel(mb, null);
                    Disable(mb);
                    if (mb.m_Awoken) Call(mb, "OnDestroy");
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
            }
            Transform parent = go.m_Transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(go.m_Transform);
            s_GameObjects.RemoveAll(g => g.m_Destroyed);
            s_Sorted = null;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                Invoker.Cancel(mb, null);
                Disable(mb);
                if (mb.m_Awoken) Call(mb, "OnDestroy");
                s_Sorted = null;
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }

        // Destroys the root objects for which the predicate holds (with everything under them).
        internal static void DestroyRoots(Func<GameObject, bool> predicate)
        {
            foreach (GameObject go in LiveGameObjects())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && predicate(go)) DestroyNow(go);
        }

        internal static void DestroyAll()
        {
            DestroyRoots(go => true);
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_Sorted = null;
            s_PendingDestroy.Clear();
            s_TimedDestroy.Clear();
        }
    }

    // Finds the scripts' message methods by reflection (any access, no parameters), cached per type.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, int> s_Order = new Dictionary<Type, int>();

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                // Only parameterless methods match, so a message method declared with a parameter,
                // which Unity would still call, is never found here.
                found = t.GetMethods(Flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition);
                if (found != null) break;
            }
            s_Cache[(type, name)] = found;
            return found;
        }

        // A method by name, with no parameter, for Invoke.
        internal static MethodInfo FindByName(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == 0);
                if (m != null) return m;
            }
            return null;
        }

        internal static int ExecutionOrder(Type type)
        {
            if (!s_Order.TryGetValue(type, out int order))
            {
                var attr = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder), true);
                order = attr?.order ?? 0;
                s_Order[type] = order;
            }
            return order;
        }
    }
}
