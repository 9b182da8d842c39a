/// <summary>
/// 地图节点类型。数值被当作下标使用（MapManager.TypeRate 按 未知 普通 宝箱 商店 灾年 Boss 排列，
/// Map_EndlessMode 中 Chest=2、Shop=3），Event 不参与随机，排在最后。
/// </summary>
public enum MapNodeType
{
    Unknow,
    Normal,
    Chest,
    Shop,
    Debuff,
    Boss,
    Event,
}
