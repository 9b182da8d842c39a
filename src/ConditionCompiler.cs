/*
 * Turns condition text into ConditionCompiled records once, so they can be evaluated many times
 * against a card, a grid coordinate and a pendant. The three-part form (field, operator, target)
 * always reads the card scope with range "Self", and the four-part form adds a leading scope.
 * Integer fields get an int getter plus a constant or a compiled target expression. String fields
 * with Contain/NotContain get a string predicate, and any other string comparison becomes an
 * integer comparison of ids from StringIdMapper. Check then picks a path by the stored origin type
 * and by which delegates were filled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using UnityEngine;
using Random = System.Random;

public static class ConditionCompiler
{
    /// <summary>
    /// Prebuilt predicates keyed by each term in EffectStringHelper._zhToEn, plus a "NOT_" key for
    /// the negated form; each one matches either the term or its mapped counterpart, so a target
    /// written in either language hits the same check.
    /// </summary>
    private static readonly Dictionary<string, Func<string, bool>> _containsFuncs = new Dictionary<string, Func<string, bool>>();
    
    /// <summary>
    /// Runs before first use of the class, so _containsFuncs is filled before any compile call
    /// looks it up; the indexer assignment overwrites rather than throws on a repeated key.
    /// </summary>
    static ConditionCompiler()
    {
        // 预构建 Contains/NotContains 缺省值的闭包
        // 这样在复现时就不用再在 EffectStringHelper 里遍历字典了
        foreach (var kvp in EffectStringHelper._zhToEn)
        {
            string zh = kvp.Key;
            string en = kvp.Value;
            // True only for a non-null string containing either form, using ordinal
            // (case-sensitive) search.
            _containsFuncs[zh] = s => s != null && (
                s.AsSpan().IndexOf(zh.AsSpan(), StringComparison.Ordinal) >= 0 ||
                s.AsSpan().IndexOf(en.AsSpan(), StringComparison.Ordinal) >= 0);
            // Negation of the above, except that null counts as "does not contain" and so returns
            // true.
            _containsFuncs["NOT_" + zh] = s => s == null || (
                s.AsSpan().IndexOf(zh.AsSpan(), StringComparison.Ordinal) < 0 &&
                s.AsSpan().IndexOf(en.AsSpan(), StringComparison.Ordinal) < 0);
        }
    }

    /// <summary>
    /// Splits at the first two separators among ',', ';' and '\'', so "Level,Bigger,3" gives left
    /// "Level", op "Bigger", right "3"; any later separators stay inside the target; fewer than two
    /// separators throws.
    /// </summary>
    public static ConditionCompiled CompileThreePart(ReadOnlySpan<char> span)
    {
        span = EffectHandle.Trim(span);
        int idx = span.IndexOfAny(',', ';', '\'');
        if (idx < 0) throw new Exception("Bad 3-part condition: " + span.ToString());

        // The index found here is relative to the slice, so the next line shifts it back: for
        // "A,B,C", idx is 1, the slice "B,C" gives 1, and indexEnd becomes 3.
        int indexEnd = span.Slice(idx + 1).IndexOfAny(',', ';', '\'');
        if (indexEnd < 0) throw new Exception("Bad 3-part condition: " + span.ToString());
        indexEnd += idx + 1;   // 对齐到原始span

        var left = EffectHandle.Trim(span.Slice(0, idx));
        // Length indexEnd - idx - 1 leaves out both separators, e.g. 3 - 1 - 1 = 1 for "B".
        var op = EffectHandle.Trim(span.Slice(idx + 1, indexEnd - idx-1));
        var right = EffectHandle.Trim(span.Slice(indexEnd + 1));
        var cond = new ConditionCompiled();
        cond.Scope = ValueScope.Card;
        // The value type table decides the branch; any type other than Int32 is handled as a
        // string comparison.
        cond.OriginType = EffectHandle._dataManager.ValueTypeTable.FindTypeByValueName(left);
        cond.Operator = ParseOperator(op);
        
        if (cond.OriginType == ValType.Int32)
        {
            cond.IntGetter = ResolveIntGetter(cond.Scope,left.ToString(), "Self");
            // 右侧 常量/变量
            if (int.TryParse(right, NumberStyles.Integer | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int constInt))
            {
                cond.TargetIsConst = true;
                cond.TargetInt = constInt;
            }
            else
            {
                cond.TargetIsConst = false;
                cond.TargetRaw = right.ToString();
                cond.TargetIntGetter = CompileGoalVal(cond.TargetRaw);   // 复用原有编译方法
            }
        }
        else
        {
            string paramName = left.ToString();
            string scopeStr = "Self";
            string targetStr = right.ToString();
            cond.StrGetter = ResolveStrGetter(cond.Scope, paramName, scopeStr);
            if (cond.Operator == CompareOp.Contains)
            {
                // A known term uses its bilingual predicate; otherwise only the exact target text
                // is searched.
                if (_containsFuncs.TryGetValue(targetStr, out var func))
                    cond.StrChecker = func;
                else
                    cond.StrChecker = s => s != null && s.AsSpan().IndexOf(targetStr.AsSpan(), StringComparison.Ordinal) >= 0;
            }
            else if (cond.Operator == CompareOp.NotContains)
            {
                string notKey = "NOT_" + targetStr;
                if (_containsFuncs.TryGetValue(notKey, out var func))
                    cond.StrChecker = func;
                else
                    cond.StrChecker = s => s == null || s.AsSpan().IndexOf(targetStr.AsSpan(), StringComparison.Ordinal) < 0;
            }
            else
            {
                // Other operators compare StringIdMapper ids, so Equal/NotEqual test string
                // identity, while Bigger and similar compare the id numbers themselves.
                cond.IntGetter = ResolveStringIdGetter(cond.Scope, paramName, scopeStr);
                cond.TargetIsConst = true;
                cond.TargetStrId = StringIdMapper.GetId(targetStr);
            }
        }

        return cond;
    }

    /// <summary>
    /// Same output as the three-part form but split on commas only, into scope, origin, operator
    /// and target, e.g. "Global,X,BiggerOrEqual,10"; commas after the third stay in the target, and
    /// fewer than three throws.
    /// </summary>
    public static ConditionCompiled CompileFourPart(ReadOnlySpan<char> span)
    {   
        span = EffectHandle.Trim(span);
        int firstComma = span.IndexOf(',');
        if (firstComma < 0) throw new Exception("Bad 4-part condition: " + span.ToString());
        int secondComma = span.Slice(firstComma + 1).IndexOf(',');
        if (secondComma < 0) throw new Exception("Bad 4-part condition: " + span.ToString());
        secondComma += firstComma + 1;
        int thirdComma = span.Slice(secondComma + 1).IndexOf(',');
        if (thirdComma < 0) throw new Exception("Bad 4-part condition: " + span.ToString());
        thirdComma += secondComma + 1;
        var scope = EffectHandle.Trim(span.Slice(0, firstComma));
        var origin = EffectHandle.Trim(span.Slice(firstComma + 1, secondComma - firstComma-1));
        var op = EffectHandle.Trim(span.Slice(secondComma + 1, thirdComma - secondComma-1));
        var right = EffectHandle.Trim(span.Slice(thirdComma + 1));
        var cond = new ConditionCompiled();
        // The raw scope text is also passed on as the range for card-scope getters, so it selects
        // which card is read.
        cond.Scope = ParseScope(scope);
        cond.OriginType = EffectHandle._dataManager.ValueTypeTable.FindTypeByValueName(origin);
        cond.Operator = ParseOperator(op);

        if (cond.OriginType == ValType.Int32)
        {
            cond.IntGetter = ResolveIntGetter(cond.Scope, origin.ToString(), scope.ToString());
            // 右侧 常量/变量
            if (int.TryParse(right, NumberStyles.Integer | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int constInt))
            {
                cond.TargetIsConst = true;
                cond.TargetInt = constInt;
            }
            else
            {
                cond.TargetIsConst = false;
                cond.TargetRaw = right.ToString();
                cond.TargetIntGetter = CompileGoalVal(cond.TargetRaw);   // 复用原有编译方法
            }
        }
        else
        {
            string originStr = origin.ToString();
            string scopeStr = scope.ToString();
            string targetStr = right.ToString();
            cond.StrGetter = ResolveStrGetter(cond.Scope, originStr, scopeStr);
            if (cond.Operator == CompareOp.Contains)
            {
                if (_containsFuncs.TryGetValue(targetStr, out var func))
                    cond.StrChecker = func;
                else
                    cond.StrChecker = s => s != null && s.AsSpan().IndexOf(targetStr.AsSpan(), StringComparison.Ordinal) >= 0;
            }
            else if (cond.Operator == CompareOp.NotContains)
            {
                string notKey = "NOT_" + targetStr;
                if (_containsFuncs.TryGetValue(notKey, out var func))
                    cond.StrChecker = func;
                else
                    cond.StrChecker = s => s == null || s.AsSpan().IndexOf(targetStr.AsSpan(), StringComparison.Ordinal) < 0;
            }
            else
            {
                cond.IntGetter = ResolveStringIdGetter(cond.Scope, originStr, scopeStr);
                cond.TargetIsConst = true;
                cond.TargetStrId = StringIdMapper.GetId(targetStr);
            }
        }

        return cond;
    }
    
    /// <summary>
    /// Wraps the string getter so a null value maps to -1 and any other value maps to its
    /// StringIdMapper id.
    /// </summary>
    private static IntGetter ResolveStringIdGetter(ValueScope scope, string field, string scopeStr)
    {
        var strGetter = ResolveStrGetter(scope, field, scopeStr);
        return (card, coord, pendant) =>
        {
            string s = strGetter(card, coord, pendant);
            return s == null ? -1 : StringIdMapper.GetId(s);
        };
    }

    /// <summary>
    /// Two exact inner texts read the card field directly; every other expression calls
    /// EffectHandle.GetGoalVal on each evaluation, with the float result truncated to int.
    /// </summary>
    public static IntGetter CompileGoalVal(string expr)
    {
        // 快速路径: GetDataInt(SelfCard:HarvestIncome)
        if (expr.StartsWith("GetDataInt(") && expr.EndsWith(")"))
        {
            // Takes the text after the 11-character prefix and drops the final ')': a string of
            // length N yields N - 12 characters.
            string inner = expr.Substring("GetDataInt(".Length, expr.Length - "GetDataInt(".Length - 1);
            if (inner == "SelfCard:HarvestIncome")
                return (card, c, p) => card.HarvestIncome;
            if (inner == "SelfCard:SpecialVal")
                return (card, c, p) => card.SpecialVal;
        }
        // 其它情况依然回落
        return (card,c,p) => (int)EffectHandle.GetGoalVal(expr.AsSpan(), card, c, p);
    }

    /// <summary>
    /// Exact, case-sensitive match; any unrecognised text falls back to card scope.
    /// </summary>
    private static ValueScope ParseScope(ReadOnlySpan<char> scope)
    {
        if (scope.SequenceEqual("Global".AsSpan())) return ValueScope.Global;
        if (scope.SequenceEqual("SelfPendant".AsSpan())) return ValueScope.SelfPendant;
        return ValueScope.Card;
    }

    /// <summary>
    /// "IsNot" and "NotEqual" share one operator, as do "Is" and "Equal"; unknown text throws,
    /// which fails the whole compile.
    /// </summary>
    private static CompareOp ParseOperator(ReadOnlySpan<char> op)
    {
        if (op.SequenceEqual("Equal".AsSpan())) return CompareOp.Equal;
        if (op.SequenceEqual("IsNot".AsSpan())) return CompareOp.NotEqual;
        if (op.SequenceEqual("NotEqual".AsSpan())) return CompareOp.NotEqual;
        if (op.SequenceEqual("Bigger".AsSpan())) return CompareOp.Bigger;
        if (op.SequenceEqual("Smaller".AsSpan())) return CompareOp.Smaller;
        if (op.SequenceEqual("SmallerOrEqual".AsSpan())) return CompareOp.SmallerOrEqual;
        if (op.SequenceEqual("BiggerOrEqual".AsSpan())) return CompareOp.BiggerOrEqual;
        if (op.SequenceEqual("Is".AsSpan())) return CompareOp.Equal;  // "Are/Is" 常用于"=="
        if (op.SequenceEqual("Contain".AsSpan())) return CompareOp.Contains;
        if (op.SequenceEqual("NotContain".AsSpan())) return CompareOp.NotContains;
        throw new Exception("Unknown operator " + op.ToString());
    }

    /// <summary>
    /// Global and SelfPendant pass 0 and 1 to GetIntVal; card scope resolves the range on every
    /// evaluation and passes 2 with the first card found.
    /// </summary>
    private static IntGetter ResolveIntGetter(ValueScope scope, string paramName, string range = "")
    {
        if (scope == ValueScope.Global)
            return (c,coord,p) => EffectHandle.GetIntVal(paramName, 0, c, coord, p);
        if (scope == ValueScope.SelfPendant)
            return (c,coord,p) => EffectHandle.GetIntVal(paramName, 1, c, coord, p);
        return (c,coord,p) =>
        {
            var list = EffectHandle.GetCardInfoByRange(range, c, coord, p);
            return EffectHandle.GetIntVal(paramName, 2, list[0], coord, p);
        };
    }

    /// <summary>
    /// Mirrors ResolveIntGetter with the same 0/1/2 arguments, but GetStrVal takes no coordinate.
    /// </summary>
    private static StrGetter ResolveStrGetter(ValueScope scope, string paramName, string range = "")
    {
        if (scope == ValueScope.Global) 
            return (c, coord, p) => EffectHandle.GetStrVal(paramName, 0, c, p);
        if (scope == ValueScope.SelfPendant)
            return (c,coord,p) => EffectHandle.GetStrVal(paramName, 1, c, p);
        return (c, coord, p) =>
        {
            var list = EffectHandle.GetCardInfoByRange(range, c, coord, p);
            return EffectHandle.GetStrVal(paramName, 2, list[0], p);
        };
    }
    
    /// <summary>
    /// Integer targets come from the constant, from the compiled getter, or from GetGoalVal on
    /// TargetRaw when no getter was set. String conditions use StrChecker when present and
    /// otherwise compare ids.
    /// </summary>
    public static bool Check(ConditionCompiled cond, CardInfo self, Vector2Int coordinate, PendantInfo pendant)
    {
        if (cond.OriginType == ValType.Int32)
        {
            int origin = cond.IntGetter(self, coordinate, pendant);
            int comp = cond.TargetIsConst
                ? cond.TargetInt
                : (cond.TargetIntGetter != null
                    ? cond.TargetIntGetter(self, coordinate, pendant)
                    : (int)EffectHandle.GetGoalVal(cond.TargetRaw, self, coordinate, pendant));
            return VarifyInt(origin, comp, cond.Operator);
        }
        else
        {
            if (cond.StrChecker != null)
            {
                string s = cond.StrGetter(self, coordinate, pendant);
                return cond.StrChecker(s);
            }
            else
            {
                int originId = cond.IntGetter(self, coordinate, pendant);
                return VarifyInt(originId, cond.TargetStrId, cond.Operator);
            }
        }
    }

    /// <summary>
    /// Contains and NotContains fall to the default case here and return false.
    /// </summary>
    private static bool VarifyInt(int origin, int comp, CompareOp op)
    {
        switch (op)
        {
            case CompareOp.Equal: return origin == comp;
            case CompareOp.NotEqual: return origin != comp;
            case CompareOp.Bigger: return origin > comp;
            case CompareOp.Smaller: return origin < comp;
            case CompareOp.SmallerOrEqual: return origin <= comp;
            case CompareOp.BiggerOrEqual: return origin >= comp;
            default: return false;
        }
    }

    private static bool VarifyStr(string origin, string comp, CompareOp op)
    {
        switch (op)
        {
            case CompareOp.Equal: return origin == comp;
            case CompareOp.NotEqual: return origin != comp;
            case CompareOp.Contains: return origin != null && origin.Contains(comp);
            case CompareOp.NotContains: return origin == null || !origin.Contains(comp);
            default: return false;
        }
    }
}
