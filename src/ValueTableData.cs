/*
 * A ScriptableObject asset that lists value names with their ValType and looks up a type by name.
 * The lookup dictionaries are built on enable and rebuilt whenever the dictionary count differs
 * from the list count. The span overload matches names through per-hash lists, so a
 * ReadOnlySpan<char> needs no string, while the string overload uses a plain dictionary. Unlisted
 * names containing "Tally", "Operation" or "GetDataInt" count as Num; any other unknown name
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Data/ValueTable", order = 2)]
public class ValueTableData : ScriptableObject
{
    #region 参数
    [Tooltip("数值和类型配置表")]
    public List<ValueAndType> ValueTable = new List<ValueAndType>();

    private Dictionary<string, ValType> _valueDict;
    private Dictionary<int, List<(string, ValType)>> _valueHashDict;

    #endregion 参数

    #region 对外公共方法
    private void OnEnable()
    {
        BuildDictionary();
    }

    /// <summary>
    /// 构建字典
    /// </summary>
    private void BuildDictionary()
    {
        _valueDict = new Dictionary<string, ValType>(ValueTable.Count);
        _valueHashDict = new Dictionary<int, List<(string, ValType)>>(ValueTable.Count);

        foreach (var group in ValueTable)
        {
            // A repeated valName keeps the last type here but both entries in its hash list, where
            // the span lookup finds the first. Repeats also leave the counts unequal, so every
            // lookup rebuilds.
            _valueDict[group.valName] = group.type;
            int hash = GetSpanHashCode(group.valName.AsSpan());
            if (!_valueHashDict.TryGetValue(hash, out var list))
            {
                list = new List<(string, ValType)>();
                _valueHashDict[hash] = list;
            }
            list.Add((group.valName, group.type));
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int GetSpanHashCode(ReadOnlySpan<char> span)
    {
        int hash = 0;
        for (int i = 0; i < span.Length; i++)
        {
            // Overflow wraps in the default unchecked context; for example "ab" gives 97*31+98 =
            // 3105. Different names can share a hash, so each hash holds a list compared with
            // SequenceEqual.
            hash = hash * 31 + span[i];
        }
        return hash;
    }
    /// <summary>
    /// 根据值的名字查值的类型
    /// </summary>
    public ValType FindTypeByValueName(ReadOnlySpan<char> name)
    {
        // 首次使用时构建字典
        if (_valueDict == null || _valueDict.Count != ValueTable.Count)
        {
            BuildDictionary();
        }
        int hash = GetSpanHashCode(name);
        if (_valueHashDict.TryGetValue(hash, out var list))
        {
            foreach (var item in list)
            {
                if (name.SequenceEqual(item.Item1.AsSpan()))
                    return item.Item2;
            }
        }
        if (name.IndexOf("Tally".AsSpan()) >= 0 || name.IndexOf("Operation".AsSpan()) >= 0 || name.IndexOf("GetDataInt".AsSpan()) >= 0)
        {
            return ValType.Num;
        }
        throw new Exception("找不到对应值的类型，名称 " + name.ToString() + " 可能有误");
    }

    /// <summary>
    /// 根据值的名字查值的类型
    /// </summary>
    public ValType FindTypeByValueName(string name)
    {
        // 首次使用时构建字典
        if (_valueDict == null || _valueDict.Count != ValueTable.Count)
        {
            BuildDictionary();
        }

        // 尝试从字典获取
        if (_valueDict.TryGetValue(name, out var type))
            return type;
        if (name.Contains("Tally") || name.Contains("Operation") || name.Contains("GetDataInt"))
        {
            return ValType.Num;
        }
        throw new Exception("找不到对应值的类型，名称" + name + "可能有误");
    }
    #endregion 对外公共方法
    #region 辅助结构体

    [Serializable]
    public class ValueAndType
    {
        public string valName;
        public ValType type;
    }

    #endregion 辅助结构体
}
