using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Lists the chosen character's pendants on one gallery page; only the Level sort applies, so sort
/// buttons 1 and 2 stay hidden.
/// </summary>
public class GalleryDisplayPendantHandler : GalleryDisplayBaseHandler
{
    public int NowActiveSortIndex;
    private List<PendantInfo> Datas;
    public string TestSortStr;

    [Button]
    public override void Display()
    {
        base.Display();
        Datas = GalleryManager.instance.FilterPendant();

        foreach (var item in Datas)
        {
            var unit = GetFromPool();
            unit.gameObject.SetActive(true);
            unit.SetData(this, item);
            Units.Add(unit);
        }

        // Display always ends with a Level sort, which also flips SortType_Level, so the next
        // Level click reverses the order.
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
                // The direction is read before SortType_Level is toggled below, so each call sorts
                // one way and leaves the flag set for the opposite way next time.
                isAscending = SortType_Level == 1;
                mComparison = (a, b) =>
                {
                    // 1. 先按等级排序
                    int layerComparison = a.GetParameter("Level").CompareTo(b.GetParameter("Level"));
                    // Ties on level fall back to an ordinal ID compare, so equal-level entries
                    // keep a fixed order despite List.Sort being unstable.
                    if (layerComparison != 0)
                        return layerComparison;

                    // 2. 如果等级相同，再按ID排序
                    return string.Compare(a.GetParameterString("ID"), b.GetParameterString("ID"), System.StringComparison.Ordinal);
                };
                SortType_Level = 1 - SortType_Level;
                break;

            default:
                break;
        }

        UpdateSortBtn();

        // 根据升序/降序选择不同的Comparison
        if (mComparison != null)
        {
            if (!isAscending)
            {
                // Descending negates the whole comparison, so the ID tiebreak is reversed too.
                Units.Sort((a, b) => -mComparison(a, b));
            }
            else
            {
                Units.Sort(mComparison);
            }
        }

        for (int i = 0; i < Units.Count; i++)
        {
            // Sibling order drives the layout, so the sorted list only shows once each transform
            // is reindexed.
            Units[i].transform.SetSiblingIndex(i);
        }
    }

    public override void UpdateSortBtn()
    {
        GalleryManager.instance.SetSortBtn(0, true, NowActiveSortIndex == 0, SortType_Level == 1);
        GalleryManager.instance.SetSortBtn(1, false, false, false);
        GalleryManager.instance.SetSortBtn(2, false, false, false);
    }

    [Button("测试排序")]
    public void TestSort()
    {
        Sort(TestSortStr);
    }
}
