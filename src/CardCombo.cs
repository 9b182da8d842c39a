/// <summary>
/// 卡牌流派（CardInfo.Combo），GE_UI_DropDownFill 用它填充下拉框。
/// </summary>
public enum CardCombo
{
    Fightback,
}
