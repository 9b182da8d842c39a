/// <summary>
/// 条件比较符（ConditionCompiler）。
/// </summary>
public enum CompareOp
{
    Equal,
    NotEqual,
    Bigger,
    Smaller,
    BiggerOrEqual,
    SmallerOrEqual,
    Contains,
    NotContains,
}
