/// <summary>
/// 卡牌分类，由 CardInfo.Type 字符串 Enum.Parse 得到，数值是 ImageManager 分类颜色、文字和底图的下标。
/// </summary>
public enum CardType
{
    Plant,
    Animal,
    Insect,
    Fungi,
    Mineral,
    Nest,
    DisasterInsect,
}
