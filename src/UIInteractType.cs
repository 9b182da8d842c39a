/// <summary>
/// UI_InteractableChange 控制的组件类型。
/// </summary>
public enum UIInteractType
{
    Button,
    Toggle,
    Dropdown,
}
