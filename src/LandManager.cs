/*
 * Keeps the farm board as a dictionary of Land plots keyed by Vector2Int, where x is the row and y
 * is the column, and routes every placement, removal, growth, range query, expansion and save/load
 * through that dictionary. Awake builds a rows-by-columes grid unless a save is about to be
 * loaded, InitLands then activates the starting plots, and Load rebuilds the board from saved data
 * instead. PlaceItem and the removal methods keep the categorised card lists (Items, Mushrooms,
 * Plants and so on) in step with what sits on the plots. Deferred harvest, round-end and watch
 * actions are queued by other code and drained in Update under per-frame caps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using FMODUnity;
using Manager;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class LandManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference assigned in Awake; if more than one LandManager awakes, the last one
    /// wins.
    /// </summary>
    public static LandManager instance;
    public List<String> StartPlants;

    public GameObject DiscardTip;
    public Transform DiscardIcon;
    /// <summary>
    /// Set to true by BeginExpand and back to false by EndExpand.
    /// </summary>
    public bool IsExpandingLands = false;

    public int RoundMaxHarvestCount;
    public LocalizedString LocalizedStr_HarvestNumMax;
    public LocalizedString LocalStr_HarvestRemain;
    public string Str_HarvestNumMax;
    public string Str_HarvestRemain;
    public string HarvestMaxMessageStr;

    /// <summary>
    /// Saved with the board; Load feeds it back into a GrowPeriod effect on plant cards before any
    /// items are placed.
    /// </summary>
    public int GlobalGrowPeriod;

    public List<Sprite> SpriteList_Moon;

    [Header("VFX")]
    public ParticleSystem VFX_AllGrow;

    [Header("ItemReference")]
    public Drag_LandItem Prefab_LandItem;

    [Header("LandReference")]
    public Land Prefab_Land;
    public Transform Parent_Land;

    [Header("扩展地块")]
    public int ExpandLandCostIndex = 3;

    /// <summary>
    /// After ExpandMapOutwardByOne the keys can go negative, so code must test membership with
    /// IsValidCoordinate rather than with 0..rows and 0..columes bounds.
    /// </summary>
    public Dictionary<Vector2Int, Land> lands = new Dictionary<Vector2Int, Land>();
    // 八个方向定义
    private readonly int[,] Directions = new int[,]
    {
        { -1, 1 }, { 0, 1 }, { 1, 1 }, { -1, 0 }, { 1, 0 }, { -1, -1 }, { 0, -1 }, { 1, -1 }
    };
    public int rows;
    public int columes;
    /// <summary>
    /// One-based, row-major plot numbers of the plots active at the start of a run.
    /// </summary>
    public int[] OriginLandIndex;

    [field: SerializeField]
    public bool CannotDrag { get; set; }
    public bool CannotInteract;
    /// <summary>
    /// Starts as true, so if CannotInteract is false on the first FixedUpdate, every plot's
    /// collider is switched on in that first tick.
    /// </summary>
    private bool lastCannotInteract = true;
    public List<CardInfo> Items; // 牌区和地上的所有物品
    public List<CardInfo> Mushrooms; 
    public List<CardInfo> Raindrops;
    public List<CardInfo> Rices; 
    public List<CardInfo> RiceFields; 
    public List<CardInfo> Plants;

    public int ExtraHarvestTimes = 0;

    /// <summary>
    /// Clamps ExtraHarvestTimes to a 0/1 flag, for example 3 gives 1 and -2 gives 0.
    /// </summary>
    public int HaveExtraHarvest
    {
        get
        {
            if (ExtraHarvestTimes <= 0)
            {
                return 0;
            }
            return 1;
        }
    }

    /// <summary>
    /// Scales every AllGrow call; at 0 the VFX, sound and event still fire but plots grow by 0.
    /// </summary>
    public int AllGrowMultiplier;

    public bool isDragItem = false;

    /// <summary>
    /// Plots not yet opened. InitLands and Load recompute it, BeginExpand lowers it by one,
    /// ExpandMapOutwardByOne raises it, and CanExpandLand reads it.
    /// </summary>
    [SerializeField] [ReadOnly] private int NowInactiveLands;

    #region PerformEvents
    #region 事件队列
    [Header("每帧处理的最大总事件数")]
    public int maxPerFrameTotal = 150;

    /// <summary>
    /// Separate per-frame cap for the watch queue only.
    /// </summary>
    public int maxPerFrameTotalWatch = 150;

    [Header("保险上限，防止无限循环")]
    public int safetyLimit = 10000;

    private Queue<Action> harvestQueue = new Queue<Action>();
    private Queue<Action> roundEndQueue = new Queue<Action>();

    private Queue<Action> watchQueue = new Queue<Action>();
    #endregion

    private void Awake()
    {
        instance = this;


        Str_HarvestNumMax = LocalizedStr_HarvestNumMax.GetLocalizedString();
        Str_HarvestRemain = LocalStr_HarvestRemain.GetLocalizedString();
        // Cached once in Awake, so a language change at runtime does not refresh these three
        // strings.
        HarvestMaxMessageStr = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "HarvestCountMax");

        // When a save will be loaded, the grid is left empty here because Load creates every plot
        // from the saved list.
        if(!SaveManager._instance.NeedLoad)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columes; j++)
                {
                    Vector2Int key = new Vector2Int(i, j);
                    Land landInstance = Instantiate(Prefab_Land, Parent_Land);
                    landInstance.SetCoordinate(key);
                    lands[key] = landInstance;
                }
            }
        }
        
    }

    private void FixedUpdate()
    {
        // Collider states change only when CannotInteract flips, not on every physics tick.
        if (lastCannotInteract != CannotInteract)
        {
            lastCannotInteract = CannotInteract;
            foreach (var item in lands.Values)
            {
                item.ChangeColiider(!CannotInteract);
            }
        }
    }

    private void Start()
    {
        // Subscriptions are made here and removed in OnDestroy, so save, load and round-begin
        // events reach only a live manager.
        EventManager.AddListener<Manager.RoundBegin>(OnRoundBegin);
        EventManager.AddListener<GameSave>(Save);
        EventManager.AddListener<GameLoad>(Load);
    }
    
    private void OnDestroy()
    {
        EventManager.RemoveListener<RoundBegin>(OnRoundBegin);
        EventManager.RemoveListener<GameSave>(Save);
        EventManager.RemoveListener<GameLoad>(Load);
    }
    #endregion

    #region 获取
    public Land GetLand(Vector2Int coord)
    {
        // Throws on any coordinate not in the dictionary; callers that may pass off-board
        // positions test IsValidCoordinate first.
        if (!lands.ContainsKey(coord))
        {
            throw new Exception($"[LandManager]坐标无效：{coord}");
        }
        return lands[coord];
    }

    public Land GetLand(int x, int y)
    {
        Vector2Int key = new Vector2Int(x, y);
        return GetLand(key);  // 复用原始GetLand方法
    }
    #endregion
    
    #region 发现卡牌

    [Button]
    public void InitLands()
    {
        // For example, a 5x5 board with 9 origin plots starts with 16 inactive plots.
        NowInactiveLands = rows * columes - OriginLandIndex.Length;
        foreach (var index in OriginLandIndex)
        {
            // The index counts plots from 1 row by row, so an index of 5 on a 4-column board gives
            // row 1, column 0, and an index of 4 gives row 0, column 3.
            int row = (index - 1) / columes;
            int column = (index - 1) % columes;
            GetLand(row, column).Active();
        }
        
        // StartPlants is indexed by the chosen character; an empty string means that character
        // starts with no plant.
        if (StartPlants[DataManager.instance.NowCharacter] != "")
        {
            var card =DataManager.instance.GetCardByID(StartPlants[DataManager.instance.NowCharacter]);
            
            // The starting plant goes to the integer centre, for example (2, 2) on a 5x5 board or
            // (2, 3) on a 4x6 board.
            PlaceItem(new Vector2Int(rows / 2, columes / 2), card);
            RecordManager.instance.AddEncounterItem(card.ID);
        }

    }
    
    /// <summary>
    /// 放置Item
    /// </summary>
    /// <param name="coordinate">要放置的地块的坐标</param>
    /// <param name="card">放置卡牌的类</param>
    /// <returns>成功放置返回TRUE，否则返回FALSE</returns>
    public bool PlaceItem(Vector2Int coordinate, CardInfo card, bool needInvoke = true)
    {
        // Land is null for an off-board coordinate; the condition below re-checks validity before
        // touching it.
        var land = IsValidCoordinate(coordinate) ? GetLand(coordinate) : null;
        if(IsValidCoordinate(coordinate) && land.thisItem == null)
        {
            // The card joins the category lists before PlaceSetData runs and before the PlaceItem
            // event is broadcast, so both already see it as on the board.
            AddCardToList(card);
            Drag_LandItem landItem = Instantiate(Prefab_LandItem, land.transform);
            // needInvoke is passed through; Load passes false when restoring items.
            landItem.PlaceSetData(land,new Vector2(0, 2.22f), card, needInvoke); //最上面的虚线表示卡牌的初始高度
            Manager.PlaceItem Event = Events.PlaceItem;
            Event.Card = card;
            Event.Coordinate = coordinate;
            EventManager.Broadcast(Event);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Non-positive num returns before the VFX, sound or event; otherwise each plot grows by num *
    /// AllGrowMultiplier, for example 2 * 3 = 6. The broadcast event carries the unscaled num.
    /// </summary>
    public void AllGrow(int num = 1)
    {
        if (num <= 0)
        {
            return;
        }
        // VFX
        VFX_AllGrow.Play();
        RuntimeManager.PlayOneShot("event:/AllGrow");

        foreach (var item in lands.Values)
        {
            item.Grow(num * AllGrowMultiplier);
        }

        Manager.AllGrow Event = Events.AllGrow;
        Event.num = num;
        EventManager.Broadcast(Event);
    }

    public void RandomGrow(int num)
    {
        List<Land> eligibleLands = new List<Land>(); //满足条件的地块
        //找到所有满足要求的地块
        foreach (var item in lands.Values)
        {
            // Eligible plots hold an enabled plant whose harvest counter has not reached its
            // maximum; other item types and disabled cards never receive random growth.
            if (!item.IsEmpty && item.thisItem.thisCardInfo.Type == "Plant" && !item.thisItem.harvestCounterReachMax && item.thisItem.thisCardInfo.Disable == 0)
            {
                eligibleLands.Add(item);
            }
        }
        //随机找到一个满足要求的地块，进行生长
        if (eligibleLands.Count == 0)
        {
            return; // 这一轮没有卡牌生长了
        }

        // A single eligible plot receives the whole num.
        int i = CommonFunc.RandomInt(0, eligibleLands.Count - 1);
        eligibleLands[i].Grow(num);
    }

    public void Grow(int x, int y)
    {
        Vector2Int coordinate = new Vector2Int(x, y);
        if (IsValidCoordinate(coordinate) && !GetLand(coordinate).IsEmpty)
        {
            // Fires the item's OnGrow callback instead of calling Land.Grow, so whatever listens
            // on that callback decides the effect.
            GetLand(coordinate).thisItem.OnGrow?.Invoke();
        }
        else
        {
            Debug.LogError($"[LandManager]坐标{coordinate}无效或地块为空，无法触发生长事件");
        }
    }

    public CardInfo GetCardByCoordinate(Vector2Int Coordinate)
    {
        // Returns null both for an off-board coordinate and for an empty plot.
        if (!IsValidCoordinate(Coordinate) || GetLand(Coordinate).IsEmpty)
        {
            return null;
        }
        return GetLand(Coordinate).thisItem.thisCardInfo;
    }

    public List<CardInfo> GetAllItemInLand()
    {
        List<CardInfo> cards = new List<CardInfo>();
        foreach (var land in lands.Values)
        {
            if (!land.IsEmpty)
            {
                cards.Add(land.thisItem.thisCardInfo);
            }
        }

        return cards;
    }

    /// <summary>
    /// Checks up to eight neighbours, skipping off-board ones; only emptiness is tested, not
    /// IsActive, so items on inactive plots would be included.
    /// </summary>
    public List<CardInfo> GetAroundItems(Vector2Int coordinate)
    {
        List<CardInfo> results = new List<CardInfo>();
        for (int i = 0; i < Directions.GetLength(0); i++)
        {
            Vector2Int key = coordinate + new Vector2Int(Directions[i, 0], Directions[i, 1]);
            if (IsValidCoordinate(key) && !GetLand(key).IsEmpty)
            {
                CardInfo card = GetLand(key).thisItem.thisCardInfo;
                results.Add(card);
            }
        }

        return results;
    }

    /// <summary>
    /// Returns a new list, so callers may change it without touching the dictionary.
    /// </summary>
    public List<Land> GetAllLands()
    {
        List<Land> lands1 = new List<Land>();
        foreach (var land in lands.Values)
        {
            lands1.Add(land);
        }
        return lands1;
    }

    public List<Land> GetAllActiveLands()
    {
        List<Land> lands1 = new List<Land>();
        foreach (var land in lands.Values)
        {
            if (land.IsActive)
            {
                lands1.Add(land);
            }
        }
        return lands1;
    }

    /// <summary>
    /// Counts only active plots; an empty inactive plot is not available space.
    /// </summary>
    public int GetEmptyLandCount()
    {
        int count = 0;
        foreach (var land in lands.Values)
        {
            if (land.IsEmpty && land.IsActive)
            {
                count++;
            }
        }
        return count;
    }

    public int GetNotEmptyLandCount()
    {
        int count = 0;
        foreach (var land in lands.Values)
        {
            if (!land.IsEmpty && land.IsActive)
            {
                count++;
            }
        }
        return count;
    }


    /// <summary>
    /// Every card goes into Items, and a card can also belong to several category lists at once
    /// according to its flags and Type.
    /// </summary>
    public void AddCardToList(CardInfo card)
    {
        Items.Add(card);
        if (card.isMushroom)
            Mushrooms.Add(card);
        if (card.isRaindrop)
            Raindrops.Add(card);
        if (card.isRice)
            Rices.Add(card);
        if (card.isRiceField)
            RiceFields.Add(card);
        if (card.Type == "Plant")
            Plants.Add(card);
    }

    /// <summary>
    /// Removal follows the same flags and Type checks as AddCardToList, so the two methods must be
    /// changed together.
    /// </summary>
    public void RemoveCardInList(CardInfo card)
    {
        // 清理卡牌引用，避免残留
        Items.Remove(card);
        if (card.isMushroom)
            Mushrooms.Remove(card);
        if (card.isRaindrop)
            Raindrops.Remove(card);
        if (card.isRice)
            Rices.Remove(card);
        if (card.isRiceField)
            RiceFields.Remove(card);
        if (card.Type == "Plant")
            Plants.Remove(card);
    }
    #endregion

    #region 销毁、删除Item
    /// <summary>
    /// 将物体从地区回收到卡组
    /// </summary>
    /// <param name="card"></param>
    public void GroundCardBack(CardInfo card, bool ToBag = true)
    {
        foreach (var land in lands.Values)
        {
            if (land.thisItem != null && land.thisItem.thisCardInfo == card)
            {
                land.thisItem.RemoveAlLandlEffect();
                land.thisItem.DeleteBuffFromRange();
                if (ToBag)
                {
                    BagManager.Instance.AddCard(card);
                }
                else
                {
                    CardManager.Instance.AddCard(card, -1);
                }
                land.thisItem.Destroy();
                return;
            }
        }
    }
    
    /// <summary>
    /// Matches by reference and stops at the first hit; the card leaves the lists, its item is
    /// destroyed and the plot slot is cleared.
    /// </summary>
    public void DestroyItem(CardInfo card)
    {
        foreach (var land in lands.Values)
        {
            if (land.thisItem != null && land.thisItem.thisCardInfo == card)
            {
                RemoveCardInList(card); 
                land.thisItem.Destroy();
                land.thisItem = null;
                return;
            }
        }
    }
    /// <summary>
    /// Throws through GetLand on an off-board coordinate and does nothing on an empty plot.
    /// </summary>
    public void DestroyItem(Vector2Int coordinate)
    {
        var land = GetLand(coordinate);
        if (land.thisItem != null)
        {
            //调用DragLandItem的Destroy
            RemoveCardInList(land.thisItem.thisCardInfo);
            land.thisItem.Destroy();
            land.thisItem = null;
        }
    }

    /// <summary>
    /// Same bookkeeping as DestroyItem(Vector2Int), but calls the item's Delete instead of Destroy.
    /// </summary>
    public void DeleteItem(Vector2Int coordinate)
    {
        var land = GetLand(coordinate);
        if (land.thisItem != null)
        {
            //调用DragLandItem的Delete
            RemoveCardInList(land.thisItem.thisCardInfo);
            land.thisItem.Delete();
            land.thisItem = null;
        }
    }
    #endregion

    #region 触发卡牌更新动画的方法

    public void LandItemRoundBeginUpdate()
    {
        foreach(var land in lands.Values)
        {
            if (land.thisItem != null)
            {
                land.thisItem.UpdateView();
            }
        }
    }

    /// <summary>
    /// A neighbour qualifies only if it is on the board, active and empty.
    /// </summary>
    public List<Vector2Int> GetAroundEmptyLandPos(Vector2Int coordinate)
    {
        var EmptyLands = new List<Vector2Int>();
        for (int i = 0; i < Directions.GetLength(0); i++)
        {
            int x = coordinate.x + Directions[i, 0];
            int y = coordinate.y + Directions[i, 1];
            Vector2Int key = new Vector2Int(x, y);
            if (IsValidCoordinate(key) && GetLand(key).IsActive && GetLand(key).IsEmpty)
                EmptyLands.Add(new Vector2Int(coordinate.x + Directions[i, 0], coordinate.y + Directions[i, 1]));
        }
        return EmptyLands;
    }

    //触发卡牌的某效果
    public void TriggerItem(CardInfo card, string trigger)
    {
        foreach (var land in lands.Values)
        {
            if (land.thisItem != null && land.thisItem.thisCardInfo == card)
            {
                land.thisItem.TriggerEvent(trigger);
                return;
            }
        }
    }

    /// <summary>
    /// 随机放置x个卡牌,直接顶掉
    /// </summary>
    /// <param name="cardInfo"></param>
    public void RandomForcePlace(CardInfo cardInfo, int num)
    {
        // This local list shadows the lands field, so the random numbers index active plots only,
        // not dictionary keys.
        var lands = GetAllActiveLands();
        // Distinct random indices over every active plot; num above the plot count places one
        // copy on each.
        var randomList = CommonFunc.GenerateRandomInt(0, lands.Count, num);
        foreach (var randomNum in randomList)
        {
            // Each copy is a deep clone, so copies placed by one call do not share state.
            var card = cardInfo.DeepClone();
            AddCardToList(card);
            Drag_LandItem landItem = Instantiate(Prefab_LandItem, lands[randomNum].transform);
            Drag_LandItem lastLandItem = null;
            // The chosen plot is overwritten even when occupied; the previous item is handed to
            // Display_FallDown, and it is not removed from the category lists here.
            if (!lands[randomNum].IsEmpty)
            {
                lastLandItem = lands[randomNum].thisItem;
            }
            landItem.PlaceSetData(lands[randomNum],new Vector2(0, 2.22f), card, true); //最上面的虚线表示卡牌的初始高度
            landItem.Display_FallDown(lastLandItem);
            Manager.PlaceItem Event = Events.PlaceItem;
            Event.Card = card;
            Event.Coordinate = lands[randomNum].Coordinate;
            EventManager.Broadcast(Event);
        }
    }

    public void OnRoundBegin(Manager.RoundBegin evt)
    {
        LandItemRoundBeginUpdate();
    }
    // ------------------ 性能优化增强：对队列处理加入每帧数量限制和保险计数 ------------------
    private void Update()
    {
        int totalProcessed = 0;
        int totalCount = 0;
        int safetyCount = safetyLimit;

        // Harvest 队列
        ProcessQueue(harvestQueue, ref totalProcessed, "Harvest", ref safetyCount);
        // RoundEnd 队列
        ProcessQueue(roundEndQueue, ref totalProcessed, "RoundEnd", ref safetyCount);
        // Watch 队列 
        while (watchQueue.Count > 0 && totalCount < maxPerFrameTotalWatch && safetyCount-- > 0)
        {
            Action a = watchQueue.Dequeue();
            a?.Invoke();
            totalCount++;
        }
        // 保险提示
        if (safetyCount <= 0)
        {
            Debug.LogWarning($"可能存在无限循环，请检查逻辑！");
        }
        // Both flushes run after the queues every frame, whether or not any action ran.
        MainThreadDispatcher.Flush();   // 清空后台线程回传的任务
        EffectHandleOptimized.FlushUI();   // 清空后台线程回传的任务
    }

    // 辅助方法：处理队列
    private void ProcessQueue(
        Queue<Action> queue,
        ref int processed,
        string tag,
        ref int safetyCount)
    {
        while (queue.Count > 0 && processed < maxPerFrameTotal && safetyCount-- > 0)
        {
            var action = queue.Dequeue();
            action?.Invoke();
            processed++;
        }
    }

    // Harvest ---------------
    public bool isHarvestQueueEmpty => this.harvestQueue.Count == 0;

    public void EnqueueHarvest(Action harvestAction, bool immediate = false)
    {
        // With immediate set, the action runs synchronously inside the caller and bypasses the
        // per-frame caps; a null action is skipped either way because of ?.Invoke.
        if (immediate)
        {
            harvestAction?.Invoke();
        }
        else
        {
            this.harvestQueue.Enqueue(harvestAction);
        }
    }

    public bool isRoundEndQueueEmpty => roundEndQueue.Count == 0;

    /// <summary>
    /// Same contract as EnqueueHarvest, but for the round-end queue, which shares the harvest cap.
    /// </summary>
    public void EnqueueRoundEnd(Action action, bool immediate = false)
    {
        if (immediate)
        {
            action?.Invoke();
        }
        else
        {
            roundEndQueue.Enqueue(action);
        }
    }

    public bool isWatchQueueEmpty => watchQueue.Count == 0;

    /// <summary>
    /// Same contract, but for the watch queue, which has its own cap.
    /// </summary>
    public void EnqueueWatch(Action action, bool immediate = false)
    {
        if (immediate)
        {
            action?.Invoke();
        }
        else
        {
            watchQueue.Enqueue(action);
        }
    }
    #endregion
    #region 全地图卡牌视图APP更新
    public void AllUpdateView()
    {
        foreach (var land in lands.Values)
        {
            if (land.thisItem != null)
            {
                land.thisItem.UpdateView();
            }
        }
    }

    /// <summary>
    /// Throws through GetLand on an off-board coordinate.
    /// </summary>
    public void UpdateCoordinateView(Vector2Int coordinate)
    {
        if (GetLand(coordinate).thisItem != null)
        {
            GetLand(coordinate).thisItem.UpdateView();
        }
    }
    public void UpdateCoordinateView(int x, int y)
    {
        Vector2Int coordinate = new Vector2Int(x, y);
        if (GetLand(coordinate).thisItem != null)
        {
            GetLand(coordinate).thisItem.UpdateView();
        }
    }

    /// <summary>
    /// Throws through GetLand on an off-board coordinate; empty plots are ignored.
    /// </summary>
    public void ResetCoordinateListener(int x, int y)
    {
        Vector2Int coordinate = new Vector2Int(x, y);
        if (GetLand(coordinate).thisItem != null)
        {
            GetLand(coordinate).thisItem.HandleTransfer();
        }
    }

    /// <summary>
    /// Each item clears its listeners before adding them again.
    /// </summary>
    public void AllUpdateListener()
    {
        foreach (var land in lands.Values)
        {
            if (land.thisItem != null)
            {
                land.thisItem.ClearListeners();
                land.thisItem.AddListeners();
            }
        }
    }
    #endregion
    // 判断 数字坐标合法
    public bool IsValidCoordinate(Vector2Int coordinate)
    {
        return lands.ContainsKey(coordinate);
    }

    /// <summary>
    /// Left and Right step along y, the column axis. Self throws through GetLand on an invalid
    /// coordinate, Around includes inactive and empty neighbours, and any unknown range string
    /// returns an empty list.
    /// </summary>
    public List<Land> GetLands(string range, Vector2Int Coordinate)
    {
        List<Land> results = new List<Land>();
        Vector2Int pos1 = new Vector2Int(Coordinate.x, Coordinate.y - 1);
        Vector2Int pos2 = new Vector2Int(Coordinate.x, Coordinate.y + 1);
        switch (range)
        {
            case "Land":
                foreach (var land in lands.Values)
                {
                    results.Add(land);
                }
                break;
            case "Self":
                results.Add(GetLand(Coordinate));
                break;
            case "Around":
                for (int k = 0; k < Directions.GetLength(0); k++)
                {
                    int x = Coordinate.x + Directions[k, 0];
                    int y = Coordinate.y + Directions[k, 1];
                    Vector2Int key = new Vector2Int(x, y);
                    if (IsValidCoordinate(key)) results.Add(GetLand(key));
                }

                break;
            case "Left": // 需要加判断，和GetNeighbor的那段逻辑一样
                if (IsValidCoordinate(pos1))
                    results.Add(GetLand(pos1));
                break;
            case "Right": // 同理
                if (IsValidCoordinate(pos2))
                    results.Add(GetLand((pos2)));
                break;
            case "LeftAndRight": // 同理
                if (IsValidCoordinate(pos1))
                    results.Add(GetLand(pos1));
                if (IsValidCoordinate(pos2))
                    results.Add(GetLand(pos2));
                break;
        }

        return results;
    }

    /// <summary>
    /// The DragItem and Normal animator bools are always set as opposites.
    /// </summary>
    public void SetAreaActive(bool active)
    {
        DiscardTip.SetActive(active);
        if (active)
        {
            DiscardIcon.GetComponent<Animator>().SetBool("DragItem",true);
            DiscardIcon.GetComponent<Animator>().SetBool("Normal",false);
        }
        else
        {
            DiscardIcon.GetComponent<Animator>().SetBool("DragItem",false);
            DiscardIcon.GetComponent<Animator>().SetBool("Normal",true);
        }
    }
    #region 开地
    public bool CanExpandLand => NowInactiveLands > 0;

    /// <summary>
    /// 获取当前开地费用
    /// </summary>
    /// <returns></returns>
    public int GetNowExpandLandCost()
    {
        return (int)(Mathf.Pow(ExpandLandCostIndex, 2.3f));
    }

    /// <summary>
    /// Sets sprite index 0 on every plot, inactive ones included.
    /// </summary>
    public void SetSpringLand()
    {
        foreach (var land in lands.Values)
        {
            land.SetSprite(0);
        }
    }
    [Button("扩地测试")]
    public void BeginExpand(bool isCost = false)
    {
        MapManager.instance.AppendNodeLog($"开地 预计花费了{GetNowExpandLandCost()}");
        RecordManager.instance.LandExpandNum++;
        if (isCost) ExpandLandCostIndex++;
        NowInactiveLands--;
        Disp_DeckPage.instance.ExpandLandAppear();
        IsExpandingLands = true;
        foreach (var land in lands.Values)
        {
            if (!land.IsActive)
            {
                land.ExpandDisplay();
            }
        }

        // Every active plot and its on-board orthogonal neighbours become selectable; for example,
        // an active (2,2) also enables (2,3), (1,2), (3,2) and (2,1).
        foreach (var land in lands.Values)
        {
            if (land.IsActive)
            {
                land.EnableExpand();
                for (int i = 0; i < Directions.GetLength(0); i++)
                {
                    // 方向有效性判定：只处理上下左右
                    switch (i)
                    {
                        case 1: break;
                        case 3: break;
                        case 4: break;
                        case 6: break;
                        default:
                            continue;
                    }
                    int x = land.Coordinate.x + Directions[i, 0];
                    int y = land.Coordinate.y + Directions[i, 1];
                    Vector2Int key = new Vector2Int(x, y);
                    if (IsValidCoordinate(key))
                    {
                        GetLand(key).EnableExpand();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Disables expansion on every plot, not just those BeginExpand enabled.
    /// </summary>
    public void EndExpand()
    {
        Disp_DeckPage.instance.ExpandLandDisappear();
        IsExpandingLands = false;

        foreach (var land in lands.Values)
        {
            land.DisableExpand();
        }
    }
    #endregion


    #region 扩展全局地图

    /// <summary>
    /// 整体向外扩展地图一圈，不会影响已有卡片位置，新增地块均为未激活
    /// </summary>
    [Button("整体向外扩展一圈")]
    public void ExpandMapOutwardByOne()
    {
        // 1) 先找到当前所有地块坐标的最大最小值
        int minX = int.MaxValue;
        // The bounds come from the existing keys, so the ring is added around the real extent even
        // after earlier outward expansions.
        int maxX = int.MinValue;
        int minY = int.MaxValue;
        int maxY = int.MinValue;

        foreach (var coord in lands.Keys)
        {
            if (coord.x < minX) minX = coord.x;
            if (coord.x > maxX) maxX = coord.x;
            if (coord.y < minY) minY = coord.y;
            if (coord.y > maxY) maxY = coord.y;
        }

        // 2) 整体匹配一圈（左右各 -1 / +1）
        //   => 新增行(底部) = (minX - 1)
        //   => 新增行(顶部) = (maxX + 1)
        //   => 新增列(最左) = (minY - 1)
        //   => 新增列(最右) = (maxY + 1)
        for (int x = minX - 1; x <= maxX + 1; x++)
        {
            // Only missing coordinates are instantiated; existing plots and their items stay where
            // they are.
            for (int y = minY - 1; y <= maxY + 1; y++)
            {
                var coord = new Vector2Int(x, y);
                // 如果字典里没有，则新建
                if (!lands.ContainsKey(coord))
                {
                    // 实例化并初始化
                    Land landInstance = Instantiate(Prefab_Land, Parent_Land);
                    landInstance.SetCoordinate(coord);
                    lands[coord] = landInstance;
                }
            }
        }

        // 3) 更新行、列统计 
        //    （新范围的坐标极差 + 1）
        int oldRow = rows;
        int oldColume = columes;

        // For example, keys 0..4 on both axes become -1..5, so rows and columes go from 5 to 7.
        rows = (maxX + 1) - (minX - 1) + 1;
        columes = (maxY + 1) - (minY - 1) + 1;

        // 4) 统计新增地块（未激活）数量
        //   （新范围面积 - 旧范围面积）
        NowInactiveLands += rows * columes - (oldRow * oldColume);
        
        Debug.Log($"地图已整体外扩一圈，现在尺寸为 {rows}x{columes}，新增地块未激活。");
    }
    #endregion

    /// <summary>
    /// Writes nothing unless the save file already exists. Each plot is saved with its coordinate,
    /// active flag and the whole CardInfo of its item, or null.
    /// </summary>
    public void Save(GameSave evt)
    {
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError("[LandManager][Save] 文件不存在：" + evt.path);
            return;
        }

        // 1) 创建存档对象
        Class_LandManagerSave saveData = new Class_LandManagerSave();
        saveData.LandList = new List<LandSaveData>();

        // 2) 遍历字典，处理每个地块坐标
        foreach (var kvp in lands)
        {
            Vector2Int key = kvp.Key;
            Land land = kvp.Value;
            LandSaveData oneRecordData = new LandSaveData
            {
                x = key.x,                  // 行
                y = key.y,                  // 列
                isActive=land.IsActive,
                item = land.thisItem != null ? land.thisItem.thisCardInfo : null
            };
            saveData.LandList.Add(oneRecordData);
        }
        saveData.Row = this.rows;
        saveData.Colume = this.columes;
        saveData.GlobalGrowPeriod =this.GlobalGrowPeriod;
        saveData.RoundMaxHarvestCount = this.RoundMaxHarvestCount;
        saveData.ExpandLandCostIndex = this.ExpandLandCostIndex;
        ES3.Save("LandManager", saveData, evt.path);
        Debug.Log("[Save] 地块存档完成！");
    }

    /// <summary>
    /// Order matters. The dictionary is cleared and counts restored, the grow-period effect runs,
    /// every plot is created, and only then are items placed, so that PlaceItem's validity check
    /// sees the complete board.
    /// </summary>
    public void Load(GameLoad evt)
    {
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError("[LandManager][Load] 文件不存在：" + evt.path);
            return;
        }

        // 1) 读出对象
        Class_LandManagerSave saveData = ES3.Load<Class_LandManagerSave>("LandManager",evt.path);
        
        // 2) 把字典清空，重新生成地块
        lands.Clear();
        this.rows = saveData.Row;
        this.columes = saveData.Colume;
        this.GlobalGrowPeriod =saveData.GlobalGrowPeriod;
        this.RoundMaxHarvestCount = saveData.RoundMaxHarvestCount;
        // Starts from the full area and subtracts each active saved plot; for example, 7x7 with 9
        // active leaves 40.
        NowInactiveLands = rows * columes;

        // Applies the saved GlobalGrowPeriod as GrowPeriod to cards filtered to Type Plant.
        var effectStr = $"Filter(CardCollection'(Type'Is'Plant)),GrowPeriod,{GlobalGrowPeriod}";
        EffectHandle.ExecuteResult(effectStr, "Load", out int total); // 执行开局效果
        
        
        // 3) 遍历存档中的坐标和卡片信息
        foreach (var data in saveData.LandList)
        {
            // 创建对应的坐标Key
            Vector2Int key = new Vector2Int(data.x, data.y);

            // 创建对应的Land物体
            Land landInstance = Instantiate(Prefab_Land, this.Parent_Land);
            landInstance.SetCoordinate(key);       // 若Land需要内部也保存一次坐标信息
            if (data.isActive)
            {
                landInstance.Active();
                NowInactiveLands--;
            }
            lands[key] = landInstance;
        }
        // 由于之前产生新地是可能导致了landList中坐标无效的地块的存档，故分两次循环
        foreach (var data in saveData.LandList)
        {
            // Entries with no item, or an item with a null or empty Name, leave the plot empty;
            // items are placed with needInvoke false.
            if (data.item !=null && !String.IsNullOrEmpty(data.item.Name))
            {
                PlaceItem(
                    new Vector2Int(data.x, data.y),
                    data.item, false);    
            }
        }
        // Restored after the items are placed.
        this.ExpandLandCostIndex = saveData.ExpandLandCostIndex;
        
        // Refreshes every item view once, after all placements.
        AllUpdateView();
        Debug.Log("[Load] 地块数据读取完成！");
    }
    #region 道具“扬咪SANRIO”的特殊效果
    /// <summary>
    /// Passes true to DeleteBuffFromRange, whereas GroundCardBack calls it without an argument;
    /// RestoreLandBuffs re-creates the buffs from every occupied plot.
    /// </summary>
    public void ClearLandBuffs()
    {
        foreach (var land in lands.Values)
        {
            if (!land.IsEmpty)
            {
                land.thisItem.DeleteBuffFromRange(true);
            }
        }
    }

    public void RestoreLandBuffs()
    {
        foreach (var land in lands.Values)
        {
            if (!land.IsEmpty)
            {
                land.thisItem.CreateBuffToRange();
            }
        }
    }
    #endregion
}
