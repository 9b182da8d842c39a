using UnityEngine;

/// <summary>
/// 编译后的条件取整数值：卡牌、坐标、挂件 → 整数（ConditionCompiler）。
/// </summary>
public delegate int IntGetter(CardInfo card, Vector2Int coord, PendantInfo pendant);
