/*
 * Rebuilds a flat list of text lines from the BuffManager singleton each time UpdateView runs,
 * then shows one page of those lines across the fixed text slots and hides the slots that have no
 * line. Nothing is kept between calls: Lines is cleared and refilled, so each page request
 * reflects BuffManager's state at that moment.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Lists what BuffManager is holding (year and round buffs, draw buffs, next-draw conditions and
/// results, every-round results, extra spell plays), one line a text slot, with the labels that
/// BuffManager localizes (Str_This, Str_Next, Str_Year, ...).
/// </summary>
public class BuffDisplayHandler : MonoBehaviour
{
    [Header("引用")]
    public List<TextMeshProUGUI> TMP_Lines;// 每行显示一个buff
    /// <summary>
    /// Optional: UpdateView skips it when unassigned, and otherwise shows it only when Lines is
    /// empty.
    /// </summary>
    public GameObject GO_Empty;// 没有buff时显示（可不填）

    [Header("数据")]
    public List<string> Lines = new List<string>();

    /// <summary>
    /// 重新生成所有buff文本，显示第page页（每页TMP_Lines.Count行）
    /// </summary>
    public void UpdateView(int page)
    {
        // Lines is rebuilt before paging, so the page count always matches BuffManager's current
        // contents.
        BuildLines(BuffManager.instance);

        // Kept at 1 or more so the division below never divides by zero when no text slots are
        // assigned.
        int perPage = Mathf.Max(TMP_Lines.Count, 1);
        // Last valid page index: with 3 slots and 7 lines it is (7 - 1) / 3 = 2, and with no lines
        // (-1) / 3 truncates to 0.
        int maxPage = Mathf.Max((Lines.Count - 1) / perPage, 0);
        int start = Mathf.Clamp(page, 0, maxPage) * perPage;
        for (int i = 0; i < TMP_Lines.Count; i++)
        {
            int index = start + i;
            bool has = index < Lines.Count;
            TMP_Lines[i].gameObject.SetActive(has);
            if (has)
                TMP_Lines[i].text = Lines[index];
        }
        if (GO_Empty != null)
            GO_Empty.SetActive(Lines.Count == 0);
    }

    void BuildLines(BuffManager m)
    {
        // The order of the Add calls below fixes the display order, with year buffs first and the
        // spell-play bonus last.
        Lines.Clear();
        // 年buff：已生效为本年，未生效为下一年
        foreach (var buff in m.YearBuffs)
            Lines.Add(string.Format("{0}{1} {2} ({3})", buff.Item3 ? m.Str_This : m.Str_Next, m.Str_Year, Describe(buff.Item1), buff.Item2));
        // 回合buff
        foreach (var buff in m.RoundBuffs)
            Lines.Add(string.Format("{0}{1} {2} ({3})", buff.Item3 ? m.Str_This : m.Str_Next, m.Str_Round, Describe(buff.Item1), buff.Item2));
        // 抽牌buff
        foreach (var buff in m.DrawBuffs)
            Lines.Add(string.Format("{0} {1} ({2})", m.Str_NextDraw, Describe(buff.Item1), buff.Item2));
        // 预知：下次抽牌的条件与极值
        if (m.NextDrawCondition.Item2 > 0)
            Lines.Add(string.Format("{0}{1} {2} ({3})", m.Str_Predcit, m.Str_NextDraw, m.NextDrawCondition.Item1, m.NextDrawCondition.Item2));
        // Item2 picks the Max or Min label, and the line appears only while the count in Item3 is
        // above 0.
        if (m.NextDrawPeak.Item3 > 0)
            Lines.Add(string.Format("{0}{1} {2} {3} ({4})", m.Str_Predcit, m.Str_NextDraw, m.NextDrawPeak.Item1, m.NextDrawPeak.Item2 ? "Max" : "Min", m.NextDrawPeak.Item3));
        // 时间爆炸结果
        foreach (var result in m.NextDrawTimeExplodeResults)
            Lines.Add(string.Format("{0} {1}", m.Str_NextDraw, result));
        foreach (var result in m.ThisRoundTimeExplodeResults)
            Lines.Add(string.Format("{0}{1} {2}", m.Str_This, m.Str_Round, result));
        // 每回合开始执行的结果
        foreach (var result in m.NextEveryRoundResults)
            Lines.Add(string.Format("{0}{1} {2} ({3})", m.Str_Next, m.Str_Round, result.Item1, result.Item2));
        // 下一张法术额外打出次数
        if (m.NextSpellPlayTimesPlus > 0)
            Lines.Add(string.Format("{0} +{1}", m.Str_NextCard, m.NextSpellPlayTimesPlus));
    }

    /// <summary>
    /// 数值buff显示“数值名 目标值”，事件buff（无数值名）显示其条件
    /// </summary>
    static string Describe(BuffInfo buff)
    {
        // The choice rests on IsChangeVal alone; valueName and goalValue are never read for event
        // buffs.
        if (!buff.IsChangeVal)
            return buff.BuffString.condition;
        return buff.BuffString.valueName + " " + buff.BuffString.goalValue;
    }
}
