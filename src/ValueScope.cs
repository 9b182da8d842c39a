/// <summary>
/// 条件取值的来源：全局数值、自身挂件、卡牌。
/// </summary>
public enum ValueScope
{
    Global,
    SelfPendant,
    Card,
}
