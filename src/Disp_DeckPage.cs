using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 牌组界面（背包、弃牌堆、消耗牌堆）。打开时按CardManager显示弃牌堆和消耗牌堆，
/// 界面打开或关闭时通知其他界面，开地时显示开地的提示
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

    [Header("弃牌堆")]
    public Disp_DiscardCard Prefab_DiscardCard;
    public Transform Parent_DiscardCard;
    public List<Disp_DiscardCard> DiscardCards = new List<Disp_DiscardCard>();

    [Header("消耗牌堆")]
    public Disp_Discard_ConsumeCard Prefab_ConsumeCard;
    public Transform Parent_ConsumeCard;
    public List<Disp_Discard_ConsumeCard> ConsumeCards = new List<Disp_Discard_ConsumeCard>();

    void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        UpdateView();
        OnActiveChange?.Invoke(true);
    }

    private void OnDisable()
    {
        OnActiveChange?.Invoke(false);
    }

    /// <summary>
    /// 弃牌堆逐张显示；消耗牌堆每种卡牌一项，显示消耗的张数
    /// </summary>
    private void UpdateView()
    {
        List<CardInfo> discards = CardManager.Instance.DiscardCards;
        ShowViews(DiscardCards, Prefab_DiscardCard, Parent_DiscardCard, discards.Count);
        for (int i = 0; i < discards.Count; i++)
        {
            DiscardCards[i].SetData(discards[i]);
        }

        List<IGrouping<string, CardInfo>> consumes = CardManager.Instance.ConsumeCards.GroupBy(c => c.ID).ToList();
        ShowViews(ConsumeCards, Prefab_ConsumeCard, Parent_ConsumeCard, consumes.Count);
        for (int i = 0; i < consumes.Count; i++)
        {
            ConsumeCards[i].SetData(consumes[i].First());
            ConsumeCards[i].ClearNum();
            ConsumeCards[i].AddNum(consumes[i].Count());
        }
    }

    /// <summary>
    /// 显示前count项：不够时新建，多出的隐藏
    /// </summary>
    private static void ShowViews<T>(List<T> views, T prefab, Transform parent, int count) where T : Disp_DiscardCard
    {
        while (views.Count < count)
        {
            views.Add(Instantiate(prefab, parent));
        }
        for (int i = 0; i < views.Count; i++)
        {
            views[i].gameObject.SetActive(i < count);
        }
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
