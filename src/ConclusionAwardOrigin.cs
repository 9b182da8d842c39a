/// <summary>
/// 年终奖来源，数值是 Disp_Conclusion.Str_Origins 的下标；None 不显示来源。
/// </summary>
public enum ConclusionAwardOrigin
{
    None,
    Cataclysm,
    Disaster,
    YearBonus,
}
