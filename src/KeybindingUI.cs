using UnityEngine;
using TMPro;

/// <summary>
/// One row of the key settings: shows the key bound to actionName and, when clicked, asks
/// InputManager to rebind it.
/// </summary>
public class KeybindingUI : MonoBehaviour
{
    public string actionName = "";
    public TextMeshProUGUI TMP_Key;

    private void Start()
    {
        UpdateText();
    }

    /// <summary>
    /// 刷新显示当前绑定的按键
    /// </summary>
    public void UpdateText()
    {
        TMP_Key.text = InputManager.Instance.GetBindingDisplay(actionName);
    }

    /// <summary>
    /// 按钮点击：开始改键，完成后显示新按键；冲突或取消时显示原来的按键
    /// </summary>
    public void OnClick()
    {
        InputManager.Instance.StartRebind(actionName, key => TMP_Key.text = key, UpdateText);
    }
}
