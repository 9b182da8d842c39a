using System;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

/// <summary>
/// Gallery page for cards filtered as "Derivative", sortable by level or time label.
/// </summary>
public class GalleryDisplayDerivativeHandler : GalleryDisplayBaseHandler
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
        Datas = GalleryManager.instance.FilterCards("Derivative");
        foreach (var info in Datas)
        {
            var GO = GetFromPool();
            GO.gameObject.SetActive(true);

            GO.SetData(this, info);
            Units.Add(GO);
        }
        // Sorting by level here also flips SortType_Level, so the first manual level press sorts
        // the other way.
        Sort("Level");

    }

    #region 排序相关
    public int SortType_TimeLabel = 1;
    public override void Sort(string SortTypeName)
    {
        Comparison<Gallery_Unit> comparison = null;
        // The flag is read before it is flipped: 1 means ascending now, then the next press gives
        // descending. With flag 1, levels 3,1,2 go 1,2,3 and the flag becomes 0.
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
                        // Equal values fall back to ordinal ID order, so repeated sorts give a
                        // stable, repeatable order even though List.Sort is not stable.
                        return string.Compare(a.GetParameterString("ID"), b.GetParameterString("ID"), StringComparison.Ordinal);
                    }
                    return result;
                };
                SortType_Level = 1 - SortType_Level;
                break;
            case "TimeLabel":
                NowActiveSortIndex = 1;
                defaultReverse = SortType_TimeLabel == 1;
                comparison = (a, b) =>
                {
                    int result = a.GetParameter("TimeLabel").CompareTo(b.GetParameter("TimeLabel"));
                    if (result == 0)
                    {
                        return string.Compare(a.GetParameterString("ID"), b.GetParameterString("ID"), StringComparison.Ordinal);
                    }
                    return result;
                };
                SortType_TimeLabel = 1 - SortType_TimeLabel;
                break;
            default:
                break;
        }
        UpdateSortBtn();
        if (comparison != null)
        {
            if (!defaultReverse)
            {
                // Negating the comparison reverses both the key and the ID tie-break.
                Units.Sort((a, b) => -comparison(a, b));
            }
            else
            {
                Units.Sort(comparison);
            }
        }
        // Sibling order follows list order so the layout group shows the sorted order.
        for (int i = 0; i < Units.Count; i++)
        {
            Units[i].transform.SetSiblingIndex(i);
        }
    }

    public override void UpdateSortBtn()
    {
        GalleryManager.instance.SetSortBtn(0, true, NowActiveSortIndex == 0, SortType_Level == 1);
        GalleryManager.instance.SetSortBtn(1, true, NowActiveSortIndex == 1, SortType_TimeLabel == 1);
        // Slot 2 is the growth sort, which this page does not offer, so it is hidden.
        GalleryManager.instance.SetSortBtn(2, false, false, false);
    }
    #endregion

    [Button("测试排序")]
    public void TestSort()
    {
        Sort(TestSortStr);
    }
    public string TestSortStr;

}
