/*
 * Central singleton for the gallery screen: it holds which IDs have been encountered or are
 * locked, filters card and pendant data by the current character, and switches the shown page,
 * filter tabs and sort buttons. Awake registers the instance and starts loading sprites for all
 * character labels; Start loads the encountered set from the save file and the locked list from
 * DataManager. Page handlers call back for filtered data and sort-button state, and units call it
 * to show shared detail panels and the entry list. Most visible changes end with UpdateCamera,
 * which asks the gallery camera for one render.
 */
using System.Collections.Generic;
using System.Linq;
using NaughtyAttributes;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

public class GalleryManager : MonoBehaviour
{
    public Class_CardCollection _cardCollection => DataManager.instance._cardCollection;
    public Class_PendantCollection _pendantCollection => DataManager.instance._pendantCollection;

    private string _cardFilePath => Application.streamingAssetsPath + "/" + CardGalleryName + ".json"; // json文件路径
    private string _PendantFilePath => Application.streamingAssetsPath + "/" + PendantGalleryName + ".json"; // json文件路径

    public static GalleryManager instance;

    [Header("职业信息配置")]
    public string NowCharacter; // 当前职业


    [Header("卡牌和挂件json配置")]
    public string CardGalleryName; // 卡池json文件名
    public string PendantGalleryName; // 挂件json文件名


    [Header("解锁情况")]
    public Dictionary<string, GalleryType> CollectStatus; // 记录这张卡解锁情况


    [Header("职业信息配置")]
    public string[] AllCharacters;


    private void Awake()
    {

        instance = this;

        LoadImage(null);
    }
    private void Start()
    {
        LoadEncounter();
        LoadUnlock();
    }

    #region 图鉴收集 发现遇到过的卡牌挂件
    /// <summary>
    /// Loaded from and saved to the archive file under the key EncounterCardAndPendant; because it
    /// is a set, a repeated ID is stored only once.
    /// </summary>
    public HashSet<string> EnconteredCardAndPendantID = new HashSet<string>();
    public List<string> LockCardAndPendantID = new List<string>();

    public void LoadEncounter()
    {
        if (ES3.KeyExists("EncounterCardAndPendant", SaveManager._instance.ArchiveSavePath))
        {
            EnconteredCardAndPendantID = ES3.Load<HashSet<string>>("EncounterCardAndPendant", SaveManager._instance.ArchiveSavePath);
        }
    }

    [Button("解锁全部图鉴")]
    public void SetAllEncounter()
    {
        foreach (CardInfo card in _cardCollection.Cards)
        {
            EnconteredCardAndPendantID.Add(card.ID);
        }

        foreach (PendantInfo pendant in _pendantCollection.Pendant)
        {
            EnconteredCardAndPendantID.Add(pendant.ID);
        }
        ES3.Save("EncounterCardAndPendant", EnconteredCardAndPendantID, SaveManager._instance.ArchiveSavePath);
    }

    public bool IsEncountered(string id)
    {
        return EnconteredCardAndPendantID.Contains(id);
    }

    #endregion

    #region 解锁情况
    public void LoadUnlock()
    {
        LockCardAndPendantID = DataManager.instance.GetlockedIDs();
    }

    public bool IsLock(string id)
    {
        return LockCardAndPendantID.Contains(id);
    }



    #endregion



    #region 筛选
    /// <summary>
    /// 根据职业和类别筛选卡片
    /// </summary>
    /// <param name="category"></param>
    /// <returns></returns>
    public List<CardInfo> FilterCards(string category)
    {
        // Exact string match on Character: after ChangeCharacter(0) NowCharacter is "All", so only
        // entries whose Character is literally "All" pass.
        return _cardCollection.Cards.Where(card => card.Character == NowCharacter
        && card.Category == category
        ).ToList();
    }

    public List<PendantInfo> FilterPendant()
    {
        return _pendantCollection.Pendant.Where(pendant => pendant.Character == NowCharacter).ToList();
    }
    #endregion
    #region 档案解锁
    public void InitCollectStatus()
    {
        // Creates an empty dictionary only when the save has no CollectStatus key; when the key
        // exists, CollectStatus is left as it was.
        if (!ES3.KeyExists("CollectStatus", SaveManager._instance.ArchiveSavePath))
        {
            CollectStatus = new Dictionary<string, GalleryType>();
        }
    }

    public GalleryType GetCollectStatus(string id)
    {
        // Unknown IDs log an error and are treated as locked.
        if (!CollectStatus.ContainsKey(id))
        {
            Debug.LogError($"未找到{id}的解锁情况");
            return GalleryType.Lock;
        }
        return CollectStatus[id];
    }

    public void SetCollectStatus(string id, GalleryType status)
    {
        // Only existing entries are updated; an unknown ID is logged and not added, so this method
        // cannot create entries.
        if (CollectStatus.ContainsKey(id))
        {
            CollectStatus[id] = status;
        }
        else
        {
            Debug.LogError("未找到" + id + "的解锁情况");
        }
    }
    #endregion

