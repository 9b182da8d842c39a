/*
 * Holds an inspector-built table of range names, each with a CanFilter flag.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Data/RangeTable", order = 2)]
public class RangeTableData : ScriptableObject
{
    public List<RangeAttribute> RangeTable;

    /// <summary>
    /// 通过Range名称，查表判断是否能用「翻译词典」
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool IsFilterByName(string name)
    {
        // Returns CanFilter of the first entry whose name matches exactly. An unknown name throws
        // instead of defaulting to false.
        foreach (var r in RangeTable)
        {
            if (r.rangeName == name)
            {
                return r.CanFilter;
            }
        }
        throw new System.Exception("找不到对应range的类型，名称可能有误");
    }

    [System.Serializable]
    public class RangeAttribute
    {
        public string rangeName;
        public bool CanFilter;
    }
}
