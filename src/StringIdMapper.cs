/*
 * Maps strings to dense integer IDs shared across the whole process. The first GetId call for a
 * string assigns the next index in _idToStr, so IDs run 0, 1, 2 in first-seen order, and GetString
 * maps an ID back to its string.
 */
using System.Collections.Generic;

public static class StringIdMapper
{
    private static readonly Dictionary<string, int> _strToId = new Dictionary<string, int>(256);
    private static readonly List<string> _idToStr = new List<string>(256);

    /// <summary>
    /// 获取字符串对应的编号，未登记时分配新编号
    /// </summary>
    public static int GetId(string str)
    {
        if (_strToId.TryGetValue(str, out var id))
        {
            return id;
        }
        id = _idToStr.Count;
        _strToId[str] = id;
        _idToStr.Add(str);
        return id;
    }

    /// <summary>
    /// 根据编号获取字符串
    /// </summary>
    public static string GetString(int id)
    {
        return _idToStr[id];
    }
}
