/*
 * Runs heavy work on a thread-pool task and passes any UI action it returns to
 * MainThreadDispatcher. PostUI queues UI work directly, with no background step.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using UnityEngine;

public static class EffectThreading
{
    public static void Run(Func<Action> heavyCalc_thenBuildUiAction)
    {
        Task.Run(() =>
        {
            var ui = heavyCalc_thenBuildUiAction?.Invoke();
            if (ui != null) MainThreadDispatcher.Enqueue(ui); // 封到主线程
        });
    }

    // 给其他系统主动投递 UI 工作而不执行 heavy：
    public static void PostUI(Action action) => MainThreadDispatcher.Enqueue(action);
}