    #region 显示

    [Header("前端")]
    public GameObject GO_Canvas;
    [Header("前端")]
    public GameObject GO_Page;

    /// <summary>
    /// async void: Awake does not wait for this, so the sprites may still be loading when Start
    /// runs; the callback is invoked only after the load finishes.
    /// </summary>
    public async void LoadImage( UnityAction callback)
    {
        await AddressableAssetManager.instance.LoadSpritesByLabels(AllCharacters, true);
       OnImagesLoaded(callback);
    }


    void OnImagesLoaded(UnityAction callback)
    {

        callback?.Invoke();
  
        Debug.Log("Images loaded successfully");
    }


    #region 页面管理
    public List<GalleryDisplayBaseHandler> Pages;
    /// <summary>
    /// -1 means no filter tab has been chosen yet, so the first Filter call has no previous page or
    /// tab to put down.
    /// </summary>
    private int lastFilterBtnIndex = -1;
    public GalleryDisplayBaseHandler NowPage;
    [Button]
    public void Open()
    {
        GO_Canvas.SetActive(true);
        GO_Page.SetActive(true);

        // Filter must run first: it sets NowPage, which ChangeCharacter then activates.
        Filter(0);
        ChangeCharacter(0);

        UpdateCamera();
    }

    [Button]
    public void Exit()
    {
        GO_Canvas.SetActive(false);
        GO_Page.SetActive(false);
    }

    public void InitPages()
    {
        foreach (var page in Pages)
        {
            page.Init();
        }
    }

    public void ChangeCharacter(int index)
    {
        // index为0时为全部
        if (index == 0)
        {
            NowCharacter = "All";
        }
        else
        {
            // Index 0 is reserved for all characters, so index n maps to GenreStr[n - 1]; for
            // example, 2 selects GenreStr[1].
            NowCharacter = GameManager.instance.GenreStr[index - 1];
        }

        // Rebuilds every page for the new character, then re-activates only the one shown.
        InitPages();

        NowPage.Active();

        UpdateCamera();
    }

    public void ChangeSort(string sortName)
    {
        // The page's Sort also refreshes the sort buttons; the name must match one of its cases,
        // or the order stays unchanged.
        NowPage.Sort(sortName);
        UpdateCamera();
    }

    public void ChangePage(int index)
    {
        // The old page is disabled before the new one is activated; NowPage is only reassigned
        // afterwards.
        NowPage.Disactive();
        // Uses Pages only, not the filter tabs, so the raised tab and lastFilterBtnIndex are left
        // as they were.
        Pages[index].Active();
        NowPage = Pages[index];

        UpdateCamera();
    }




    #endregion

    #region 排序按钮
    public List<Gallery_SortBtn> SortBtns;


    public void SetSortBtn(int index, bool isActive, bool isChoose, bool isAscending)
    {
        if (!isActive)
        {
            SortBtns[index].gameObject.SetActive(false);
        }
        else
        {
            SortBtns[index].gameObject.SetActive(true);

            SortBtns[index].Set(isChoose, isAscending);
        }
    }
    #endregion

    #region 筛选按钮
    public List<GalleryFilterBtn> FilterBtns;
    public void Filter(int index)
    {
        // Pages and FilterBtns are indexed by the same number, so both lists must be ordered
        // alike.
        if (lastFilterBtnIndex != -1)
        {
            NowPage.Disactive();
            FilterBtns[lastFilterBtnIndex].MoveDown();
        }
        lastFilterBtnIndex = index;
        // NowPage is set before activation so later ChangeCharacter and ChangeSort calls act on
        // this page.
        NowPage = Pages[index];
        Pages[lastFilterBtnIndex].Active();
        FilterBtns[lastFilterBtnIndex].MoveUp();
        UpdateCamera();
    }


    #endregion

    #region 刷新相机

    [Header("显示相关")]
    public CameraManualRender Camera;

    public void UpdateCamera()
    {
        Camera.RenderOnce();
    }


    #endregion


    #region 详情 颜色
    public Color[] Colors_Name;

    [Header("详情")]
    public Disp_Pendant_DetailPage Detail_Pendant;
    [Header("详情")]
    public Disp_Pendant_DetailPage Detail_Pendant_Left;

    public Disp_LandItem_DetailPage Detail_Item;
    public Disp_LandItem_DetailPage Detail_Item_Left;
    public Canvas Canvas_Detail_Item;
    private PendantInfo lastPendant;
    private CardInfo lastCard;
    public Transform OriginParent;


    private Transform nowPendantTransform;
    private Transform nowCardTransform;

    private Disp_Pendant_DetailPage nowPendant;
    private Disp_LandItem_DetailPage nowCard;



