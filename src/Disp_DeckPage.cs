using System;
using UnityEngine;

/// <summary>
/// 牌组界面（背包、弃牌堆、消耗牌堆）。界面打开或关闭时通知其他界面，开地时显示开地的提示
/// </summary>
public class Disp_DeckPage : MonoBehaviour
{
    public static Disp_DeckPage instance;

    /// <summary>
    /// 界面打开（true）或关闭（false）时触发；打开时下面的卡牌选项要停止交互
    /// </summary>
    public event Action<bool> OnActiveChange;

    [Header("开地")]
    [Tooltip("开地时显示的内容")]
    public GameObject ExpandLand;

    void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        OnActiveChange?.Invoke(true);
    }

    private void OnDisable()
    {
        OnActiveChange?.Invoke(false);
    }

    public void ExpandLandAppear()
    {
        ExpandLand.SetActive(true);
    }

    public void ExpandLandDisappear()
    {
        ExpandLand.SetActive(false);
    }
}
