using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are static, as in Unity: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine (no objects, time at 0), no event listeners left from another test, a save
/// folder and an empty StreamingAssets folder of its own, and what the scripts log (an exception thrown by a script
/// is logged and the frame goes on, as in Unity).
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string SaveDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    protected string StreamingAssets => Path.Combine(SaveDir, "StreamingAssets");
    protected readonly List<(LogType Type, string Text)> Logged = new List<(LogType, string)>();
    protected List<string> Exceptions => Logged.FindAll(l => l.Type == LogType.Exception).ConvertAll(l => l.Text);

    protected GameTest()
    {
        EngineLoop.Reset();
        Manager.EventManager.Clear();
        Directory.CreateDirectory(StreamingAssets);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", SaveDir);
        Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS", StreamingAssets);
        Debug.MessageLogged += OnLog;
    }

    void OnLog(LogType type, string text) => Logged.Add((type, text));

    public virtual void Dispose()
    {
        Debug.MessageLogged -= OnLog;
        EngineLoop.Reset();
        Manager.EventManager.Clear();
        // The cards an effect changed wait in EffectHandleOptimized for LandManager's next frame, the refreshes it
        // posted in MainThreadDispatcher: static like EventManager's listeners, so they go with this test's objects.
        const BindingFlags StaticField = BindingFlags.NonPublic | BindingFlags.Static;
        ((HashSet<CardInfo>)typeof(EffectHandleOptimized).GetField("_dirtyCards", StaticField).GetValue(null)).Clear();
        typeof(EffectHandleOptimized).GetField("_markAllCardsDirty", StaticField).SetValue(null, false);
        var posted = (Queue<Action>)typeof(MainThreadDispatcher).GetField("queue", StaticField).GetValue(null);
        lock (posted) posted.Clear();
        try { Directory.Delete(SaveDir, true); } catch (IOException) { }
    }

    /// <summary>The game closed and started again: every object gone, no listener left.</summary>
    protected static void Restart()
    {
        EngineLoop.Reset();
        Manager.EventManager.Clear();
    }

    protected static void Seconds(float seconds) => EngineLoop.Run(Mathf.CeilToInt(seconds * 60));

    // ----- scene objects, references set as a scene holds them (GameScene builds the game scene's from these) -----

    /// <summary>A new active object carrying T, as a scene would hold it.</summary>
    internal static T Add<T>(string name = null) where T : Component => new GameObject(name ?? typeof(T).Name).AddComponent<T>();

    /// <summary>A component on an inactive object: its fields are set before Awake, as a scene's are.</summary>
    internal static T Inactive<T>(string name = null, params Type[] with) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name, with);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>A scene object: its fields set before Awake, then it wakes (or stays inactive).</summary>
    internal static T Make<T>(Action<T> set = null) where T : Component => Make(typeof(T).Name, set);

    internal static T Make<T>(string name, Action<T> set = null, bool active = true) where T : Component
    {
        T component = Inactive<T>(name);
        set?.Invoke(component);
        component.gameObject.SetActive(active);
        return component;
    }

    /// <summary>An inactive UI object.</summary>
    internal static GameObject Hidden(string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        return go;
    }

    /// <summary>A UI child object carrying T.</summary>
    internal static T Under<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    internal static T Under<T>(Component parent, string name) where T : Component => Under<T>(parent.gameObject, name);

    internal static GameObject Under(Component parent, string name) => Under<RectTransform>(parent, name).gameObject;

    internal static GameObject Under(GameObject parent, string name) => Under<RectTransform>(parent, name).gameObject;

    /// <summary>A prefab is an asset: kept under an inactive holder, its scripts wake only in the copies made of it.</summary>
    internal static GameObject Prefab(string name, params Type[] components)
    {
        var types = new List<Type> { typeof(RectTransform) };
        types.AddRange(components);
        var go = new GameObject(name, types.ToArray());
        go.transform.SetParent(Hidden("Prefabs").transform, false);
        return go;
    }

    internal static Sprite Pic(string name)
    {
        var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    internal static Sprite[] Pics(string name, int count)
    {
        var pics = new Sprite[count];
        for (int i = 0; i < count; i++) pics[i] = Pic(name + i);
        return pics;
    }

    /// <summary>Unity's mouse message (OnMouseDown, OnMouseOver...) to the object under the pointer.</summary>
    internal static void Mouse(Component target, string message) =>
        target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, null);
}