    public void DetailPage_Pendant_Appear(PendantInfo pendant, Transform pivot, Transform pivotLeft)
    {
        // Picks the panel and hides the one currently shown before anything is updated.
        bool isLeft = ChangePendantLeftOrRight(pivot.position.x);
        // The view and pivot are rebuilt only when the pendant changes; hovering the same pendant
        // again reuses the last pivot.
        if (lastPendant == null || lastPendant.ID != pendant.ID)
        {
            nowPendant.UpdateView(pendant, false);
            lastPendant = pendant;
            nowPendantTransform = isLeft ? pivotLeft : pivot;
        }
        // Parenting to the pivot and zeroing the local position places the panel exactly at the
        // pivot the unit passed in.
        nowPendant.transform.parent = nowPendantTransform;
        nowPendant.transform.localPosition = Vector2.zero;
        nowPendant.AlphaTween(1f, 0.1f);
        nowPendant.SubCardAppear();
    }

    public void DetailPage_Pendant_Disappear()
    {
        // Returns the panel to OriginParent and resets its scale before fading out over 0.05
        // seconds; this expects an earlier Appear to have set nowPendant.
        nowPendant.transform.parent = OriginParent;
        nowPendant.transform.localScale = Vector3.one;
        nowPendant.AlphaTween(0f,0.05f);
        nowPendant.SubCardDisappear();
    }

    private bool ChangePendantLeftOrRight(float posX)
    {
        Debug.Log(posX);
        if (nowPendant != null)
        {
            DetailPage_Pendant_Disappear();
        }
        // A pivot at world x below 1.6 uses Detail_Pendant on the normal pivot; for example, x =
        // 2.0 selects Detail_Pendant_Left, and the true result makes the caller use pivotLeft.
        if (posX < 1.6f)
        {
            nowPendant = Detail_Pendant;
            return false;
        }
        else
        {
            nowPendant = Detail_Pendant_Left;
            return true;
        }
    }

    public void DetailPage_Item_Appear(CardInfo card, Transform pivot, Transform pivotLeft)
    {
        bool isLeft = ChangeItemLeftOrRight(pivot.position.x);
        // As with pendants, the card panel is refreshed only when a different card is hovered.
        if (lastCard == null || lastCard.ID != card.ID)
        {
            nowCard.UpdateView(card, true);
            lastCard = card;
            nowCardTransform = isLeft ? pivotLeft : pivot;
        }
        nowCard.transform.parent = nowCardTransform;
        nowCard.transform.localPosition = Vector2.zero;
        nowCard.ChangeAlpha(1f, 0.1f, Canvas_Detail_Item, 200);
        nowCard.SubCardAppear();
    }

    public void DetailPage_Item_Disappear()
    {
        nowCard.transform.parent = OriginParent;
        nowCard.transform.localScale = Vector3.one * 0.9f;
        nowCard.ChangeAlpha(0f, 0.05f, Canvas_Detail_Item, 200);
        nowCard.SubCardDisappear();
    }

    private bool ChangeItemLeftOrRight(float posX)
    {
        if (nowCard != null)
        {
            DetailPage_Item_Disappear();
        }
        // Same split as pendants: below 1.6 uses Detail_Item, otherwise Detail_Item_Left with the
        // left pivot.
        if (posX < 1.6f)
        {
            nowCard = Detail_Item;
            return false;
        }
        else
        {
            nowCard = Detail_Item_Left;
            return true;
        }
    }

    [Header("词条")]
    public Transform EntryParent;
    public Disp_Entry Prefab_Entry;
    List<Disp_Entry> Disp_Entries;

    public void UpdateEntry(CardInfo card, Vector2 pos)
    {
        EntryParent.position = pos;
        // The first call only creates the list; later calls destroy the previous entry objects
        // before clearing it, so entries never pile up.
        if (Disp_Entries == null || Disp_Entries.Count == 0)
        {
            Disp_Entries = new List<Disp_Entry>();
        }
        else
        {
            for (int i = Disp_Entries.Count - 1; i >= 0; i--)
            {
                Destroy(Disp_Entries[i].gameObject);
            }
            Disp_Entries.Clear();
        }

        // Creates one entry per ID in the card's EntryIDs, with name and explanation looked up
        // through DataManager; an empty list creates no entries but still opens the panel.
        for (int i = 0; i < card.EntryIDs.Count; i++)
        {
            Disp_Entry entry = Instantiate(Prefab_Entry, EntryParent);
            var data = DataManager.instance.GetEntryByID(card.EntryIDs[i]);
            entry.SetText(data.Name, data.Explain);
            Disp_Entries.Add(entry);
        }
        // Forces the layout to recompute now, so the new entries are sized in this frame before
        // the panel becomes visible.
        LayoutRebuilder.ForceRebuildLayoutImmediate(
     EntryParent.GetComponent<RectTransform>());
        OpenEntry();
    }

    public void OpenEntry()
    {
        EntryParent.GetComponent<CanvasGroup>().alpha = 1;
    }

    /// <summary>
    /// Hides by alpha only; the entry objects stay until the next UpdateEntry replaces them.
    /// </summary>
    public void CloseEntry()
    {
        EntryParent.GetComponent<CanvasGroup>().alpha = 0;
    }
    #endregion

    #endregion
}


public enum GalleryType
{
    Lock,
    Unlocked,
    None,
}
