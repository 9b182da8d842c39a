using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the chosen character's Spell cards; supports Level and TimeLabel sorts, each with its own
/// direction flag.
/// </summary>
public class GalleryDisplaySpellHandler : GalleryDisplayBaseHandler
{
    public int NowActiveSortIndex;
    private List<CardInfo> Datas;
    public int SortType_TimeLabel = 1;
    public string TestSortStr;

    [Button]
    public override void Display()
    {
        base.Display();
        Datas = GalleryManager.instance.FilterCards("Spell");


        foreach (var item in Datas)
        {
            var unit = GetFromPool();
            unit.gameObject.SetActive(true);
            unit.SetData(this, item);
            Units.Add(unit);
        }

        // The default sort flips SortType_Level as a side effect, same as a user click.
        Sort("Level");
    }

    public override void Sort(string SortTypeName)
    {
        System.Comparison<Gallery_Unit> mComparison = null;
        bool isAscending = true;
        switch (SortTypeName)
        {
            case "Level":
                NowActiveSortIndex = 0;
                // Direction comes from the flag before the toggle, so repeated clicks on one
                // button alternate ascending and descending.
                isAscending = SortType_Level == 1;
                mComparison = (a, b) =>
                {
                    // 1. 先按等级排序
                    int layerComparison = a.GetParameter("Level").CompareTo(b.GetParameter("Level"));
                    if (layerComparison != 0)
                        return layerComparison;

                    // 2. 如果等级相同，再按ID排序
                    return string.Compare(a.GetParameterString("ID"), b.GetParameterString("ID"), System.StringComparison.Ordinal);
                };
                SortType_Level = 1 - SortType_Level;
                break;
            case "TimeLabel":
                NowActiveSortIndex = 1;
                // Switching from Level to TimeLabel does not reset either flag; each key keeps the
                // direction it last left off with.
                isAscending = SortType_TimeLabel == 1;
                mComparison = (a, b) =>
                {
                    // 1. 先按时间标签排序
                    int layerComparison = a.GetParameter("TimeLabel").CompareTo(b.GetParameter("TimeLabel"));
                    if (layerComparison != 0)
                        return layerComparison;

                    // 2. 如果时间标签相同，再按ID排序
                    return string.Compare(a.GetParameterString("ID"), b.GetParameterString("ID"), System.StringComparison.Ordinal);
                };
                SortType_TimeLabel = 1 - SortType_TimeLabel;
                break;
            default:
                break;
        }

        // Runs after the toggle, so the buttons show the direction the next click will apply.
        UpdateSortBtn();

        // 根据升序/降序选择不同的Comparison
        if (mComparison != null)
        {
            if (!isAscending)
            {
                Units.Sort((a, b) => -mComparison(a, b));
            }
            else
            {
                Units.Sort(mComparison);
            }
        }

        for (int i = 0; i < Units.Count; i++)
        {
            // Rewriting sibling indices makes the layout group match the sorted list.
            Units[i].transform.SetSiblingIndex(i);
        }
    }

    public override void UpdateSortBtn()
    {
        GalleryManager.instance.SetSortBtn(0, true, NowActiveSortIndex == 0, SortType_Level == 1);
        GalleryManager.instance.SetSortBtn(1, true, NowActiveSortIndex == 1, SortType_TimeLabel == 1);
        GalleryManager.instance.SetSortBtn(2, false, false, false);
    }

    [Button("测试排序")]
    public void TestSort()
    {
        Sort(TestSortStr);
    }
}
