/*
 * Recycles List<T> instances per type: Get reuses a pooled list or makes one with capacity 64, and
 * Release clears a list back into the pool.
 */
using System.Collections.Generic;

// 基础功能：需要的工具方法

public static class ListPool<T>
{
    private static readonly Stack<List<T>> _pool = new Stack<List<T>>();
    public static List<T> Get()
    {
        if (_pool.Count == 0) return new List<T>(64);
        var l = _pool.Pop();
        l.Clear();
        return l;
    }
    public static void Release(List<T> l) { if (l == null) return; l.Clear(); _pool.Push(l); }
}
