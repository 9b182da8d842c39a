using System.Collections.Generic;
using System.Linq;
using Common;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

/// <summary>
/// The year-end income list of the conclusion page: one row per card and per pendant that earned
/// money this year (highest first), with the play count of spells and derivatives.
/// </summary>
public class Disp_IncomeLog : MonoBehaviour
{
    [Header("引用")]
    public ScrollRect scrollRect;
    public CanvasGroup canvasGroup;
    public float Duration_Fade = 0.3f;
    [Header("格式")]
    public string FormatIncome = "{0}  {1}<sprite=0>";// {0}名字 {1}收益
    public string FormatNum = "  x{0}";// 打出次数

    [Header("对象池")]
    public TextMeshProUGUI Prefab_Log;
    public Transform Parent_Log;

    private List<TextMeshProUGUI> logs = new List<TextMeshProUGUI>();
    private Queue<TextMeshProUGUI> pool = new Queue<TextMeshProUGUI>();
    private Tweener tweener;

    /// <summary>
    /// 滚动到最上方
    /// </summary>
    public void SetScrollPos()
    {
        scrollRect.verticalNormalizedPosition = 1f;
    }

    /// <summary>
    /// 清空所有行（回收到对象池）
    /// </summary>
    public void Clear()
    {
        foreach (var log in logs)
        {
            log.gameObject.SetActive(false);
            pool.Enqueue(log);
        }
        logs.Clear();
    }

    /// <summary>
    /// 显示卡牌、挂件的收益，以及法术/衍生品的打出次数
    /// </summary>
    public void Display(Dictionary<string, int> cardIncome, Dictionary<string, int> pendantIncome, Dictionary<string, int> cardNum)
    {
        // 有收益或有打出次数的卡牌都列出，按收益从高到低
        var cardIDs = cardIncome.Keys.Union(cardNum.Keys)
            .OrderByDescending(id => cardIncome.TryGetValue(id, out int m) ? m : 0)
            .ToList();
        foreach (var id in cardIDs)
        {
            string name = LocalizationSettings.StringDatabase.GetLocalizedString("Card", id + "-Name");
            // 只有打出次数没有收益的（法术、衍生品）只显示名字和次数
            string text = cardIncome.TryGetValue(id, out int money) ? string.Format(FormatIncome, name, CommonFunc.FormatNumber(money)) : name;
            if (cardNum.TryGetValue(id, out int num))
                text += string.Format(FormatNum, num);
            AddLog(text);
        }
        foreach (var item in pendantIncome.OrderByDescending(e => e.Value))
        {
            AddLog(string.Format(FormatIncome, LocalizationSettings.StringDatabase.GetLocalizedString("Pendant", item.Key + "-Name"), CommonFunc.FormatNumber(item.Value)));
        }

        SetScrollPos();
        gameObject.SetActive(true);
        Fade(1);
    }

    /// <summary>
    /// 淡出
    /// </summary>
    public void Disappear()
    {
        Fade(0);
    }

    void Fade(float alpha)
    {
        if (tweener != null && tweener.IsActive())
            tweener.Kill();
        tweener = canvasGroup.DOFade(alpha, Duration_Fade);
    }

    void AddLog(string text)
    {
        var log = pool.Count > 0 ? pool.Dequeue() : Instantiate(Prefab_Log, Parent_Log);
        log.gameObject.SetActive(true);
        log.transform.SetAsLastSibling();
        log.text = text;
        logs.Add(log);
    }
}
