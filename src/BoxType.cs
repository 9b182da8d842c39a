/// <summary>
/// 宝箱类型。只以 MapManager.OpenBox(int) 的下标转换得到，每个类型对应 Box.BoxDatas 中相邻的三档宝箱。
/// </summary>
public enum BoxType
{
}
