/// <summary>
/// 解锁内容类型，数值是 Summary_Unlock 颜色和前缀列表的下标。
/// </summary>
public enum UnlockType
{
    Card,
    Pendant,
    Skin,
    BeginEffect,
    Character,
}
