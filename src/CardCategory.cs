/// <summary>
/// 卡牌种类，由 CardInfo.Category 字符串 Enum.Parse 得到。数值是 Disp_Card / Sell_Card 的下标：
/// 0 法术、1 物品、2 衍生物。
/// </summary>
public enum CardCategory
{
    Spell,
    Item,
    Derivative,
}
