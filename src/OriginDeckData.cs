/*
 * Lists the starting card pool by name; IsOriginCard checks membership with exact, case-sensitive
 * matching.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 原初卡池包，一开始默认的卡池，不能被删除
/// </summary>
[CreateAssetMenu(fileName = "Data", menuName = "Data/OriginDeck", order = 2)]
public class OriginDeckData : ScriptableObject
{
    public List<string> OriginCardNames;

    public bool IsOriginCard(string name)
    {
        return OriginCardNames.Contains(name);
    }
}
