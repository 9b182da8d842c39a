using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Caches effect strings pre-split into fields, batches card view refreshes, and runs effects
/// through EffectHandle.
/// </summary>
public static class EffectHandleOptimized
{
    // ——（可选）缓存已拆出的参数，减少重复 parse
    public sealed class CompiledResult
    {
        public CompiledType Type;
        // ValueChange:
        public string Range, OriginVal, GoalVal;
        // Function:
        public string FuncName, ParameterList;
        public string[] Parameters;

        /// <summary>
        /// Mixes the set fields with factor 31. Null fields and ParameterList are skipped, so
        /// results differing only there hash alike. unchecked lets the product wrap instead of
        /// throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int h = (int)Type;
                if (Range != null) h = h * 31 + Range.GetHashCode();
                if (OriginVal != null) h = h * 31 + OriginVal.GetHashCode();
                if (GoalVal != null) h = h * 31 + GoalVal.GetHashCode();
                if (FuncName != null) h = h * 31 + FuncName.GetHashCode();
                if (Parameters != null)
                {
                    for (int i = 0; i < Parameters.Length; i++)
                        if (Parameters[i] != null) h = h * 31 + Parameters[i].GetHashCode();
                }
                return h;
            }
        }
    }
    public enum CompiledType { ValueChange, Function }

    /// <summary>
    /// Keyed by the raw effect string and never evicted, so each distinct string is compiled once
    /// for the process lifetime. Concurrent, because ExecuteResultFastAsync fills it from a worker
    /// thread while the main thread reads it.
    /// </summary>
    static readonly ConcurrentDictionary<string, CompiledResult> _cache =
        new ConcurrentDictionary<string, CompiledResult>(Environment.ProcessorCount, 4096);
    /// <summary>
    /// A set, so a card marked several times before a flush is refreshed once.
    /// </summary>
    static readonly HashSet<CardInfo> _dirtyCards = new HashSet<CardInfo>();
    static bool _markAllCardsDirty;

    // —— 仅供“订阅”的系统使用：标脏而不是立即刷新
    public static void MarkCardDirty(CardInfo c)
    {
        if (c == null) return;
        _dirtyCards.Add(c);
    }

    public static void MarkAllCardsDirty()
    {
        _markAllCardsDirty = true;
    }

    // —— 把标脏的卡牌统一投递到主线程刷新
    public static void FlushUI()
    {
        // The set is copied into a pooled list and cleared before posting. Cards marked after this
        // point land in the next flush, and the posted action never reads the live set.
        if (_dirtyCards.Count > 0)
        {
            var list = ListPool<CardInfo>.Get();
            list.AddRange(_dirtyCards);
            _dirtyCards.Clear();
            EffectThreading.PostUI(() =>
            {
                for (int i = 0; i < list.Count; i++)
                    list[i]?.UpdateView();        // 主线程刷新
                // The list goes back to the pool only after the main-thread pass, so it must not
                // be touched between Get and this Release.
                ListPool<CardInfo>.Release(list);
            });
        }

        // Independent of the per-card pass; both can be queued in one flush, with the full refresh
        // after.
        if (_markAllCardsDirty)
        {
            EffectThreading.PostUI(() =>
            {
                CardManager.Instance.AllUpdateView();
            });
            _markAllCardsDirty = false;
        }
    }

    // ============ 统一核心：不做任何 UI 副作用 ============

    public static void ExecuteResultFast(
        string result, string trigger, out int moneyChange,
        CardInfo self = null, Vector2Int coordinate = default,
        Vector3 sourcePos = default, PendantInfo selfPendant = null)
    {
        // Assigned before the early return because an out parameter must be set on every path.
        // Null or empty input does nothing and reports 0.
        moneyChange = 0;
        if (string.IsNullOrEmpty(result)) return;

        // 编译缓存（去分配）
        if (!_cache.TryGetValue(result, out var compiled))
        {
            compiled = Compile(result);
            _cache[result] = compiled;
        }

        switch (compiled.Type)
        {
            case CompiledType.ValueChange:
                {
                    // Only Num goes to the numeric path; every other type takes the string path.
                    var type = DataManager.instance.ValueTypeTable.FindTypeByValueName(compiled.OriginVal);
                    if (type == ValType.Num)
                        EffectHandle.ExecuteForNum(compiled.Range, compiled.OriginVal, compiled.GoalVal, trigger, out moneyChange, ref self, ref selfPendant, coordinate, sourcePos);
                    else
                        EffectHandle.ExecuteForStr(
                            compiled.Range, compiled.OriginVal, compiled.GoalVal, trigger, out moneyChange,
                            ref self, ref selfPendant, coordinate, sourcePos);
                    break;
                }
            case CompiledType.Function:
                // self and selfPendant are passed by value here, unlike the ref arguments of the
                // value-change path.
                EffectHandle.ExexcuteFunc(
                    compiled.FuncName, compiled.ParameterList, compiled.Parameters,
                    trigger, out moneyChange, self, coordinate, sourcePos, selfPendant);
                break;
        }
    }

    // ——（推荐）异步入口：后台编译，最后抛回主线程执行 ExecuteResultFast
    public static void ExecuteResultFastAsync(
        string result, string trigger, out int moneyChange,
        CardInfo self = null, Vector2Int coordinate = default,
        Vector3 sourcePos = default, PendantInfo selfPendant = null)
    {
        // Out parameters cannot be captured by the lambda, so callers of this overload always get
        // 0. The real money change is discarded.
        moneyChange = 0;
        if (string.IsNullOrEmpty(result)) return;

        // Only compiles on the background thread. The returned action is never null, so it is
        // always queued and runs whenever MainThreadDispatcher.Flush is next called.
        EffectThreading.Run(() =>
        {
            // 后台：重活——编译/解析/拆分（不做任何 UI 调用，不依赖 out）
            if (!_cache.TryGetValue(result, out var compiled))
            {
                compiled = Compile(result);
                _cache[result] = compiled;
            }

            // 返回“UI 构建动作”
            return () =>
            {
                // 主线程执行
                ExecuteResultFast(result, trigger, out int _,
                                  self, coordinate, sourcePos, selfPendant);
            };
        });
    }

    // —— 编译：把 string 拆成可直接访问的片段（避免每度分配）
    static CompiledResult Compile(string result)
    {
        // The value-change form needs at least three top-level comma parts: range, origin and
        // goal. Fewer make the list indexer throw ArgumentOutOfRangeException. Extra parts are
        // ignored.
        if (!EffectHandle.IsResultFunc(result))
        {
            var parts = new List<EffectHandle.Slice>(4);
            EffectHandle.SplitTopLevel(result.AsSpan(), ',', parts);
            var range = EffectHandle.Unquote(EffectHandle.Trim(parts[0].Get(result.AsSpan()))).ToString();
            var ori = EffectHandle.Unquote(EffectHandle.Trim(parts[1].Get(result.AsSpan()))).ToString();
            var goal = EffectHandle.Unquote(EffectHandle.Trim(parts[2].Get(result.AsSpan()))).ToString();
            return new CompiledResult { Type = CompiledType.ValueChange, Range = range, OriginVal = ori, GoalVal = goal };
        }
        else
        {
            var span = result.AsSpan();
            // Uses the first '(' and the last ')', so nested parentheses stay inside the parameter
            // text. Example: "F(a;b)" gives FuncName "F", ParameterList "a;b", Parameters
            // ["a","b"].
            int l = span.IndexOf('('), r = span.LastIndexOf(')');
            // With no usable parentheses the whole string becomes FuncName, with no parameters and
            // a null ParameterList.
            if (l < 0 || r <= l) return new CompiledResult { Type = CompiledType.Function, FuncName = result, Parameters = Array.Empty<string>() };

            var func = EffectHandle.Trim(span.Slice(0, l)).ToString();
            var ps = span.Slice(l + 1, r - l - 1);
            var list = new List<EffectHandle.Slice>(8);
            EffectHandle.SplitTopLevel(ps, ';', list);
            var arr = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
                arr[i] = EffectHandle.Unquote(EffectHandle.Trim(list[i].Get(ps))).ToString();

            return new CompiledResult { Type = CompiledType.Function, FuncName = func, ParameterList = ps.ToString(), Parameters = arr };
        }
    }
}
