/*
 * Runs the sell screen. When the page is enabled it plays its entry animation and, 0.2 s later,
 * builds one row for each bag card (copies of a derivative share a row), for each discard card and
 * for each active land tile, taking every row from its own object pool. Selecting rows puts cards
 * into WaitForSellCards through the AddSellWaitCard overloads, and RemoveSellWaitCard undoes a
 * selection; each of these moves SumPrice by the card's price. SellCard deletes the queued cards
 * from the land, bag or discard pile, broadcasts the total as a money change and resets it. Filter
 * and AllChoose act on the same BagCards list, and Exit plays the closing animation and releases
 * the rows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TMPro;
using DG.Tweening;
using NaughtyAttributes;
using Manager;
using FMODUnity;

/// <summary>
/// Awake stores the component in instance, so other components reach the page through
/// SellManager.instance; a second copy that wakes later replaces the first.
/// </summary>
public class SellManager : MonoBehaviour
{
    public static SellManager instance;
    public Transform Btn_Sell;

    [Header("sprite引用")]
    public Sprite[] SellBag_NameBG;
    public Sprite[] SellBag_TypeBG;
    public Sprite[] WaitSell_NameBG;

    [Header("SFX")]
    public StudioEventEmitter SFX_Enter;
    public StudioEventEmitter SFX_Exit;

    private Animator animator;
    private CanvasGroup canvas;
    private AnimatorMonitor animatorMonitor;

    /// <summary>
    /// 待出售卡牌
    /// </summary>
    [Tooltip("待出售卡牌")]
    public Dictionary<CardInfo, Sell_WaitSell> WaitForSellCards = new Dictionary<CardInfo, Sell_WaitSell>();
    /// <summary>
    /// Number of leading rows in BagCards that come from the bag. It is set in Init and lowered in
    /// SellCard each time a bag row is removed, so the bag/discard boundary stays aligned with the
    /// shifted rows.
    /// </summary>
    private int BagCount;

    #region 初始化和界面显示

    [Header("初始化和界面显示")]

    public Dictionary<Vector2Int, Sell_LandItem> LandItems = new Dictionary<Vector2Int, Sell_LandItem>();
    public List<Sell_Card> BagCards = new List<Sell_Card>();
    [Header("统计区域")]
    public TextMeshProUGUI TMP_SumPrice;
    [ReadOnly]
    public int SumPrice;
    #endregion

    #region 袋子功能相关
    [Header("袋子功能相关")]
    [Tooltip("筛选标签")]
    public Sell_BagFilterLabel[] FilterLabels;
    public Sell_Btn_AllChoose Btn_AllChoose;
    /// <summary>
    /// Starts at 0, so a first call to Filter(0) returns without changing anything.
    /// </summary>
    private int nowSortIndex;
    #endregion

    #region 对象池
    //对象池分为3个，待出售区对象池，背包区对象池，地块区对象池

    [Tooltip("待售区预制体")]
    public Sell_WaitSell Prefab_WaitSell;
    [Tooltip("待售区亲节点")]
    public Transform WaitSellParent;
    public int WaitSellCapacity;
    [ReadOnly]
    public int _waitSellCount = 0;
    private Queue<Sell_WaitSell> waitSellPool = new Queue<Sell_WaitSell>();

    [Tooltip("背包区预制体")]
    public Sell_Card Prefab_BagCard;
    [Tooltip("背包区亲节点")]
    public Transform BagCardParent;
    public int BagCardCapacity;
    [ReadOnly]
    public int _bagCardCount = 0;
    private Queue<Sell_Card> bagCardPool = new Queue<Sell_Card>();

    [Tooltip("地块预制体")]
    public Sell_LandItem Prefab_LandItem;
    [Tooltip("地块亲节点")]
    public Transform LandItemParent;
    public int LandItemCapacity;
    [ReadOnly]
    public int _landItemCount = 0;
    private Queue<Sell_LandItem> landItemPool = new Queue<Sell_LandItem>();
    #endregion

    private void Awake()
    {
        instance = this;
        WaitForSellCards.Clear();
        animator = GetComponent<Animator>();
        canvas = GetComponent<CanvasGroup>();
        animatorMonitor = GetComponent<AnimatorMonitor>();
        // CloseAnimator runs when the monitored animation completes. OnDestroy removes this
        // handler so the monitor no longer calls into a destroyed page.
        animatorMonitor.OnComplete += CloseAnimator;
    }
    private void OnDestroy()
    {
        animatorMonitor.OnComplete -= CloseAnimator;
    }
    private void OnEnable()
    {
        animator.enabled = true;
        animator.Play("In");
        SFX_Enter.Play();
        // The rows are built 0.2 s after the In animation starts instead of at once in OnEnable.
        DOVirtual.DelayedCall(0.2f, () => { Init(); });
    }

    public void CloseAnimator()
    {
        // Exit turns interaction off for the Out animation; it is turned back on only here, once
        // an animation reports completion.
        canvas.interactable = true;
        animator.enabled = false;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        // 初始化金币
        ChangeSumPrice(-SumPrice);
        #region 初始化背包区域

        BagCards.Clear();//初始化
        List<CardInfo> cardsInBag = BagManager.Instance.allCardsInBag;
        // Example: a bag of A, D, D, B, where D is a derivative, gives 2 non-derivative cards plus
        // 1 distinct derivative name, so BagCount is 3. That is the number of rows the loop below
        // creates for the bag part.
        BagCount = cardsInBag.Count(c => c.Category != "Derivative")
            + cardsInBag.Where(c => c.Category == "Derivative").Select(c => c.Name).Distinct().Count();
        // Bag cards come first and discard cards follow. BagCount, the number of rows built from
        // the bag (a derivative's copies share one), marks the boundary between the two.
        int bagCardNum = cardsInBag.Count;
        // The discard cards are added after the bag entries in the list taken from BagManager, so
        // every position from bagCardNum onward is a discard card.
        cardsInBag.AddRange(CardManager.Instance.DiscardCards);
        int validaIndex = 0;
        for (int i = 0; i < cardsInBag.Count; i++)
        {
            Sell_Card bagCard;
            // The check i < bagCardNum limits merging to bag entries; derivatives in the discard
            // pile never merge.
            if (i < bagCardNum && cardsInBag[i].Category == "Derivative")
            {
                // The bag's derivatives with the same name merge into the first Sell_Card as a
                // count; a discarded card is its own row, so discard row r is DiscardCards[r -
                // BagCount]. validaIndex only advances for created cards, so it matches the
                // card's position in BagCards.
                Sell_Card _bagCard = BagCards.FirstOrDefault(b => b.Card.Name == cardsInBag[i].Name);
                if (_bagCard != null)
                {
                    _bagCard.AddDerivative(1);
                    continue;
                }
            }
            bagCard = GetCardFromPool();
            bagCard.gameObject.SetActive(true);
            // validaIndex becomes the row's Index and later the WaitCardIdentifier index. SellCard
            // keeps it equal to the row's slot by lowering Index on later rows after each removal.
            bagCard.Init(cardsInBag[i], validaIndex);
            validaIndex++;
            BagCards.Add(bagCard);
        }

        #endregion

        #region 初始化土地区域
        Dictionary<Vector2Int, Land> _lands = LandManager.instance.lands;//这是所有的地牌
        LandItems = new Dictionary<Vector2Int, Sell_LandItem>();
        foreach (var landPair in _lands)
        {
            Vector2Int landCoordinate = landPair.Key;
            Land land = landPair.Value;
            // Inactive lands get no row, so LandItems has keys only for active coordinates.
            // RemoveSellWaitCard and SellCard index it by coordinate and need that key.
            if (land.IsActive)
            {
                Sell_LandItem _landItem = GetLandItemFromPool();
                _landItem.gameObject.SetActive(true);
                // A tile with no item still gets a row, initialised with a null card.
                if (!land.IsEmpty)//如果土地不是空的
                {
                    _landItem.Init(landCoordinate, land.thisItem.thisCardInfo);
                }
                else
                {
                    _landItem.Init(landCoordinate, null);
                }
                LandItems[landCoordinate] = _landItem;
            }
        }
        #endregion
    }

    /// <summary>
    /// 退出
    /// </summary>
    public void Exit()
    {
        // Teardown happens in two phases. Rows and queued entries are released at once below,
        // while the page itself is only deactivated 0.8 s later, after the Out animation has had
        // time to play.
        animator.enabled = true;
        animator.Play("Out");
        SFX_Exit.Play();
        canvas.interactable = false;
        // This delayed Clear runs after the immediate Clear below, so it only catches entries
        // added during the 0.8 s window.
        DOVirtual.DelayedCall(0.8f, () => { WaitForSellCards.Clear(); gameObject.SetActive(false); animator.enabled = false; });
        //清空地块和背包
        ClearLandAndBag();
        //清空待售区域
        foreach (var item in WaitForSellCards)
        {//把所有的items销毁
            item.Value.Destroy();
        }
        WaitForSellCards.Clear();
        //清空统计区域
        Btn_AllChoose.SetAllChooseFalse();
        // Clicks the first filter label so the page starts from it on the next visit.
        FilterLabels[0].OnClick();
    }

    /// <summary>
    /// 清空地块和背包
    /// </summary>
    public void ClearLandAndBag()
    {
        foreach (var item in LandItems.Values)
        {
            if (item != null)
            {
                item.DestroyLand();
            }
        }
        foreach (Sell_Card bagCard in BagCards)
        {
            // Each bag row is destroyed with a 0.5 s delay. The BagCards list itself is cleared at
            // the next Init.
            bagCard.Destroy(0.5f);
        }
    }

    /// <summary>
    /// 被drawer呼出
    /// </summary>
    public void Enter()
    {
        // Activating the object triggers OnEnable, which starts the In animation and schedules
        // Init.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 添加出售卡片
    /// </summary>
    /// <param name="card">卡牌数据</param>
    /// <param name="coordinate">土地图块特有： 坐标系</param>
    public void AddSellWaitCard(CardInfo card, Vector2Int coordinate)
    {
        // The coordinate stored in this identifier is what RemoveSellWaitCard and SellCard later
        // use to find the row in LandItems.
        WaitCardIdentifier waitCardIdentifier = new WaitCardIdentifier(coordinate);
        Sell_WaitSell waitSell_WaitSell = GetWaitSellFromPool();//从对象池中取出一个待售卡牌
        waitSell_WaitSell.Init(card, waitCardIdentifier);
        // Dictionary.Add throws if this CardInfo is already a key, so a card can be queued only
        // once.
        WaitForSellCards.Add(card, waitSell_WaitSell);
        ChangeSumPrice(card.SellPrice);
    }
    /// <summary>
    /// 添加出售卡片
    /// </summary>
    /// <param name="card">卡牌数据</param>
    /// <param name="index">背包卡槽特有： 卡槽序号</param>
    /// <param name="derivativenum">派生物特有：派生物数量</param>
    public void AddSellWaitCard(CardInfo card, int index, int derivativenum = 0)
    {
        // All derivatives with one name share a single wait-sell entry, found by name. A later
        // call replaces that entry's count instead of adding a second entry.
        if (card.Category == "Derivative")
        {
            Sell_WaitSell _waitSell = WaitForSellCards.FirstOrDefault(b => b.Key.Name == card.Name).Value;
            if (_waitSell != null)
            {
                // Example: price 5, old count 2, new count 3. The code subtracts 10, sets the
                // count to 3 and adds 15, a net change of +5. Because the old amount is removed
                // first, the total stays right whether the count rises or falls.
                ChangeSumPrice(-card.SellPrice * _waitSell.DerivativeCount);
                _waitSell.SetDerivative(derivativenum);

                ChangeSumPrice(card.SellPrice * derivativenum);
            }
            else
            {
                // index is the row's position in BagCards. It is used later for CancelSell and for
                // the bag/discard split in SellCard.
                WaitCardIdentifier waitCardIdentifier = new WaitCardIdentifier(index);
                Sell_WaitSell waitSell_WaitSell = GetWaitSellFromPool();//从对象池中取出一个待售卡牌
                waitSell_WaitSell.Init(card, waitCardIdentifier);
                WaitForSellCards.Add(card, waitSell_WaitSell);
                waitSell_WaitSell.SetDerivative(derivativenum);

                ChangeSumPrice(card.SellPrice * derivativenum);
            }

        }
        else
        {
            WaitCardIdentifier waitCardIdentifier = new WaitCardIdentifier(index);
            Sell_WaitSell waitSell_WaitSell = GetWaitSellFromPool();//从对象池中取出一个待售卡牌
            waitSell_WaitSell.Init(card, waitCardIdentifier);
            WaitForSellCards.Add(card, waitSell_WaitSell);
            ChangeSumPrice(card.SellPrice);
        }
    }



    /// <summary>
    /// 取消出售卡片
    /// </summary>
    /// <param name="card">出售卡牌数据</param>
    /// <param name="selfRemove">是否是从卡背对象删除而来</param>
    public void RemoveSellWaitCard(CardInfo card, bool selfRemove = false)
    {
        // Any removal puts the all-choose button into its partial state.
        Btn_AllChoose.ChangeToSomeState();
        // When selfRemove is false, the source row is also told to drop its selection: a land row
        // is found by coordinate, and a bag or discard row by index.
        if (!selfRemove)
        {
            // The indexer throws KeyNotFoundException if card is not queued, so callers must pass
            // a key that is already in WaitForSellCards.
            WaitCardIdentifier waitCardIdentifier = WaitForSellCards[card].Identifier;
            if (waitCardIdentifier.IsLandItem)
            {
                LandItems[waitCardIdentifier.Coordinate].ChangeSellState(false);
            }
            else
            {
                BagCards[waitCardIdentifier.Index].CancelSell();
            }



        }
        if (card.Category == "Derivative")
        {
            // The lookup is by name, so the refund covers the shared entry's whole derivative
            // count.
            Sell_WaitSell sell_WaitSell = WaitForSellCards.FirstOrDefault(b => b.Key.Name == card.Name).Value;
            if (sell_WaitSell != null)
            {
                ChangeSumPrice(-card.SellPrice * sell_WaitSell.DerivativeCount);
            }
        }
        else
        {
            // A non-derivative takes back exactly one price, matching what AddSellWaitCard added.
            ChangeSumPrice(-card.SellPrice);
        }


        // 移除出售卡片
        WaitForSellCards[card].Destroy();
        WaitForSellCards.Remove(card);  // 从字典中移除
    }

    /// <summary>
    /// 改变左下角出售总价
    /// </summary>
    /// <param name="value"></param>
    private void ChangeSumPrice(int value)
    {
        // This is the only place SumPrice is written. Passing -SumPrice, as Init and SellCard do,
        // resets the total to 0 and refreshes the label.
        SumPrice += value;
        TMP_SumPrice.text = SumPrice.ToString();
    }

    /// <summary>
    /// 出售卡牌
    /// </summary>
    public void SellCard()
    {
        // With a zero total nothing is sold: the error sound plays and the queue is left as it is.
        if (SumPrice == 0)
        {

            RuntimeManager.PlayOneShot("event:/UI/Btn_Error");
            return;
        }

        RuntimeManager.PlayOneShot("event:/SellPage/SellPage_Btn_Sell_Click");


        // 按 index 从大到小排序，倒着走，别乱了
        var sortedList = WaitForSellCards.OrderByDescending(x => x.Value.Identifier.Index);
        // Collects the sold card names, each followed by a space, for the log entry.
        string sellCards = "";
        // Working from the highest index down means each RemoveAt only shifts rows that were
        // already handled, so the Index of every entry still to come stays valid. Discard rows sit
        // at or above BagCount, so they are all sold before any bag row.
        foreach (var keyValue in sortedList)
        {
            if (keyValue.Value.Identifier.IsLandItem)
            {
                //出售土地卡片
                Vector2Int thisCoordinate = keyValue.Value.Identifier.Coordinate;
                // The land's item is deleted from LandManager first. The name is then read from
                // the row before DestroyItem.
                LandManager.instance.DeleteItem(thisCoordinate);
                sellCards += LandItems[thisCoordinate].Card.Name + " ";
                LandItems[thisCoordinate].DestroyItem();

            }
            else if (keyValue.Value.Identifier.Index < BagCount)
            {
                //出售背包卡片
                int sellderivativenum = 0;//默认不出售derivative
                // A derivative sells its whole queued count; any other card passes 0.
                if (keyValue.Key.Category == "Derivative")
                {
                    sellderivativenum = keyValue.Value.DerivativeCount;
                }
                // When DeleteBagCard returns true, the row is removed. When it returns false, the
                // row stays and SellDerivative takes away only the sold count.
                if (BagManager.Instance.DeleteBagCard(keyValue.Value.Identifier.Index, sellderivativenum))
                {
                    sellCards += BagCards[keyValue.Value.Identifier.Index].Card.Name + " ";
                    BagCards[keyValue.Value.Identifier.Index].Destroy(0);
                    BagCards.RemoveAt(keyValue.Value.Identifier.Index);
                    // Example: with BagCount 3, discard row 4 maps to DiscardCards[1]. After bag
                    // row 0 is removed, that row moves to 3 and BagCount drops to 2, so 3 - 2
                    // still gives 1.
                    BagCount--;

                    //前移index
                    for (int i = keyValue.Value.Identifier.Index; i < BagCards.Count; i++)
                    {
                        // Every later row moves down one slot, so its Index is lowered by one to
                        // match its new place in BagCards.
                        BagCards[i].Index--;
                    }
                }
                else
                {
                    BagCards[keyValue.Value.Identifier.Index].SellDerivative(sellderivativenum);
                }

            }
            else
            {
                //出售弃牌堆卡片
                CardManager.Instance.DiscardDestroy(keyValue.Value.Identifier.Index - BagCount);
                // The discard position is the row index minus BagCount; for example, BagCount 3
                // and row 4 removes DiscardCards[1]. BagCount stays the same here because the
                // removed row lies above it.
                sellCards += BagCards[keyValue.Value.Identifier.Index].Card.Name + " ";
                BagCards[keyValue.Value.Identifier.Index].Destroy(0);
                BagCards.RemoveAt(keyValue.Value.Identifier.Index);
                //前移index
                for (int i = keyValue.Value.Identifier.Index; i < BagCards.Count; i++)
                {
                    BagCards[i].Index--;
                }
            }



        }
        //销毁所有出售卡牌以及清空
        foreach (var keyValue in WaitForSellCards)
        {
            // Every queued entry is released, whichever branch handled it, and the queue is
            // emptied.
            keyValue.Value.Destroy();
        }
        WaitForSellCards.Clear();

        //触发增加金币的事件
        MoneyChangeEvent moneyChangeEvent = Events.MoneyChangeEvent;
        // The event object comes from Events and its fields are overwritten before the broadcast.
        // ChangeValue carries the whole total and SourcePos the sell button's position.
        moneyChangeEvent.SourceCard = null;
        moneyChangeEvent.ChangeValue = SumPrice;
        moneyChangeEvent.Source = "[Sell]出售卡牌";
        moneyChangeEvent.SourcePos = Btn_Sell.position;
        EventManager.Broadcast(moneyChangeEvent);
        //添加日志
        MapManager.instance.AppendNodeLog($"出售获得了{SumPrice}金币，出售了{sellCards}");
        // The total is reset only after the event and the log have read it.
        ChangeSumPrice(-SumPrice);
    }










    /// <summary>
    /// 筛选
    /// </summary>
    /// <param name="sortIndex"> 筛选序号: 0表示全部, 1 表示筛选命中灵感 2 表示筛选命中法术 3 表示筛选命中派生 </param>
    public void Filter(int sortIndex)
    {
        // Choosing the filter that is already active does nothing.
        if (nowSortIndex == sortIndex)
            return;
        nowSortIndex = sortIndex;
        // Every label except the selected one gets MoveIn.
        for (int i = 0; i < FilterLabels.Length; i++)
        {
            if (i != sortIndex)
            {
                FilterLabels[i].MoveIn();
            }
        }
        if (nowSortIndex == 0)
        {
            foreach (Sell_Card waitSell in BagCards)
            {
                waitSell.gameObject.SetActive(true);
            }
        }
        else
        {
            foreach (Sell_Card waitSell in BagCards)
            {
                // Index 1 shows Item, 2 shows Spell and 3 shows Derivative. Any other card is
                // hidden, and an index above 3 hides every row.
                if (sortIndex == 1 && waitSell.Card.Category == "Item")
                {
                    waitSell.gameObject.SetActive(true);
                }
                else if (sortIndex == 2 && waitSell.Card.Category == "Spell")
                {
                    waitSell.gameObject.SetActive(true);
                }
                else if (sortIndex == 3 && waitSell.Card.Category == "Derivative")
                {
                    waitSell.gameObject.SetActive(true);
                }
                else
                {
                    waitSell.gameObject.SetActive(false);
                }
            }
        }

    }

    /// <summary>
    /// 全选
    /// </summary>
    /// <param name="isAllChoose"></param>
    public void AllChoose(bool isAllChoose)
    {
        if (isAllChoose)
        {
            foreach (Sell_Card waitSell in BagCards)
            {
                // Only rows active in the hierarchy are toggled, so cards hidden by Filter keep
                // their selection.
                if (waitSell.gameObject.activeInHierarchy)
                    waitSell.OnClick(true, false);
            }
        }
        else
        {
            foreach (Sell_Card waitSell in BagCards)
            {
                if (waitSell.gameObject.activeInHierarchy)
                    waitSell.OnClick(false, false);
            }
        }
    }




    #region 对象池
    /// <summary>
    /// 从对象池中获取WaitSell对象
    /// </summary>
    public Sell_WaitSell GetWaitSellFromPool()
    {
        // The pool grows one object at a time whenever it is empty; _waitSellCount tracks how many were made.
        if (waitSellPool.Count == 0) // 如果池中没有可用对象
        {
            AddObjects(1); // 创建新的对象
            _waitSellCount++;
        }
        return waitSellPool.Dequeue(); // 从池中取出对象
    }
    /// <summary>
    /// 预生成对象池中的对象 
    /// </summary>
    public void AddObjects(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // New objects are enqueued while active, and callers activate them again after
            // Dequeue. A pooled object is hidden only once it has been returned.
            Sell_WaitSell newObj = Instantiate(Prefab_WaitSell, WaitSellParent);
            newObj.gameObject.SetActive(true);//开启再加入对象池
            waitSellPool.Enqueue(newObj);
        }
    }

    /// <summary>
    /// 回收WaitSell对象到对象池
    /// </summary>
    public void ReturnToPool(Sell_WaitSell objectToReturn)
    {
        // The object is deactivated before it is enqueued, so a returned object stays hidden until
        // it is taken again.
        objectToReturn.gameObject.SetActive(false);
        waitSellPool.Enqueue(objectToReturn);  // 回收到池中
    }



    public Sell_Card GetCardFromPool()
    {
        // Same growth rule, counted in _bagCardCount.
        if (bagCardPool.Count == 0) // 如果池中没有可用对象
        {
            AddBagCardObjects(1); // 创建新的对象
            _bagCardCount++;
        }
        return bagCardPool.Dequeue(); // 从池中取出对象
    }
    /// <summary>
    /// 预生成对象池中的对象 
    /// </summary>
    public void AddBagCardObjects(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Sell_Card newObj = Instantiate(Prefab_BagCard, BagCardParent);
            newObj.gameObject.SetActive(true);//开启再加入对象池
            bagCardPool.Enqueue(newObj);
        }
    }

    /// <summary>
    /// 回收背包卡牌对象到对象池
    /// </summary>
    public void ReturnBagCardToPool(Sell_Card objectToReturn)
    {
        objectToReturn.gameObject.SetActive(false);
        // Bag rows also call ResetState, so a reused row does not keep state from its previous
        // card.
        objectToReturn.ResetState();  // 调用对象的重置方法来清除状态
        bagCardPool.Enqueue(objectToReturn);  // 回收到池中
    }



    public Sell_LandItem GetLandItemFromPool()
    {
        // Same growth rule, counted in _landItemCount.
        if (landItemPool.Count == 0) // 如果池中没有可用对象
        {
            AddLandItemObjects(1); // 创建新的对象
            _landItemCount++;
        }
        return landItemPool.Dequeue(); // 从池中取出对象
    }
    /// <summary>
    /// 预生成对象池中的对象 
    /// </summary>
    public void AddLandItemObjects(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Sell_LandItem newObj = Instantiate(Prefab_LandItem, LandItemParent);
            newObj.gameObject.SetActive(true);//开启再加入对象池

            landItemPool.Enqueue(newObj);
        }
    }

    /// <summary>
    /// 回收地块对象到对象池
    /// </summary>
    public void ReturnLandItemToPool(Sell_LandItem objectToReturn)
    {

        // Land rows are only deactivated on return. Their card and coordinate are set again by
        // Init when the row is reused.
        objectToReturn.gameObject.SetActive(false);
        landItemPool.Enqueue(objectToReturn);  // 回收到池中
    }
    #endregion




}
