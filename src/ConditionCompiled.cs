using System;

/// <summary>
/// ConditionCompiler 编译出的一条条件，由 ConditionCompiler.Check 求值。
/// 数值条件：IntGetter 取左值，与常量 TargetInt 或 TargetIntGetter / TargetRaw 算出的右值比较。
/// 字符串条件：Contains/NotContains 用 StrGetter + StrChecker，其余比较符用 IntGetter 取字符串 id 与 TargetStrId 比较。
/// </summary>
public class ConditionCompiled
{
    public ValueScope Scope;                 //取值来源
    public ValType OriginType;               //左值的类型
    public CompareOp Operator;               //比较符

    public IntGetter IntGetter;              //左值（整数或字符串 id）
    public StrGetter StrGetter;              //左值（字符串）
    public Func<string, bool> StrChecker;    //字符串包含判断

    public bool TargetIsConst;               //右值是否为常量
    public int TargetInt;                    //常量右值
    public int TargetStrId;                  //常量右值的字符串 id
    public string TargetRaw;                 //右值原文（公式）
    public IntGetter TargetIntGetter;        //右值公式编译结果
}
