/// <summary>
/// 年终奖类型。数值是 Btn_ConclusionAward.Names 的下标（0 金币 1 卡包 2 大卡包 3 挂件包 4 大挂件包 5 开地 6 回血），
/// 也按每类 5 级索引 Conclusion_AwardNodeIcon。
/// </summary>
public enum ConclusionAwardType
{
    Money = 0,
    CardPack = 1,
    PendantPack = 3,
    ExpandLand = 5,
    Health = 6,
}
