/// <summary>
/// 数值表（ValueTableData）中数值的类型。Num 与 Int32 是同一个值：效果执行（EffectHandleOptimized）
/// 以 Num 走数值分支，条件编译（ConditionCompiler）以 Int32 走数值分支，同一个数值名两边必须一致。
/// 其余（字符串）走字符串分支。
/// </summary>
public enum ValType
{
    Num,
    Int32 = Num,
    String,
}
