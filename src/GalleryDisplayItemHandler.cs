using System;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

/// <summary>
/// Gallery page for cards filtered as "Item", sortable by level or growth period.
/// </summary>
public class GalleryDisplayItemHandler : GalleryDisplayBaseHandler
{
    #region 数据相关

    public int NowActiveSortIndex;
    private List<CardInfo> Datas;
    #endregion

    [Button]
    public override void Display()
    {
        base.Display();
        // Units come from the pool, which Init has refilled with the old ones before calling this.
        Datas = GalleryManager.instance.FilterCards("Item");
        foreach (var info in Datas)
        {
            var GO = GetFromPool();
            GO.gameObject.SetActive(true);

            GO.SetData(this, info);
            Units.Add(GO);
        }
        // This also flips SortType_Level, so the first manual level press gives the opposite
        // order.
        Sort("Level");
    }

    #region 排序相关
    public int SortType_GrowPeriod = 1;
    public override void Sort(string SortTypeName)
    {
        Comparison<Gallery_Unit> comparison = null;
        // The flag is read before flipping: 1 sorts ascending now and sets the next press to
        // descending. Periods 5,2,9 become 2,5,9 and the flag becomes 0.
        bool defaultReverse = true;

        switch (SortTypeName)
        {
            case "Level":
                NowActiveSortIndex = 0;
                defaultReverse = SortType_Level == 1;
                comparison = (a, b) =>
                {
                    int result = a.GetParameter("Level").CompareTo(b.GetParameter("Level"));
                    if (result == 0)
                    {
                        return string.Compare(a.GetParameterString("ID"), b.GetParameterString("ID"), StringComparison.Ordinal);
                    }
                    return result;
                };
                SortType_Level = 1 - SortType_Level;
                break;
            case "GrowPeriod":
                // Index 2 matches the third sort button; the time-label slot 1 is unused on this
                // page.
                NowActiveSortIndex = 2;
                defaultReverse = SortType_GrowPeriod == 1;
                comparison = (a, b) =>
                {
                    int result = a.GetParameter("GrowPeriod").CompareTo(b.GetParameter("GrowPeriod"));
                    if (result == 0)
                    {
                        // Ties are broken by ordinal ID, so the order is repeatable between sorts.
                        return string.Compare(a.GetParameterString("ID"), b.GetParameterString("ID"), StringComparison.Ordinal);
                    }
                    return result;
                };
                SortType_GrowPeriod = 1 - SortType_GrowPeriod;
                break;
            default:
                break;
        }

        UpdateSortBtn();
        if (comparison != null)
        {
            if (!defaultReverse)
            {
                // Descending is the negated comparison, which also reverses the ID tie order.
                Units.Sort((a, b) => -comparison(a, b));
            }
            else
            {
                Units.Sort(comparison);
            }
        }
        // Sibling order is set from the sorted list so the layout shows the new order.
        for (int i = 0; i < Units.Count; i++)
        {
            Units[i].transform.SetSiblingIndex(i);
        }
    }

    public override void UpdateSortBtn()
    {
        GalleryManager.instance.SetSortBtn(0, true, NowActiveSortIndex == 0, SortType_Level == 1);
        // Slot 1 is the time-label sort, which this page does not offer, so it is hidden.
        GalleryManager.instance.SetSortBtn(1, false, false, false);
        GalleryManager.instance.SetSortBtn(2, true, NowActiveSortIndex == 2, SortType_GrowPeriod == 1);
    }
    #endregion

    [Button("测试排序")]
    public void TestSort()
    {
        Sort(TestSortStr);
    }
    public string TestSortStr;

}
