/// <summary>
/// 鼠标样式，数值是 ImageManager.Cursors 的下标。Default 表示交给自动检测。
/// </summary>
public enum CursorType
{
    Default,
    Normal,
    Click,
    Drag,
    Draging,
    Move,
}
