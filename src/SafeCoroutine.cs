/*
 * Starts a coroutine through a wrapper that advances it inside try/catch. Any exception thrown by
 * MoveNext or Current is logged, and the wrapper then ends instead of passing the exception on.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 为 MonoBehaviour 提供一个带有异常捕捉的协程启动方法。
/// 用法:  this.StartSafe(YourCoroutine());
/// </summary>
public static class SafeCoroutine
{
    public static Coroutine StartSafe(this MonoBehaviour mono, IEnumerator routine)
    {
        return mono.StartCoroutine(Run(routine));
    }

    private static IEnumerator Run(IEnumerator routine)
    {
        while (true)
        {
            object current;
            try
            {
                if (!routine.MoveNext())
                    yield break;
                current = routine.Current;
            }
            catch (System.Exception e)
            {
                Debug.LogError($"[SafeCoroutine] 捕获到异常: {e}");
                // After logging, the wrapper stops, so the routine is never resumed.
                yield break;
            }

            // 在 try 之外执行 yield return，确保 C# 语言要求的合法性
            yield return current;
        }
    }
}
