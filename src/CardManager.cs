/*
 * Owns the hand as pooled Drag_HandCard objects and keeps the discard and consumed piles as
 * CardInfo lists, moving cards between them and the bag. Every change to HandCards is followed by
 * UpdateHandCard, which lays out the fan again. A round is expected to call HandCardsToDiscard at
 * its end and DiscardANDHandReturnToBag before the next one; both skip cards whose _isPlay is set
 * and leave them to the playing flow. Update drives target pointing, throttled auto play and
 * deferred view refresh every frame, while Start wires Save and Load to the global save events.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using Manager;
using UnityEngine;

/// <summary>
/// 手牌与弃牌堆：抽到的牌生成手牌，打出或弃掉后进入弃牌堆，回合开始时弃牌堆和手牌回到背包。
/// 也管理手牌的交互状态、自动打出、指向物品的法术和选牌
/// </summary>
public class CardManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is set before any Start runs; a second instance would replace it.
    /// </summary>
    public static CardManager Instance;

    #region 数据

    [Header("数据")]
    public List<Drag_HandCard> HandCards = new List<Drag_HandCard>();
    public List<CardInfo> DiscardCards = new List<CardInfo>();
    /// <summary>
    /// Filled only by PlayHandCard, and neither DiscardANDHandReturnToBag nor DiscardCardsReturnBag
    /// touches it, so consumed cards do not return to the bag.
    /// </summary>
    [Tooltip("本局打出后被消耗的卡牌，不存档")]
    public List<CardInfo> ConsumeCards = new List<CardInfo>();
    [Tooltip("为1时不能打出法术")]
    public int CannotPlayCard = 0;
    /// <summary>
    /// Counts PlayBackBagCard calls and is saved and loaded together with the hand.
    /// </summary>
    [Tooltip("打出后回到背包的卡牌数量")]
    public int BackBagNum = 0;

    #endregion

    #region 交互状态

    [Header("交互状态")]
    public bool CanInteract = true;
    [Tooltip("正在拖动手牌")]
    public bool IsDragCard;
    [Tooltip("法术正在指向物品")]
    public bool IsPointItem;
    /// <summary>
    /// Set by AutoPlayHandCard when a card really starts playing, and it blocks further auto plays
    /// until cleared, so auto-played cards go out one at a time.
    /// </summary>
    [Tooltip("刚开始一张自动打出，手牌打出后清除")]
    public bool IsAutoPlay;

    #endregion

    #region 选牌

    [Header("选牌")]
    public bool IsChoosingHandCard;
    public bool IsChoosingDiscardCard;
    /// <summary>
    /// One limit shared by hand and discard choosing; CancelChooseCard resets it to 0.
    /// </summary>
    [Tooltip("最多选择的数量，0为不限")]
    public int NeedChooseNum;
    public List<Drag_HandCard> ChosenHandCards = new List<Drag_HandCard>();
    public List<Disp_DiscardCard> ChosenDiscardCards = new List<Disp_DiscardCard>();

    /// <summary>
    /// 正在选择手牌或弃牌
    /// </summary>
    public bool isChoosingCard
    {
        get { return IsChoosingHandCard || IsChoosingDiscardCard; }
    }

    #endregion

    #region 手牌

    [Header("手牌")]
    public Drag_HandCard Prefab_HandCard;
    public Transform Parent_HandCard;
    [Tooltip("手牌中心的位置（父物体下的局部坐标）")]
    public Vector3 HandCenterPos = new Vector3(0, -4.5f, 0);
    public float CardSpacing = 1.6f;
    [Tooltip("手牌排开的最大宽度，牌多时间距变小")]
    public float MaxHandWidth = 10f;
    [Tooltip("两边的手牌比中间低多少")]
    public float HandArcHeight = 0.3f;
    [Tooltip("两边手牌的旋转角度")]
    public float HandMaxAngle = 8f;

    /// <summary>
    /// Cards returned here are inactive, and GetFromPool reuses them before it instantiates new
    /// ones.
    /// </summary>
    private Queue<Drag_HandCard> pool = new Queue<Drag_HandCard>();
    /// <summary>
    /// 回合结束进入弃牌堆、还没飞过去的手牌
    /// </summary>
    private List<Drag_HandCard> waitDiscardMoveCards = new List<Drag_HandCard>();

    #endregion

    #region 自动打出

    [Header("自动打出")]
    [Tooltip("自动打出的间隔，背包自动抽衍生物的间隔是它的三分之一")]
    public float NowAutoIntervalTime = 0.3f;
    [Tooltip("全部打出时每张牌之间的间隔")]
    public float AllPlayIntervalTime = 0.15f;
    [Tooltip("回合结束时手牌逐张飞入弃牌堆的间隔")]
    public float DiscardMoveIntervalTime = 0.05f;
    private float lastAutoPlayTime;

    #endregion

    #region 指向物品

    [Header("指向物品")]
    public LineRenderer BezierArrow;
    public int BezierArrowPointCount = 20;
    public float BezierArrowHeight = 2f;
    [Tooltip("右键放回手牌的提示")]
    public Transform Tip_RightClickToHand;
    private Drag_HandCard pointCard;

    #endregion

    #region 生命周期

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Listeners are added in Start and removed in OnDestroy, so a destroyed manager is not
        // called on save or load.
        EventManager.AddListener<GameSave>(Save);
        EventManager.AddListener<GameLoad>(Load);
    }

    void OnDestroy()
    {
        EventManager.RemoveListener<GameSave>(Save);
        EventManager.RemoveListener<GameLoad>(Load);
    }

    /// <summary>
    /// Pointing is handled before auto play and the view refresh, so a targeted spell resolves
    /// before the other cards are checked in the same frame.
    /// </summary>
    void Update()
    {
        if (IsPointItem)
        {
            UpdatePointItem();
        }
        AutoPlayHandCard();
        UpdateHandCardView();
    }

    #endregion

    #region 手牌

    /// <summary>
    /// 生成一张手牌放在index处（-1放在最后）。needInvokeDraw为true时当作抽到，触发抽牌效果
    /// </summary>
    public void AddCard(CardInfo card, int index, bool needInvokeDraw = false)
    {
        Drag_HandCard handCard = GetFromPool();
        // An index outside 0..Count, such as -1, appends the card; Insert also accepts Count, so
        // index == Count lands at the end too.
        if (index < 0 || index > HandCards.Count)
        {
            HandCards.Add(handCard);
        }
        else
        {
            HandCards.Insert(index, handCard);
        }
        handCard.SetData(card, needInvokeDraw);
        // The layout is recomputed after every addition, so the existing cards shift to make room.
        UpdateHandCard();
    }

    /// <summary>
    /// 手牌排成扇形：间隔不超过CardSpacing，总宽不超过MaxHandWidth
    /// </summary>
    public void UpdateHandCard()
    {
        int count = HandCards.Count;
        // An empty hand has nothing to lay out, and returning early also avoids dividing by count
        // - 1 below.
        if (count == 0)
        {
            return;
        }
        // Example: with 5 cards, 10 / 4 = 2.5 is larger than 1.6, so spacing stays 1.6; a single
        // card gets 0.
        float spacing = count > 1 ? Mathf.Min(CardSpacing, MaxHandWidth / (count - 1)) : 0;
        // half is the middle slot: 2 with 5 cards, and 1.5 with 4 cards, so that no card sits
        // exactly at the center.
        float half = (count - 1) / 2f;
        for (int i = 0; i < count; i++)
        {
            float offset = i - half;
            // 从左到右为-1到1
            float t = half > 0 ? offset / half : 0;
            // The lowering grows with t²: with 5 cards and the default values the outer cards sit
            // at x = ±3.2, y = -4.8, and the middle card sits at y = -4.5.
            Vector3 pos = new Vector3(HandCenterPos.x + offset * spacing, HandCenterPos.y - t * t * HandArcHeight, HandCenterPos.z);
            // The sign is negated so the leftmost card (t = -1) tilts +8 degrees and the rightmost
            // tilts -8.
            Vector3 rotation = new Vector3(0, 0, -t * HandMaxAngle);
            HandCards[i].SetTransformData(pos, rotation, i);
        }
    }

    public void DeleteHandCard(Drag_HandCard card)
    {
        if (HandCards.Remove(card))
        {
            UpdateHandCard();
        }
    }

    /// <summary>
    /// 打出手牌：isPlace为true时是物品放到了地上；否则不消耗的牌进入弃牌堆并飞过去，消耗的牌记入消耗牌堆。
    /// 已经不在手牌中的牌（例如回合结束已弃掉）不处理
    /// </summary>
    public void PlayHandCard(Drag_HandCard card, bool isPlace)
    {
        // Cards no longer in HandCards, such as ones already moved to the discard pile at round
        // end, are ignored, so a play that finishes late does not store them twice.
        if (!HandCards.Remove(card))
        {
            return;
        }
        // There are three outcomes: a card that is not consumed goes to DiscardCards and flies
        // there, a NeedConsumed card is recorded in ConsumeCards, and a placed item goes into
        // neither pile.
        if (!isPlace && !card.thisCardInfo.NeedConsumed)
        {
            DiscardCards.Add(card.thisCardInfo);
            card.DiscardMove();
        }
        else if (!isPlace)
        {
            ConsumeCards.Add(card.thisCardInfo);
        }
        UpdateHandCard();
    }

    /// <summary>
    /// 打出后回到背包的牌：放回背包并飞过去
    /// </summary>
    public void PlayBackBagCard(Drag_HandCard card)
    {
        if (!HandCards.Remove(card))
        {
            return;
        }
        BackBagNum++;
        BagManager.Instance.AddCard(card.thisCardInfo);
        card.DiscardMove(false);
        UpdateHandCard();
    }

    /// <summary>
    /// 全部打出：手牌依次尝试自动打出
    /// </summary>
    public void AllAutoPlay()
    {
        // The loop runs over a copy, so it is not disturbed if HandCards changes during the calls.
        List<Drag_HandCard> cards = HandCards.ToList();
        for (int i = 0; i < cards.Count; i++)
        {
            // Each card gets a growing delay; with AllPlayIntervalTime 0.15 the fourth card waits
            // 0.45 s.
            cards[i].TryAutoPlay(i * AllPlayIntervalTime);
        }
    }

    /// <summary>
    /// 自动打出的牌（衍生物）每隔NowAutoIntervalTime打出一张
    /// </summary>
    private void AutoPlayHandCard()
    {
        // No new auto play starts while one is in progress or within NowAutoIntervalTime of the
        // last start.
        if (IsAutoPlay || Time.time - lastAutoPlayTime < NowAutoIntervalTime)
        {
            return;
        }
        for (int i = 0; i < HandCards.Count; i++)
        {
            // 不能打出的牌DetectAutoPlay也返回true，要看它是否真的开始打出
            if (HandCards[i].DetectAutoPlay() && HandCards[i]._isPlay)
            {
                // Returning after the first card that really started limits this to one card per
                // interval.
                IsAutoPlay = true;
                lastAutoPlayTime = Time.time;
                return;
            }
        }
    }

    /// <summary>
    /// 数值变化的手牌只标记需要更新，在这里统一刷新
    /// </summary>
    private void UpdateHandCardView()
    {
        foreach (var card in HandCards)
        {
            // The flag is cleared before UpdateView, so a change made during the refresh marks the
            // card again for the next frame.
            if (card.thisCardInfo.needUpdate)
            {
                card.thisCardInfo.SetNeedUpdate(false);
                card.UpdateView();
            }
        }
    }

    public void AllUpdateView()
    {
        foreach (var card in HandCards)
        {
            card.UpdateView();
        }
        BagManager.Instance.SetUpdateViewDirty();
        if (DerivativeCombo.instance != null)
        {
            DerivativeCombo.instance.AllUpdateView();
        }
    }

    private Drag_HandCard GetFromPool()
    {
        Drag_HandCard card = pool.Count > 0 ? pool.Dequeue() : Instantiate(Prefab_HandCard, Parent_HandCard);
        // ReturnToPool deactivated pooled cards, so they must be reactivated when reused.
        card.gameObject.SetActive(true);
        return card;
    }

    /// <summary>
    /// 手牌消失后回到对象池
    /// </summary>
    public void ReturnToPool(Drag_HandCard card)
    {
        // 新建的手牌在SetData里已调用过一次Start，Unity还会再调用一次，消耗时会淡出两次，
        // 所以同一张牌可能回收两次
        if (pool.Contains(card))
        {
            return;
        }
        // A card still in the hand when it is recycled is taken out, and the fan closes up.
        if (HandCards.Remove(card))
        {
            UpdateHandCard();
        }
        card.gameObject.SetActive(false);
        pool.Enqueue(card);
    }

    #endregion

    #region 弃牌堆

    /// <summary>
    /// 弃掉的手牌或土地上的物品进入弃牌堆
    /// </summary>
    public void DiscardItem(CardInfo card)
    {
        DiscardCards.Add(card);
        // 放入弃牌堆和获得卡牌用同一个事件
        BagIn evt = Events.BagIn;
        evt.card = card;
        evt.num = 1;
        EventManager.Broadcast(evt);
    }

    /// <summary>
    /// 回合结束：手牌进入弃牌堆。它们下一帧才飞过去，这样还能触发本帧的回合结束效果
    /// </summary>
    public void HandCardsToDiscard()
    {
        // Works on a copy because cards are removed from HandCards inside the loop.
        foreach (var card in HandCards.ToList())
        {
            // 正在打出的牌由打出流程处理
            if (card._isPlay)
            {
                continue;
            }
            HandCards.Remove(card);
            DiscardCards.Add(card.thisCardInfo);
            // The data is already in DiscardCards at this point; only the flight is deferred.
            waitDiscardMoveCards.Add(card);
        }
        UpdateHandCard();
        // The coroutine starts only when something was queued; the queue is then emptied either by
        // the coroutine or by DiscardANDHandReturnToBag, whichever runs first.
        if (waitDiscardMoveCards.Count > 0)
        {
            StartCoroutine(DiscardMoveWaitCards());
        }
    }

    private IEnumerator DiscardMoveWaitCards()
    {
        yield return null;
        while (waitDiscardMoveCards.Count > 0)
        {
            // Cards fly from the front of the queue, which follows the hand's left-to-right order,
            // one every DiscardMoveIntervalTime.
            Drag_HandCard card = waitDiscardMoveCards[0];
            waitDiscardMoveCards.RemoveAt(0);
            card.DiscardMove();
            yield return new WaitForSeconds(DiscardMoveIntervalTime);
        }
    }

    /// <summary>
    /// 回合开始前：弃牌堆和手牌回到背包
    /// </summary>
    public void DiscardANDHandReturnToBag()
    {
        // 还没飞入弃牌堆的牌直接回收，免得它们收到新回合的事件
        foreach (var card in waitDiscardMoveCards)
        {
            card.Destroy();
        }
        waitDiscardMoveCards.Clear();

        // Hand cards come first and the discard pile follows, all handed to the bag in one
        // ReturnCardsToBag call.
        List<CardInfo> cards = new List<CardInfo>();
        foreach (var card in HandCards.ToList())
        {
            // Cards still being played stay in the hand and are not returned.
            if (card._isPlay)
            {
                continue;
            }
            HandCards.Remove(card);
            cards.Add(card.thisCardInfo);
            card.Destroy();
        }
        cards.AddRange(DiscardCards);
        DiscardCards.Clear();
        BagManager.Instance.ReturnCardsToBag(cards);
        UpdateHandCard();
    }

    /// <summary>
    /// 弃牌堆回到背包
    /// </summary>
    public void DiscardCardsReturnBag()
    {
        // A copy is passed, so the Clear below does not empty the list handed to the bag.
        BagManager.Instance.ReturnCardsToBag(DiscardCards.ToList());
        DiscardCards.Clear();
    }

    /// <summary>
    /// 卖掉弃牌堆中第index张牌
    /// </summary>
    public void DiscardDestroy(int index)
    {
        // index must be a valid position in DiscardCards, or RemoveAt throws
        // ArgumentOutOfRangeException.
        DiscardCards.RemoveAt(index);
    }

    public void DeleteDiscardCard(CardInfo card)
    {
        DiscardCards.Remove(card);
    }

    #endregion

    #region 选牌

    /// <summary>
    /// 选择一张手牌，同意选中时返回true
    /// </summary>
    public bool ChooseHandCard(Drag_HandCard card)
    {
        // A card is rejected when hand choosing is off or the card is already chosen, so it can
        // never be listed twice.
        if (!IsChoosingHandCard || ChosenHandCards.Contains(card))
        {
            return false;
        }
        // Example: with NeedChooseNum 2 a third card is refused; with 0 there is no limit.
        if (NeedChooseNum > 0 && ChosenHandCards.Count >= NeedChooseNum)
        {
            return false;
        }
        ChosenHandCards.Add(card);
        return true;
    }

    /// <summary>
    /// 取消选择一张手牌，同意取消时返回true
    /// </summary>
    public bool CancelChooseHandCard(Drag_HandCard card)
    {
        return ChosenHandCards.Remove(card);
    }

    /// <summary>
    /// 点击弃牌堆中的牌：没选中的选中，选中的取消。返回这张牌现在是否被选中
    /// </summary>
    public bool ChooseDiscardCard(Disp_DiscardCard card)
    {
        // Deselecting is checked first and works even after choosing has ended.
        if (ChosenDiscardCards.Remove(card))
        {
            return false;
        }
        if (!IsChoosingDiscardCard || (NeedChooseNum > 0 && ChosenDiscardCards.Count >= NeedChooseNum))
        {
            return false;
        }
        ChosenDiscardCards.Add(card);
        return true;
    }

    /// <summary>
    /// 取消选牌，法术正在指向物品时也放回手牌
    /// </summary>
    public void CancelChooseCard()
    {
        foreach (var card in ChosenHandCards)
        {
            card.IsChosen = false;
        }
        foreach (var card in ChosenDiscardCards)
        {
            card.Chosen_Outline.SetActive(false);
        }
        ChosenHandCards.Clear();
        ChosenDiscardCards.Clear();
        IsChoosingHandCard = false;
        IsChoosingDiscardCard = false;
        NeedChooseNum = 0;

        // A pending target choice is cancelled too, which returns its card to the hand.
        if (IsPointItem)
        {
            CancelPointItem();
        }
    }

    #endregion

    #region 指向物品

    /// <summary>
    /// 需要目标的法术拖过出牌线后，用贝塞尔箭头指向土地上的物品
    /// </summary>
    public void BeginBezierArrow(Drag_HandCard card)
    {
        pointCard = card;
        // Once IsPointItem is set, Update calls UpdatePointItem every frame.
        IsPointItem = true;
        BezierArrow.gameObject.SetActive(true);
        UpdateBezierArrow();
    }

    /// <summary>
    /// 左键点中符合条件的物品时对它使用法术，右键或点在别处时放回手牌
    /// </summary>
    private void UpdatePointItem()
    {
        UpdateBezierArrow();
        // A right click takes priority over a left click in the same frame.
        if (Input.GetMouseButtonDown(1))
        {
            CancelPointItem();
            return;
        }
        if (!Input.GetMouseButtonDown(0))
        {
            return;
        }
        // A raycast with zero direction tests only the collider under the mouse.
        RaycastHit2D hit = Physics2D.Raycast(CommonFunc.GetMousePos(), Vector2.zero);
        if (hit.collider != null && hit.collider.CompareTag("Item"))
        {
            Drag_LandItem item = hit.collider.GetComponent<Drag_LandItem>();
            // Only a collider tagged Item whose Coordinate passes the card's chosen-target
            // condition is accepted; any other left click falls through and cancels.
            if (EffectHandle.CheckIf(pointCard.thisCardInfo.GetChosenIF(), pointCard.thisCardInfo, item.Coordinate))
            {
                // The card is held in a local because EndPointItem clears pointCard before UseCard
                // runs.
                Drag_HandCard card = pointCard;
                EndPointItem();
                ImageManager.instance.SetCursor(CursorType.Normal);
                card.UseCard(item);
                return;
            }
        }
        CancelPointItem();
    }

    private void UpdateBezierArrow()
    {
        Vector3 start = pointCard.transform.position;
        Vector3 end = CommonFunc.GetMousePos();
        // The control point sits BezierArrowHeight above the midpoint, which bows the arrow
        // upwards.
        Vector3 center = (start + end) * 0.5f + Vector3.up * BezierArrowHeight;
        Vector3[] points = new Vector3[BezierArrowPointCount];
        for (int i = 0; i < BezierArrowPointCount; i++)
        {
            // t runs evenly from 0 at the card to 1 at the mouse, in steps of 1/19 with 20 points;
            // a single point is placed at the mouse.
            float t = BezierArrowPointCount > 1 ? i / (float)(BezierArrowPointCount - 1) : 1;
            points[i] = Drag_HandCard.GetBezierPoint(t, start, center, end);
        }
        BezierArrow.positionCount = BezierArrowPointCount;
        BezierArrow.SetPositions(points);
    }

    private void EndPointItem()
    {
        IsPointItem = false;
        IsDragCard = false;
        pointCard = null;
        BezierArrow.gameObject.SetActive(false);
    }

    private void CancelPointItem()
    {
        Drag_HandCard card = pointCard;
        EndPointItem();
        ImageManager.instance.SetCursor(CursorType.Normal);
        // The card's EntryParent is reactivated before the card goes back to its original place.
        card.EntryParent.gameObject.SetActive(true);
        card.BackToOrigin();
    }

    #endregion

    #region 存档相关

    public void Save(GameSave evt)
    {
        // When the file at evt.path is missing, nothing is written and only an error is logged.
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError("[CardManager][Save] 文件不存在：" + evt.path);
            return;
        }
        Class_CardManagerSave data = new Class_CardManagerSave();
        data.CannotPlayCard = CannotPlayCard;
        data.BackBagNum = BackBagNum;
        // Only each hand card's CardInfo is stored; the objects and positions are rebuilt on load.
        data.HandCards = HandCards.Select(c => c.thisCardInfo).ToList();
        data.DiscardCards = DiscardCards;

        // The key nameof(CardManager) must match the one Load reads.
        ES3.Save(nameof(CardManager), data, evt.path);
        Debug.Log("[Save] 手牌存档完成！");
    }

    public void Load(GameLoad evt)
    {
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError("[CardManager][Load] 文件不存在：" + evt.path);
            return;
        }
        Class_CardManagerSave data = ES3.Load<Class_CardManagerSave>(nameof(CardManager), evt.path);

        CannotPlayCard = data.CannotPlayCard;
        BackBagNum = data.BackBagNum;
        // A save without a discard list loads as an empty pile.
        DiscardCards = data.DiscardCards ?? new List<CardInfo>();
        // The current hand objects are destroyed, iterating over a copy, before the saved hand is
        // rebuilt.
        foreach (var card in HandCards.ToList())
        {
            card.Destroy();
        }
        // 读档恢复的手牌不触发抽牌效果
        if (data.HandCards != null)
        {
            foreach (var card in data.HandCards)
            {
                AddCard(card, -1, false);
            }
        }
        Debug.Log("[Load] 手牌数据读取完成！");
    }

    #endregion
}
