/*
 * Caches compiled expressions by their exact text, so each distinct string is parsed once.
 * IfExpressionCache builds boolean delegates from four-part conditions joined by && and ||, or
 * from three-part ones joined by | and &. In both, AND binds tighter than OR and evaluation
 * short-circuits. GoalValCache maps a goal string to a float delegate that calls an EffectHandle
 * helper chosen by keyword, or returns a parsed constant, negated when the string starts with '-'.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class IfExpressionCache
{
    /// <summary>
    /// 先看静态编译缓存，有则直接跑。
    /// </summary>
    private static readonly Dictionary<string, Func<CardInfo, Vector2Int, PendantInfo, bool>> _cache =
        new Dictionary<string, Func<CardInfo, Vector2Int, PendantInfo, bool>>(1024);

    /// <summary>
    /// A null or empty expression counts as no condition and passes.
    /// </summary>
    public static bool CheckIf(string expr, CardInfo self, Vector2Int coordinate, PendantInfo pendant)
    {
        if (string.IsNullOrEmpty(expr)) return true;
        if (_cache.TryGetValue(expr, out var fn))
            return fn(self, coordinate, pendant);

        // 尚未缓存 ->编译后执行
        fn = Compile(expr);
        // The compiled delegate is stored only if Compile returns; an expression that throws is
        // parsed again, and throws again, on every call.
        _cache[expr] = fn;

        return fn(self, coordinate, pendant);
    }

    public static Func<CardInfo, Vector2Int, PendantInfo, bool> Compile(string expr)
    {
        // 用 Span 包一层 原 string, 避免切割时产生堆分配
        var span = expr.AsSpan();
        // Operators are detected anywhere in the text; parentheses are not treated specially.
        bool hasAnd = span.IndexOf("&&".AsSpan(), StringComparison.Ordinal) >= 0;
        bool hasOr = span.IndexOf("||".AsSpan(), StringComparison.Ordinal) >= 0;

        var outerParts = new List<EffectHandle.Slice>(8);

        // &&
        if (hasAnd && !hasOr)
        {
            EffectHandle.SplitByToken(span, "&&".AsSpan(), outerParts);

            // 每个条目 (四段式)
            var compiledConds = new List<ConditionCompiled>(outerParts.Count);
            foreach (var part in outerParts)
            {
                var cond = ConditionCompiler.CompileFourPart(part.Get(span));
                compiledConds.Add(cond);
            }

            // Stops at the first false condition.
            return (self, coord, pd) =>
            {
                foreach (var cond in compiledConds)
                {
                    if (!ConditionCompiler.Check(cond, self, coord, pd))
                        return false;
                }
                return true;
            };
        }

        // ||
        if (!hasAnd && hasOr)
        {
            EffectHandle.SplitByToken(span, "||".AsSpan(), outerParts);
            var compiledConds = new List<ConditionCompiled>(outerParts.Count);
            foreach (var part in outerParts)
            {
                var cond = ConditionCompiler.CompileFourPart(part.Get(span));
                compiledConds.Add(cond);
            }

            return (self, coord, pd) =>
            {
                foreach (var cond in compiledConds)
                {
                    if (ConditionCompiler.Check(cond, self, coord, pd))
                        return true;
                }
                return false;
            };
        }

        // 无逻辑运算符
        if (!hasAnd && !hasOr)
        {
            // With no operator, the whole string must be a single four-part condition.
            var cond = ConditionCompiler.CompileFourPart(span);
            return (self, coord, pd) => ConditionCompiler.Check(cond, self, coord, pd);
        }

        // 混合 && || 
        // || 分组
        EffectHandle.SplitByToken(span, "||".AsSpan(), outerParts);

        var blockFuncs = new List<Func<CardInfo, Vector2Int, PendantInfo, bool>>(outerParts.Count);
        foreach (var blockSlice in outerParts)
        {
            var blockSpan = blockSlice.Get(span);
            var inner = new List<EffectHandle.Slice>(4);
            EffectHandle.SplitByToken(blockSpan, "&&".AsSpan(), inner);

            var compiledConds = new List<ConditionCompiled>(inner.Count);
            foreach (var condSlice in inner)
            {
                // Inner slices are relative to the block, so they are read from blockSpan, not
                // from the full span.
                var cond = ConditionCompiler.CompileFourPart(condSlice.Get(blockSpan));
                compiledConds.Add(cond);
            }

            blockFuncs.Add((self, coord, pd) =>
            {
                foreach (var cond in compiledConds)
                {
                    if (!ConditionCompiler.Check(cond, self, coord, pd))
                        return false;
                }
                return true;
            });
        }

        // 最终把多个块按 || 判断
        return (self, coord, pd) =>
        {
            foreach (var fn in blockFuncs)
            {
                if (fn(self, coord, pd))
                    return true;
            }
            return false;
        };
    }

    /// <summary>
    /// Uses single-character '|' and '&amp;' separators with three-part conditions, always building
    /// the OR-of-AND-blocks structure.
    /// </summary>
    public static Func<CardInfo, Vector2Int, PendantInfo, bool> CompileThreePart(string expr)
    {
        var span = expr.AsSpan();
        var outerParts = new List<EffectHandle.Slice>(8);
        EffectHandle.SplitByToken(span, "|".AsSpan(), outerParts);
        var blockFuncs = new List<Func<CardInfo,Vector2Int,PendantInfo,bool>>(outerParts.Count);

        foreach (var block in outerParts)
        {
            var innerParts = new List<EffectHandle.Slice>(4);
            EffectHandle.SplitByToken(block.Get(span), "&".AsSpan(), innerParts);
            var condCheckers = CompileConds(block.Get(span), innerParts);
            blockFuncs.Add((self, coord, pd) =>
            {
                for (int i = 0; i < condCheckers.Count; i++)
                    if (!ConditionCompiler.Check(condCheckers[i], self, coord, pd))
                        return false;
                return true;
            });
        }
        return (self, coord, pd) =>
        {
            for (int i = 0; i < blockFuncs.Count; i++)
                if (blockFuncs[i](self, coord, pd)) return true;
            return false;
        };
    }

    /// <summary>
    /// The slices index into fullSpan, so the caller must pass the same span that was split.
    /// </summary>
    private static List<ConditionCompiled> CompileConds(
        ReadOnlySpan<char> fullSpan,
        List<EffectHandle.Slice> parts)
    {
        var compiledConds = new List<ConditionCompiled>(parts.Count);
        foreach (var part in parts)
        {
            var cond = ConditionCompiler.CompileThreePart(part.Get(fullSpan));
            compiledConds.Add(cond);
        }
        return compiledConds;
    }
}

public static class GoalValCache
{
    private static readonly Dictionary<string, Func<CardInfo, Vector2Int, PendantInfo, float>> _cache = 
        new Dictionary<string, Func<CardInfo, UnityEngine.Vector2Int, PendantInfo, float>>(1024);
    
    /// <summary>
    /// Empty goals give 0; the defaults allow calls without a card, coordinate or pendant.
    /// </summary>
    public static float GetGoalVal(string goal, CardInfo self = null, Vector2Int coordinate = default, PendantInfo selfPendant = null)
    {
        if (string.IsNullOrEmpty(goal)) return 0f;
        if (_cache.TryGetValue(goal, out var fn))
        {   
            return fn(self, coordinate, selfPendant);
        }
        fn = Compile(goal);
        _cache[goal] = fn;
        return fn(self, coordinate, selfPendant);
    }

    private static Func<CardInfo, Vector2Int, PendantInfo, float> Compile(string goal)
    {
        // "*-3" sets both flags and leaves core "3", giving -3; "-5" gives -5; a leading '=' or
        // '*' is removed before the core is matched.
        bool isMul = goal.Length > 0 && (goal[0] == '=' || goal[0] == '*');
        bool isSub = goal.Length > 0 && goal[0] == '-';
        if (isMul && goal.Length > 1) isSub = goal[1] == '-';

        string core = goal;
        if (isMul) core = core.Substring(1);
        if (isSub) core = core.Substring(1);

        Func<CardInfo, Vector2Int, PendantInfo, float> innerFunc;
        
        // Keywords are tested in this order and the first match wins, so a core containing both
        // "Operation" and "Tally" goes to Operation.
        if (core.Contains("Operation")) 
        {
            innerFunc = (c,coord,p) => EffectHandle.Operation(core.AsSpan(), c, coord, p);
        }
        else if (core.Contains("CountSpecialVal"))
        {
            innerFunc = (c,coord,p) => EffectHandle.CountSpecialVal(core.AsSpan(), c, coord, p);
        }
        else if (core.Contains("GetAroundEmptyLandCount"))
        {
            innerFunc = (c,coord,p) => EffectHandle.GetAroundEmptyLandCount(coord);
        }
        else if (core.Contains("RandomInt"))
        {
            innerFunc = (c,coord,p) => EffectHandle.RandomInt(core);
        }
        else if (core.Contains("Tally"))
        {
            innerFunc = (c,coord,p) => EffectHandle.Tally(core.AsSpan(), c, coord, p);
        }
        else if (core.Contains("GetDataInt"))
        {
            innerFunc = (c,coord,p) => EffectHandle.GetDataInt(core.AsSpan(), c, coord, p);
        }
        else
        {
            // Constants allow thousands separators under invariant culture, so "1,000" parses as
            // 1000.
            if (float.TryParse(core, NumberStyles.Float | NumberStyles.AllowThousands, 
                CultureInfo.InvariantCulture, out float val))
            {
                innerFunc = (c,coord,p) => val;
            }
            else
            {   
                // Because the delegate is cached, the warning is logged only once per distinct
                // goal string, which then always yields 0.
                Debug.LogWarning("无法识别的 GoalVal: " + goal);
                innerFunc = (c,coord,p) => 0;
            }
        }

        // 根据 '-' 取反
        if (isSub)
        {
            // The previous delegate is copied into a local first; capturing innerFunc itself would
            // make the new lambda call itself forever.
            var inner = innerFunc;
            innerFunc = (c,coord,p) => -inner(c, coord, p);
        }

        return innerFunc;
    }
}
