/*
 * Mirrors the sibling Slider's value into a TextMeshPro label, once in Start and then on every
 * change; the "0" format rounds, so 3.6 shows as 4.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

[RequireComponent(typeof(Slider))]
public class Slider_ValueShow : MonoBehaviour
{
    private Slider slider; // 拖拽条本体
    public TextMeshProUGUI valueText; // 显示数值的Text组件

    /// <summary>
    /// valueText must be assigned before Start runs, since the first UpdateValue writes to it.
    /// </summary>
    void Start()
    {
        // 获取Slider组件
        slider = GetComponent<Slider>();

        // 初始化时更新一次文本
        UpdateValue(slider.value);

        // 添加监听事件，当Slider的值改变时调用UpdateValue方法
        slider.onValueChanged.AddListener(UpdateValue);
    }

    // 更新Text显示的值
    void UpdateValue(float value)
    {
        // 将浮点数值更新到Text UI，取整显示
        valueText.text = value.ToString("0");
    }
}
