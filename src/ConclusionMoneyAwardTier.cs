using System;

/// <summary>
/// 年终奖档位：数值在 [MinLimit, Maxlimt] 之间时奖励 Money（EpilogueClass）。
/// </summary>
[Serializable]
public class ConclusionMoneyAwardTier
{
    public int MinLimit;
    public int Maxlimt;
    public int Money;
}
