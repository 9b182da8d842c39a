using UnityEngine;

/// <summary>
/// 编译后的条件取字符串值：卡牌、坐标、挂件 → 字符串（ConditionCompiler）。
/// </summary>
public delegate string StrGetter(CardInfo card, Vector2Int coord, PendantInfo pendant);
