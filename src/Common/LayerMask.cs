namespace Common
{
    /// <summary>
    /// 项目的层（Tags and Layers 设置中的序号），按 (int) 赋给 GameObject.layer。
    /// UI 是 Unity 内置的第 5 层；CardPreview 是倾斜预览卡牌所用的透视相机渲染的层（Drag_HandCard 拖动倾斜时同样设为 6）。
    /// </summary>
    public enum LayerMask
    {
        UI = 5,
        CardPreview = 6,
    }
}
