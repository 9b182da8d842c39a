/// <summary>
/// 卡牌所在位置。
/// </summary>
public enum CardPos
{
    Bag,
    Hand,
    Land,
}
