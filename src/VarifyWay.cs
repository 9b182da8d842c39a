/// <summary>
/// 字符串校验方式（EffectStringHelper.VarifyStr）。
/// </summary>
public enum VarifyWay
{
    Is,
    IsNot,
    Contain,
    NotContain,
}
