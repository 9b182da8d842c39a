/// <summary>
/// GE_UI_DropDownFill 用哪一个枚举填充下拉框。
/// </summary>
public enum GameEnum
{
    CardCategory,
    CardSort,
    CardCombo,
}
