/*
 * Keeps the run's owned pendants as data in allPendant and mirrors them with one instantiated
 * Pendant view per entry in PendantsObjectList. AddPendant sends repeatable pendants into a per-ID
 * stack count in RepeatNum and appends other pendants as new entries. UpdateView resizes the view
 * list to match allPendant and pushes data and stack counts into each view by index. Per-level
 * counters compare how many pack-obtainable pendants of the current character are owned against
 * how many the catalog holds. Save and Load run on the GameSave and GameLoad events, storing these
 * collections plus gained-flag IDs from the DataManager catalogs under one key, and Load rebinds
 * the views afterwards.
 */
using Common;
using Manager;
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PendantManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other components can reach it from their own Start or later.
    /// </summary>
    public static PendantManager instance;
    public Award_PendantCollection AwardScript;
    public List<string> StartPendant = new List<string>();
    public List<PendantInfo> allPendant = new List<PendantInfo>();
    /// <summary>
    /// Stack count per ID for repeatable pendants; AddPendant adds a repeatable pendant to
    /// allPendant only on its first gain and counts later gains here.
    /// </summary>
    public Dictionary<string, int> RepeatNum = new Dictionary<string, int>();
    public Pendant Prefab_Pendant;
    public Transform Parent_Pendant;
    /// <summary>
    /// Six slots indexed by pendant Level minus one, so levels 1 to 6 map to indices 0 to 5; holds
    /// how many pack-obtainable pendants of the current character exist in the catalog.
    /// </summary>
    [SerializeField] private List<int> PendantLevelMaxNum = new List<int> { 0, 0, 0, 0, 0, 0 };
    /// <summary>
    /// Same indexing as PendantLevelMaxNum; AddPendant raises it for each non-repeatable
    /// pack-obtainable pendant of the current character.
    /// </summary>
    [SerializeField] private List<int> PendantLevelNowNum = new List<int> { 0, 0, 0, 0, 0, 0 };

    /// <summary>
    /// View objects parallel to allPendant by index once UpdateView has run.
    /// </summary>
    public List<Pendant> PendantsObjectList = new List<Pendant>();

    // 预览
    [Header("详情")]
    public Disp_Pendant_DetailPage DetailPage;
    /// <summary>
    /// Used instead of DetailPage when DisplayPendantDetail is called with isDeckPage true.
    /// </summary>
    public Disp_Pendant_DetailPage DeckPage_DetailPage;

    void Awake()
    {
        instance = this;

    }



    private void Start()
    {
        // Max counts depend on the DataManager catalog and the current character; Load later
        // replaces them with the saved lists.
        CountLevelMaxNum();
        // Paired with the removals in OnDestroy so a destroyed manager is no longer called by
        // these events.
        EventManager.AddListener<GameSave>(Save);
        EventManager.AddListener<GameLoad>(Load);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<GameSave>(Save);
        EventManager.RemoveListener<GameLoad>(Load);
    }

    /// <summary>
    /// 池化：调整列表长度到 targetSize（创建或销毁）
    /// </summary>
    public void ResizeList(List<Pendant> list, int targetSize)
    {
        // 如果需要更多，实例化
        while (list.Count < targetSize)
        {
            // Grows by instantiating the prefab under Parent_Pendant; existing entries are kept in
            // place until UpdateView reassigns their data.
            Pendant newPendant = Instantiate(Prefab_Pendant, Parent_Pendant);
            list.Add(newPendant);
        }

        // 如果需要更少，销毁多余对象
        while (list.Count > targetSize)
        {
            // Shrinks from the end so surviving entries keep their indices; e.g. 5 objects resized
            // to 3 destroys the objects at indices 4 and then 3.
            int lastIndex = list.Count - 1;
            Pendant pendant = list[lastIndex];
            list.RemoveAt(lastIndex);
            pendant.Destroy();
        }
    }

    /// <summary>
    /// 更新视图：复用已有的 Pendant 对象更新数据与显示
    /// </summary>
    private void UpdateView(bool isLoad = false)
    {
        // 确保列表数量正确
        ResizeList(PendantsObjectList, allPendant.Count);

        // 逐个更新显示和数据，不做销毁重建
        for (int i = 0; i < allPendant.Count; i++)
        {
            // The load path binds each reused view with GainSet, a normal refresh with SetData.
            if (isLoad)
            {
                PendantsObjectList[i].GainSet(allPendant[i]);
            }
            else
            {
                PendantsObjectList[i].SetData(allPendant[i]);
            }
            // Called by hand on every pass after the data is set, since Unity runs a
            // MonoBehaviour's Start only once by itself.
            PendantsObjectList[i].Start();

            // Views with no RepeatNum entry, which includes non-repeatable pendants that
            // AddPendant never records there, show a stack count of zero.
            if (RepeatNum.ContainsKey(allPendant[i].ID))
            {
                PendantsObjectList[i].SetStackCount(RepeatNum[allPendant[i].ID]);
            }
            else
            {
                PendantsObjectList[i].SetStackCount(0);
            }
        }
    }
    public void DisplayPendantDetail(PendantInfo Pendant, Vector3 pos,bool isDeckPage=false)
    {
        // Positions the chosen page at pos, activates it and fills it with the given pendant.
        Disp_Pendant_DetailPage page = isDeckPage ? DeckPage_DetailPage : DetailPage;
        page.transform.position = pos;
        page.gameObject.SetActive(true);
        page.UpdateView(Pendant);
        page.SubCardAppear();
    }

    public void CloseDisplayPendantDetail()
    {
        // Both pages are closed regardless of which one was opened.
        DetailPage.SubCardDisappear();
        DetailPage.gameObject.SetActive(false);

        DeckPage_DetailPage.SubCardDisappear();
        DeckPage_DetailPage.gameObject.SetActive(false);
    }


    public void AddPendant(PendantInfo newPendant)
    {
        // Null input is ignored before anything is recorded.
        if (newPendant == null) return;

        // Recorded as encountered before branching, so repeatable and normal pendants both count.
        RecordManager.instance.AddEncounterItem(newPendant.ID);

        // 重复挂件 - 叠加
        if (newPendant.Repeat)
        {
            // Later gains of a repeatable pendant only raise the count and fire the existing
            // view's OnGain; e.g. a third gain takes RepeatNum from 2 to 3 and adds nothing to
            // allPendant.
            if (RepeatNum.ContainsKey(newPendant.ID))
            {
                RepeatNum[newPendant.ID]++;
                // 找到对应的挂件对象并触发事件
                var pendantObj = PendantsObjectList.FirstOrDefault(p => p.thisPendantInfo.ID == newPendant.ID);
                if (pendantObj != null)
                {
                    pendantObj.OnGain?.Invoke();
                }
            }
            else
            {
                // The first gain stores the value returned by DeepCopyByBinary, not the argument,
                // and creates its view at once.
                RepeatNum[newPendant.ID] = 1;
                var copy = CommonFunc.DeepCopyByBinary(newPendant);
                allPendant.Add(copy);
                var newObj = Instantiate(Prefab_Pendant, Parent_Pendant);
                PendantsObjectList.Add(newObj);
                newObj.GainSet(copy);
            }
            UpdateView(false);
        }
        // 正常挂件
        else
        {
            // Each non-repeatable gain appends a new entry and a new view, so the same pendant can
            // be held more than once.
            var tempPendant = CommonFunc.DeepCopyByBinary(newPendant);
            allPendant.Add(tempPendant);

            var newObj = Instantiate(Prefab_Pendant, Parent_Pendant);

            if (!newPendant.Repeat)
            {
                // Sets HaveGain on the catalog entry fetched by ID, not on the stored copy; Save
                // collects these catalog flags.
                DataManager.instance.GetPendantByID(tempPendant.ID).HaveGain = true;
            }

            // 添加到管理列表（不做 UI 销毁重建）

            PendantsObjectList.Add(newObj);

            newObj.GainSet(tempPendant);

            // Only pack-obtainable pendants of the current character count toward level totals;
            // e.g. a Level 2 pendant raises PendantLevelNowNum[1].
            if (tempPendant.CanGainByPack == 1 && DataManager.instance.IsPendantInNowCharacter(tempPendant))
                PendantLevelNowNum[tempPendant.Level - 1]++;
        }
    }

    public void DestroyPendant(string name)
    {
        // Matches by Name and removes only the first match.
        var pendant = allPendant.Find(p => p.Name == name);
        if (pendant != null)
        {
            DestroyPendant(pendant);
        }
    }

    public void DestroyPendant(PendantInfo pendant)
    {
        // Removes by reference; UpdateView then destroys the last view and rebinds the rest by
        // index.
        allPendant.Remove(pendant);
        UpdateView();
    }

    public bool Contains(PendantInfo PendantInfo)
    {
        // Uses List.Contains, so equality follows PendantInfo's Equals; the string overload tests
        // by ID instead.
        return allPendant.Contains(PendantInfo);
    }

    public bool Contains(string id)
    {
        return allPendant.Exists(x => x.ID == id);
    }



    private void CountLevelMaxNum()
    {
        // Resets every slot so a repeated call does not add to earlier totals.
        for (int i = 0; i < PendantLevelMaxNum.Count; i++)
        {
            PendantLevelMaxNum[i] = 0;
        }
        foreach (var item in DataManager.instance._pendantCollection.Pendant)
        {
            if (item.CanGainByPack == 1 && DataManager.instance.IsPendantInNowCharacter(item))
            {
                // Catalog levels are expected in 1 to 6 to fit the six slots.
                PendantLevelMaxNum[item.Level - 1] += 1;
            }
        }
    }

    public bool isAllGet(int level)
    {
        // Example: level 2 with max 4 and now 4 compares index 1 and returns true.
        return PendantLevelNowNum[level - 1] == PendantLevelMaxNum[level - 1];
    }

    public int GetLevelRemain(int level)
    {
        // Example: level 3 with max 5 and now 2 returns 3.
        return PendantLevelMaxNum[level - 1] - PendantLevelNowNum[level - 1];
    }

    // 拿取一个挂件
    [Button]
    public void TestADD()
    {
        // Inspector test button that adds the pendant named in name1.
        AddPendant(DataManager.instance.GetPendantByName(name1));
    }

    public string name1;

    // 拿取列表
    [Button("PicTest")]
    public void TestAddList()
    {
        // Each sprite's asset name is used as the pendant name to look up and add.
        foreach (var item in TestPics)
        {
            AddPendant(DataManager.instance.GetPendantByName(item.name));
        }
    }
    public List<Sprite> TestPics = new List<Sprite>();

    [Button]
    public void RefreshPendant()
    {
        for (int i = 0; i < PendantsObjectList.Count; i++)
        {
            // Replaces each view's data with a copy of the current catalog entry for its ID;
            // allPendant itself is not changed.
            PendantsObjectList[i].SetData(CommonFunc.DeepCopyByBinary(DataManager.instance.GetPendantInfoByID(PendantsObjectList[i].thisPendantInfo.ID)));
        }
    }

    public void Save(GameSave evt)
    {
        // Save only writes into a file that already exists; otherwise it logs an error and returns
        // without saving.
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError("[PendantManager][Save] 文件不存在：" + evt.path);
            return;
        }
        Class_PendantManagerSave data = new Class_PendantManagerSave();

        // The lists and RepeatNum are assigned by reference into the save object.
        data.allPendant = allPendant;
        data.PendantLevelMaxNum = PendantLevelMaxNum;
        data.PendantLevelNowNum = PendantLevelNowNum;

        // 记录已获取的挂件ID
        data.HaveGainPendantID = new HashSet<string>();
        data.RepeatNum = RepeatNum;
        // Gained flags live on catalog entries, so they are saved as ID sets apart from
        // allPendant.
        foreach (var item in DataManager.instance._pendantCollection.Pendant)
        {
            if (item.HaveGain)
            {
                data.HaveGainPendantID.Add(item.ID);
            }
        }

        // 记录已获取的灾厄/boss
        data.HaveGainDisasterID = new HashSet<string>();
        foreach (var item in DataManager.instance._disasterCollection.Pendant)
        {
            if (item.HaveGain)
            {
                data.HaveGainDisasterID.Add(item.ID);
            }
        }

        // All pendant data is stored under one key, the class name.
        ES3.Save(nameof(PendantManager), data, evt.path);
        Debug.Log("[Save] 挂件存档完成！");
    }

    public void Load(GameLoad evt)
    {
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError("[PendantManager][Load] 文件不存在：" + evt.path);
            return;
        }

        Class_PendantManagerSave data = ES3.Load<Class_PendantManagerSave>(nameof(PendantManager), evt.path);

        // Replaces the collections outright; a saved RepeatNum that is null becomes an empty
        // dictionary.
        allPendant = data.allPendant;
        // Max counts come from the save, replacing the values CountLevelMaxNum computed in Start.
        PendantLevelMaxNum = data.PendantLevelMaxNum;
        PendantLevelNowNum = data.PendantLevelNowNum;
        RepeatNum = data.RepeatNum ?? new Dictionary<string, int>();

        // restore gained pendant flags
        foreach (var id in data.HaveGainPendantID)
        {
            var tempPendant = DataManager.instance.GetPendantByID(id);
            if (tempPendant != null)
            {
                // Repeatable pendants keep HaveGain unset, as in AddPendant, which flags only
                // non-repeatable ones.
                if (!tempPendant.Repeat)
                {
                    tempPendant.HaveGain = true;
                }
            }
        }

        // restore gained disaster/boss flags
        if (data.HaveGainDisasterID != null)
        {
            // The disaster set is read only when the save data holds one.
            foreach (var id in data.HaveGainDisasterID)
            {
                var tempPendant = DataManager.instance.GetDisasterOrBossByID(id);
                if (tempPendant != null)
                {
                    tempPendant.HaveGain = true;
                }
            }
        }

        // 加载后统一更新 UI（已存在的对象会被复用）
        UpdateView(true);
        Debug.Log("[Load] 挂件数据读取完成！");
    }
}
