// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode). Scenes are not files here:
// loading one destroys the objects that are not under DontDestroyOnLoad, makes it the active scene, runs the builder
// that the host or a test registered for its name (SceneManager.Register, stand-in only; else the scene is empty)
// and raises sceneLoaded. As in Unity, a load happens on the next frame (at its start), an asynchronous one a frame
// later and only once allowSceneActivation is true.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public string name => SceneManager.Record(m_Handle)?.Name;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneRecord
        {
            public string Name;
            public int BuildIndex;
        }

        sealed class PendingLoad
        {
            public string Name;
            public AsyncOperation Operation;
        }

        internal const int DontDestroyOnLoadHandle = -1;

        static readonly List<KeyValuePair<string, Action>> s_Builders = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<int, SceneRecord> s_Scenes = new Dictionary<int, SceneRecord>();
        static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        static int s_NextHandle;

        static SceneManager() => ResetState();

        // The scene that new objects join.
        internal static int ActiveHandle { get; private set; }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // Stand-in only: what loading the scene of this name creates (its build index is the order of registration).
        public static void Register(string name, Action build)
        {
            s_Builders.RemoveAll(b => b.Key == name);
            s_Builders.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static Scene GetActiveScene() => new Scene(ActiveHandle);

        public static void LoadScene(string sceneName) => s_Pending.Add(new PendingLoad { Name = sceneName });

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            s_Pending.Add(new PendingLoad { Name = sceneName, Operation = op });
            return op;
        }

        internal static SceneRecord Record(int handle) => s_Scenes.TryGetValue(handle, out SceneRecord r) ? r : null;

        // At the start of a frame: runs the loads that are due.
        internal static void ProcessPending()
        {
            foreach (PendingLoad load in s_Pending.ToArray())
            {
                if (load.Name == null) { s_Pending.Remove(load); continue; }
                if (load.Operation != null)
                {
                    if (load.Operation.progress < 0.9f) { load.Operation.progress = 0.9f; continue; }
                    if (!load.Operation.allowSceneActivation) continue;
                }
                s_Pending.Remove(load);
                Load(load.Name);
                load.Operation?.Complete();
            }
        }

        static void Load(string name)
        {
            Engine.DestroyRoots(go => go.m_SceneHandle != DontDestroyOnLoadHandle);
            s_Scenes.Remove(ActiveHandle);
            int index = s_Builders.FindIndex(b => b.Key == name);
            int handle = ++s_NextHandle;
            s_Scenes[handle] = new SceneRecord { Name = name, BuildIndex = index };
            ActiveHandle = handle;
            if (index >= 0 && s_Builders[index].Value != null) Engine.Guard(s_Builders[index].Value);
            if (sceneLoaded != null)
            {
                var scene = new Scene(handle);
                foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
                    Engine.Guard(() => handler(scene, LoadSceneMode.Single));
            }
        }

        internal static void ResetState()
        {
            s_Builders.Clear();
            s_Scenes.Clear();
            s_Pending.Clear();
            sceneLoaded = null;
            s_Scenes[DontDestroyOnLoadHandle] = new SceneRecord { Name = "DontDestroyOnLoad", BuildIndex = -1 };
            s_NextHandle = 1;
            s_Scenes[1] = new SceneRecord { Name = "", BuildIndex = -1 };
            ActiveHandle = 1;
        }
    }
}
