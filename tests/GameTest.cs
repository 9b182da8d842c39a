using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are static, as in Unity: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine (no objects, time at 0), no event listeners left from another test, and a
/// save folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string SaveDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        EngineLoop.Reset();
        Manager.EventManager.Clear();
        Directory.CreateDirectory(SaveDir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", SaveDir);
    }

    public virtual void Dispose()
    {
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

    /// <summary>A new active object carrying T, as a scene would hold it.</summary>
    protected static T Add<T>(string name = null) where T : Component => new GameObject(name ?? typeof(T).Name).AddComponent<T>();

    protected static void Seconds(float seconds) => EngineLoop.Run(Mathf.CeilToInt(seconds * 60));
}
