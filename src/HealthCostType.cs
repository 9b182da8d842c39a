/// <summary>
/// 打出卡牌扣血量的来源（CardInfo.AnalyseHealthCost）。
/// </summary>
public enum HealthCostType
{
    /// <summary>
    /// Members have implicit values in declaration order, so None is 0.
    /// </summary>
    None,
    SpecialVal,
    TimeLabel,
    EffectPar1,
    ConstantValue,
}
