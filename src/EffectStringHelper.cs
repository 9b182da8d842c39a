/*
 * Maps Chinese card and pendant names to English text when the locale index is not 0, and compares
 * field values against such translated goals. Lookups try a fixed dictionary first, then a memo of
 * earlier lookups, then the Card and Pendant localization tables.
 */
using System;
using System.Collections.Generic;
using Common;

public static class EffectStringHelper
{

    public static readonly Dictionary<string, string> _zhToEn = new Dictionary<string, string>()
    {
        { "雨露","Raindrop"},
        { "蘑菇","Mushroom"},
        { "稻子","Rice"},//卡名翻译
        { "稻","Rice"},
        { "稻田","Rice Field"},
        { "嘣嘣","Boom-Boom"},
        { "露珠","Dewdrop"},
        { "(灾年)","(Harsh)"},
        { "群落苔藓","Colony Moss"},
        {"鸡蛋","Egg"},
        {"兔兔","Rabbit"},
        {"兔","Rabbit"},
    };

    /// <summary>
    /// Memoizes table results, including misses, which map a string to itself so later calls skip
    /// the table search.
    /// </summary>
    private static readonly Dictionary<string, string> _fallbackCache = new Dictionary<string, string>();

    /// <summary>
    /// 判断字段值与文本是否符合判断状态
    /// </summary>
    public static bool VarifyStr(ReadOnlySpan<char> origin, ReadOnlySpan<char> goal, VarifyWay way)
    {
        var enGoal = GetEnStr(goal); // 支持多语言

        // All comparisons are ordinal. Contain and NotContain look for the translated goal as a
        // substring of origin, and an unknown way returns false.
        return way switch
        {
            VarifyWay.Is => origin.SequenceEqual(enGoal),
            VarifyWay.Contain => origin.IndexOf(enGoal, StringComparison.Ordinal) >= 0,
            VarifyWay.IsNot => !origin.SequenceEqual(enGoal),
            VarifyWay.NotContain => origin.IndexOf(enGoal, StringComparison.Ordinal) < 0,
            _ => false
        };
    }


    public static ReadOnlySpan<char> GetEnStr(ReadOnlySpan<char> str)
    {
        if (GameManager.instance.LocaleIndex == 0) return str;
        return GetEnStr(str.ToString()).AsSpan();
    }
    /// <summary>
    /// 传入字符串，如果是中文的就返回英文翻译
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string GetEnStr(string str)
    {
        if (GameManager.instance.LocaleIndex == 0) return str;

        // 1️⃣ 优先走你维护好的中文字典
        if (_zhToEn.TryGetValue(str, out var fixedEn))
            return fixedEn;

        // 2️⃣ 再走缓存（防止重复运行时反查）
        if (_fallbackCache.TryGetValue(str, out var cachedEn))
            return cachedEn;

        // 3️⃣ 最后兜底：真正去表里查
        var key = CommonFunc.GetKeyByChineseValue("Card", str)
               ?? CommonFunc.GetKeyByChineseValue("Pendant", str);

        if (key == null)
        {
            _fallbackCache[str] = str;
            return str;
        }

        // The table is chosen from the key: keys starting with Card read the Card table, and all
        // others read the Pendant table.
        var tableName = key.StartsWith("Card") ? "Card" : "Pendant";
        var en = CommonFunc.GetEnStrFromCache(tableName, key);

        _fallbackCache[str] = en;
        return en;
    }

}
