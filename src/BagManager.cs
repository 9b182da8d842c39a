/*
 * Keeps the bag for a round-based card game: ordinary cards sit in an ordered list whose positions
 * are written back into each card, and derivatives are kept only as counts per ID. A click on the
 * bag draws one random eligible card into the hand through CardManager, then keeps drawing at
 * short intervals while no card in the bag could pass the time-label limit. At each RoundBegin,
 * derivatives other than insect kinds are drawn automatically. Changes only mark the view dirty,
 * and LateUpdate redraws once per frame. The state is written and restored through ES3 on GameSave
 * and GameLoad.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common;
using DG.Tweening;
using FMODUnity;
using Manager;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using Random = UnityEngine.Random;

/// <summary>
/// 背包：袋中的卡牌和衍生物。点击背包随机抽一张牌进入手牌，回合开始时自动抽出衍生物
/// </summary>
public class BagManager : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Assigned in Awake with no duplicate check, so the BagManager that woke most recently is the
    /// one other code reaches.
    /// </summary>
    public static BagManager Instance;

    /// <summary>
    /// 自动抽出的衍生物，虫类衍生物留给玩家自己抽
    /// </summary>
    private const string AutoDrawDerivativeCondition = "Category,Is,Derivative&Type'IsNot'Insect&Type'IsNot'DisasterInsect";

    #region 数据

    /// <summary>
    /// 袋中的非衍生物卡牌，按顺序排列，卡牌的Index1就是它在这里的序号
    /// </summary>
    private List<CardInfo> bagCardInfos = new List<CardInfo>();
    /// <summary>
    /// 袋中的衍生物：ID -> 数量
    /// </summary>
    private Dictionary<string, int> derivatives = new Dictionary<string, int>();

    [Header("状态")]
    [Tooltip("在其他界面中，不能抽牌")]
    public bool IsInOtherUI;
    /// <summary>
    /// Saved and loaded with the bag, so a game loaded after a time explosion still refuses normal
    /// draws until the next RoundBegin.
    /// </summary>
    [Tooltip("本回合还能抽牌（时间爆炸后不能再抽）")]
    public bool _canDraw = true;
    /// <summary>
    /// 自动抽出、还没打出的衍生物；不为空时衍生物的打出数量攒着一起广播
    /// </summary>
    public List<CardInfo> nowWaitConsume = new List<CardInfo>();

    /// <summary>
    /// 袋中所有的卡牌：先是非衍生物，再是每种衍生物按数量重复；返回新的列表。
    /// 衍生物只记数量，这里给每种一份复制品，不会改到数据表中的卡牌
    /// </summary>
    public List<CardInfo> allCardsInBag
    {
        get
        {
            List<CardInfo> list = new List<CardInfo>(bagCardInfos);
            foreach (var derivative in derivatives)
            {
                // One card object is fetched per derivative ID and added derivative.Value times,
                // so counts {X:3} give three references to the same object. TakeOutCard only uses
                // its ID, so it does not matter which reference gets drawn.
                CardInfo card = DataManager.instance.GetCardByID(derivative.Key);
                for (int i = 0; i < derivative.Value; i++)
                {
                    list.Add(card);
                }
            }
            return list;
        }
    }

    /// <summary>
    /// 袋中衍生物的总数
    /// </summary>
    public int DerivativeNum
    {
        get { return derivatives.Values.Sum(); }
    }

    /// <summary>
    /// 现在能否点击抽牌：本回合没有时间爆炸、不在其他界面、袋中还有牌
    /// </summary>
    public bool CanDraw
    {
        get { return _canDraw && !IsInOtherUI && (bagCardInfos.Count > 0 || DerivativeNum > 0); }
    }

    #endregion

    #region 显示

    [Header("背包中的卡牌")]
    public Disp_Card Prefab_BagCard;
    public Transform Parent_BagCard;
    /// <summary>
    /// Display slots are reused across redraws: UpdateView only ever adds slots and hides the extra
    /// ones, so this list is as long as the largest entry count so far.
    /// </summary>
    public List<Disp_Card> BagCards = new List<Disp_Card>();
    [Tooltip("下一次抽牌时间爆炸的概率")]
    public TextMeshProUGUI TMP_ExplodePercent;

    /// <summary>
    /// A full redraw also recomputes the percentage, so LateUpdate clears both flags when
    /// isViewDirty is set; isPredictDirty on its own only rewrites the percentage text.
    /// </summary>
    private bool isViewDirty;
    private bool isPredictDirty;

    [Header("衍生物飞入背包")]
    public Disp_BagInDerivative Prefab_BagInDerivative;
    public Transform Parent_BagInDerivative;
    public Transform Pos_DerivativeFlyStart;
    /// <summary>
    /// Inactive fly-in effects wait here. GetDerivativeFromPool creates one only when the queue is
    /// empty, and ReturnDerivativeToPool puts it back after its animation.
    /// </summary>
    private Queue<Disp_BagInDerivative> derivativePool = new Queue<Disp_BagInDerivative>();

    [Header("背包动画")]
    public SkeletonGraphic skeletonGraphic;
    public StudioEventEmitter SFX_Click;
    public StudioEventEmitter SFX_Hover;
    public StudioEventEmitter SFX_DeflateClick;
    public ParticleSystem Particle_DeflateClick;
    public float DrawSpeed;
    [Tooltip("连续抽牌的间隔")]
    public float ContinueDrawInterval = 0.1f;

    private Tweener tweener_Scale;
    private Tweener tweener_Rotate;
    /// <summary>
    /// Set by OnRoundEnd so the pending ContinueDraw stops at its next call; a click that draws
    /// clears it again.
    /// </summary>
    private bool roundEnd;

    string Str_ThisRoundExplode;
    public LocalizedString LocalizedStr_ThisRoundExplode;

    #endregion

    #region 生命周期

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Str_ThisRoundExplode = LocalizedStr_ThisRoundExplode.GetLocalizedString();
        skeletonGraphic.Initialize(true);

        EventManager.AddListener<RoundBegin>(OnRoundBegin);
        EventManager.AddListener<RoundEnd>(OnRoundEnd);
        EventManager.AddListener<TimeExplode>(OnTimeExplode);
        EventManager.AddListener<TimeLabelSetEvent>(OnTimeLabelSet);
        EventManager.AddListener<PlayCard>(OnPlayCard);
        EventManager.AddListener<GameSave>(Save);
        EventManager.AddListener<GameLoad>(Load);
        // 新游戏：原初卡池放入背包（读档时由 Load 还原）
        if (!SaveManager._instance.NeedLoad)
            foreach (string id in DataManager.instance.OriginDeckData.OriginCardNames)
                AddCard(DataManager.instance.GetCardByID(id));
        SetUpdateViewDirty();
    }

    void OnDestroy()
    {
        EventManager.RemoveListener<RoundBegin>(OnRoundBegin);
        EventManager.RemoveListener<RoundEnd>(OnRoundEnd);
        EventManager.RemoveListener<TimeExplode>(OnTimeExplode);
        EventManager.RemoveListener<TimeLabelSetEvent>(OnTimeLabelSet);
        EventManager.RemoveListener<PlayCard>(OnPlayCard);
        EventManager.RemoveListener<GameSave>(Save);
        EventManager.RemoveListener<GameLoad>(Load);
    }

    /// <summary>
    /// 同一帧里的多次修改只刷新一次显示
    /// </summary>
    void LateUpdate()
    {
        if (isViewDirty)
        {
            isViewDirty = false;
            isPredictDirty = false;
            UpdateView();
        }
        else if (isPredictDirty)
        {
            isPredictDirty = false;
            UpdateExplodePercentView();
        }
    }

    #endregion

    #region 回合

    public void OnRoundBegin(RoundBegin evt)
    {
        roundEnd = false;
        _canDraw = true;
        // Switches track 0 to "Empty" with a 0.2 second mix, which replaces any deflate pose left
        // from a time explosion in the previous round.
        skeletonGraphic.AnimationState.SetAnimation(0, "Empty", false).MixDuration = 0.2f;
        RoundBeginAutoDrawDerivative();
        SetUpdateViewDirty();
    }

    public void OnRoundEnd(RoundEnd evt)
    {
        // roundEnd让连续抽牌在下一次时停下
        roundEnd = true;
        // Cancels the pending AutoDrawDerivative so that no derivative is drawn between rounds.
        StopDrawDerivative();
        // 没打出的衍生物不再等待，攒下的数量直接广播
        nowWaitConsume.Clear();
        BroadcastWaitDerivativeNum();
    }

    public void OnTimeExplode(TimeExplode evt)
    {
        _canDraw = false;
        SetUpdateViewDirty();
    }

    public void OnTimeLabelSet(TimeLabelSetEvent evt)
    {
        SetPredictDirty();
    }

    public void OnPlayCard(PlayCard evt)
    {
        // List.Remove returns false for cards that were not auto-drawn. Only playing the last
        // waiting derivative triggers the broadcast; ordinary cards never do.
        if (nowWaitConsume.Remove(evt.Card) && nowWaitConsume.Count == 0)
        {
            BroadcastWaitDerivativeNum();
        }
    }

    /// <summary>
    /// 自动打出衍生物期间GameFlowManager攒下的本回合衍生物数量，一次广播出去
    /// </summary>
    private void BroadcastWaitDerivativeNum()
    {
        int num = GameFlowManager.instance.ThisRoundDerivativeNum_WaitBroadcast;
        if (num <= 0)
        {
            return;
        }
        // The counter is zeroed before the broadcast, so the same amount is never sent twice.
        GameFlowManager.instance.ThisRoundDerivativeNum_WaitBroadcast = 0;
        OnThisRoundDerivativeNumChange evt = GlobalDataEvents.OnThisRoundDerivativeNumChange;
        evt.Value = num;
        EventManager.Broadcast(evt);
    }

    #endregion

    #region 卡牌增删

    /// <summary>
    /// 获得卡牌：衍生物记入数量，其他卡牌放到index处（-1放在最后），num为张数
    /// </summary>
    public void AddCard(CardInfo card, int num = 1, int index = -1)
    {
        // Category is compared with the enum member's name as a string. Derivatives are only
        // counted, so a derivative never gets a position in the ordered list.
        if (card.Category == CardCategory.Derivative.ToString())
        {
            AddDerivative(card.ID, num);
            if (GameManager.instance.EnableVFXDerivativeInBag)
            {
                Disp_BagInDerivative derivative = GetDerivativeFromPool();
                derivative.SetData(card.Name, card.ID, Pos_DerivativeFlyStart.position, transform.position, 0);
            }
        }
        else
        {
            for (int i = 0; i < num; i++)
            {
                // 多张时后面的是复制品，每张牌的数据各自独立
                CardInfo newCard = i == 0 ? card : card.DeepClone();
                // Any index past the end, including -1, appends. Otherwise each copy is inserted
                // at the same index. For example, num 3 at index 2 puts the original at 2, then
                // the first clone pushes it to 3, then the second clone pushes it to 4, so the
                // clones end up before the original.
                if (index < 0 || index > bagCardInfos.Count)
                {
                    bagCardInfos.Add(newCard);
                }
                else
                {
                    bagCardInfos.Insert(index, newCard);
                }
            }
            // Rewrites the positions after all the inserts, because every card behind the insert
            // point has shifted.
            ResetIndex();
        }

        // BagIn carries the card that was passed in and the total num, even when the later copies
        // are clones; ReturnCardsToBag sends no such event.
        BagIn evt = Events.BagIn;
        evt.card = card;
        evt.num = num;
        EventManager.Broadcast(evt);
        SetUpdateViewDirty();
    }

    /// <summary>
    /// 弃牌堆和手牌回到背包（不算获得卡牌，不广播BagIn）
    /// </summary>
    public void ReturnCardsToBag(List<CardInfo> cards)
    {
        // Cards are appended in the given order and kept as the same objects. A derivative adds
        // only its ID to the count, and its object is not kept.
        foreach (var card in cards)
        {
            if (card.Category == CardCategory.Derivative.ToString())
            {
                AddDerivative(card.ID, 1);
            }
            else
            {
                bagCardInfos.Add(card);
            }
        }
        ResetIndex();
        SetUpdateViewDirty();
    }

    public void DeleteBagCard(CardInfo card)
    {
        if (card.Category == CardCategory.Derivative.ToString())
        {
            RemoveDerivative(card.ID, 1);
        }
        else
        {
            bagCardInfos.Remove(card);
            ResetIndex();
        }
        SetUpdateViewDirty();
    }

    /// <summary>
    /// 删除背包中第index项：先是非衍生物逐张，再是每种衍生物一项；衍生物删除num个。
    /// 整项都被删掉时返回true
    /// </summary>
    public bool DeleteBagCard(int index, int num)
    {
        // Indexes follow the display order. With 4 ordinary cards and derivatives {A:2, B:5},
        // index 5 picks B through ElementAt(1). num 5 empties B and returns true; num 2 leaves 3
        // and returns false.
        SetUpdateViewDirty();
        if (index < bagCardInfos.Count)
        {
            bagCardInfos.RemoveAt(index);
            ResetIndex();
            return true;
        }

        string id = derivatives.Keys.ElementAt(index - bagCardInfos.Count);
        // Worked out before the removal, because RemoveDerivative deletes the key once the count
        // reaches zero.
        bool removeAll = derivatives[id] <= num;
        RemoveDerivative(id, num);
        return removeAll;
    }

    private void AddDerivative(string id, int num)
    {
        if (derivatives.ContainsKey(id))
        {
            derivatives[id] += num;
        }
        else
        {
            derivatives.Add(id, num);
        }
    }

    private void RemoveDerivative(string id, int num)
    {
        // A count at or below zero removes the key, so DerivativeNum, UpdateView and DeleteBagCard
        // never see empty entries.
        derivatives[id] -= num;
        if (derivatives[id] <= 0)
        {
            derivatives.Remove(id);
        }
    }

    private void ResetIndex()
    {
        for (int i = 0; i < bagCardInfos.Count; i++)
        {
            // Every card's position is rewritten after any insert or removal, since all the cards
            // behind the change have moved.
            bagCardInfos[i].SetPos(CardPos.Bag, i);
        }
    }

    #endregion

    #region 抽牌

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only the time-explosion block gets this feedback. With the bag empty or another UI open,
        // DrawCard below returns false and the click does nothing.
        if (_canDraw == false)
        {
            Message.instance.AddMessage(Str_ThisRoundExplode, true);

            skeletonGraphic.AnimationState.SetAnimation(0, "Deflate_Click", false);

            Particle_DeflateClick.Play();

            SFX_DeflateClick.Play();
            return;
        }

        if (DrawCard(false, ""))
        {
            SFX_Click.Play();
            PlayDrawAnimation();
            // Invoke finds the method by its name string, so renaming ContinueDraw or
            // AutoDrawDerivative means changing these strings too.
            roundEnd = false;
            // 抽到牌后只要下一张不可能时间爆炸就继续抽
            Invoke("ContinueDraw", ContinueDrawInterval);
        }
    }

    /// <summary>
    /// 每隔ContinueDrawInterval抽一张，直到有时间爆炸的可能、回合结束或背包抽空
    /// </summary>
    private void ContinueDraw()
    {
        // Checks the whole bag, not the buff-filtered set that is shown as a percentage, so one
        // card that could pass the limit stops the chain. For example, limit 10, round total 8 and
        // a card labelled 3 give a nonzero percent. A failed DrawCard also ends the chain.
        if (GetTimeExplodePercent(false) == 0 && roundEnd == false && allCardsInBag.Count > 0)
        {
            if (DrawCard(false, ""))
            {
                PlayDrawAnimation();
                Invoke("ContinueDraw", ContinueDrawInterval);
            }
        }
    }

    /// <summary>
    /// 从背包抽一张符合condition的牌进入手牌。isAutoDerivative为true时是自动抽衍生物：
    /// 不受时间爆炸和其他界面限制，也不受下次抽牌的条件影响。抽到返回true
    /// </summary>
    public bool DrawCard(bool isAutoDerivative, string condition)
    {
        // Automatic derivative draws skip CanDraw, so they still happen after a time explosion or
        // while another UI is open.
        if (!isAutoDerivative && !CanDraw)
        {
            return false;
        }

        List<CardInfo> cards = GetDrawCards(isAutoDerivative, condition);
        if (cards.Count == 0)
        {
            return false;
        }

        int index;
        // Seeded draws go through CommonFunc; UnityEngine.Random.Range with ints excludes its max,
        // so that path picks from 0 to Count-1.
        if (GameManager.instance.isDrawDependOnSeed)
        {
            index = CommonFunc.RandomInt(0, cards.Count - 1);
        }
        else
        {
            index = Random.Range(0, cards.Count);
        }
        // A drawn derivative is a new card from DataManager, while an ordinary card leaves the bag
        // as the same object.
        CardInfo card = TakeOutCard(cards[index]);

        // 下次抽牌的条件和峰值按次数消耗
        if (!isAutoDerivative && BuffManager.instance != null)
        {
            // Used up after the card is chosen, so this draw was filtered by them. A condition is
            // used up even if no card matched it.
            if (BuffManager.instance.NextDrawCondition.Item2 > 0)
            {
                BuffManager.instance.SubstractDrawCondition();
            }
            if (BuffManager.instance.NextDrawPeak.Item3 > 0)
            {
                BuffManager.instance.SubstractDrawPeak();
            }
        }

        if (isAutoDerivative)
        {
            // Kept so that OnPlayCard can tell when every auto-drawn derivative has been played.
            nowWaitConsume.Add(card);
        }
        CardManager.Instance.AddCard(card, -1, true);

        bool isCombo = isAutoDerivative && GameManager.instance.isDerivativeCombo;
        if (isCombo)
        {
            DerivativeCombo.instance.HandleDraw(card, 1);
        }

        // 先广播抽牌（此时时间刻度还没加上），再加上这张牌的时间刻度
        DrawCard drawEvt = Events.DrawCard;
        drawEvt.Card = card;
        drawEvt.isDerivativeCombo = isCombo;
        EventManager.Broadcast(drawEvt);

        // A card with a time label of zero sends no TimeLabelChangeEvent.
        if (card.TimeLabel != 0)
        {
            TimeLabelChangeEvent timeEvt = Events.TimeLabelChangeEvent;
            timeEvt.Source = card.Name;
            timeEvt.ChangeValue = card.TimeLabel;
            EventManager.Broadcast(timeEvt);
        }

        // 抽牌buff在这次抽牌的广播之后按次数消耗，每次抽牌都在buff之下
        if (!isAutoDerivative && BuffManager.instance != null && BuffManager.instance.DrawBuffs.Count > 0)
        {
            BuffManager.instance.SubstractDrawCount();
        }

        SetUpdateViewDirty();
        return true;
    }

    /// <summary>
    /// 可以抽到的牌：符合condition；普通抽牌还要符合BuffManager中下次抽牌的条件和峰值
    /// （没有符合条件的牌时条件不生效，峰值按时间刻度）
    /// </summary>
    private List<CardInfo> GetDrawCards(bool isAutoDerivative, string condition)
    {
        // allCardsInBag builds a new list each time, so filtering here never changes the bag
        // itself.
        List<CardInfo> cards = allCardsInBag;
        if (!string.IsNullOrEmpty(condition))
        {
            cards = cards.Where(c => EffectHandle.CheckCardConditions(c, condition)).ToList();
        }

        if (!isAutoDerivative && BuffManager.instance != null && cards.Count > 0)
        {
            var nextCondition = BuffManager.instance.NextDrawCondition;
            // A next-draw condition that no remaining card meets is skipped for this draw instead
            // of leaving nothing to choose.
            if (nextCondition.Item2 > 0 && !string.IsNullOrEmpty(nextCondition.Item1))
            {
                List<CardInfo> conditionCards = cards.Where(c => EffectHandle.CheckCardConditions(c, nextCondition.Item1)).ToList();
                if (conditionCards.Count > 0)
                {
                    cards = conditionCards;
                }
            }

            // 峰值：在符合条件的牌中只抽时间刻度最大（或最小）的
            var nextPeak = BuffManager.instance.NextDrawPeak;
            if (nextPeak.Item3 > 0)
            {
                if (!string.IsNullOrEmpty(nextPeak.Item1))
                {
                    List<CardInfo> conditionCards = cards.Where(c => EffectHandle.CheckCardConditions(c, nextPeak.Item1)).ToList();
                    if (conditionCards.Count > 0)
                    {
                        cards = conditionCards;
                    }
                }
                // Item2 true keeps the largest time label and false the smallest: labels {1,3,3,2}
                // leave the two 3s, or only the 1. This is applied after the peak's own condition
                // filter.
                int peak = nextPeak.Item2 ? cards.Max(c => c.TimeLabel) : cards.Min(c => c.TimeLabel);
                cards = cards.Where(c => c.TimeLabel == peak).ToList();
            }
        }
        return cards;
    }

    /// <summary>
    /// 把抽到的牌从背包中取出：衍生物数量减一并生成一张新的，其他卡牌直接移出
    /// </summary>
    private CardInfo TakeOutCard(CardInfo card)
    {
        // The count is lowered by one and a new card is made from the ID, since derivatives have
        // no stored objects.
        if (card.Category == CardCategory.Derivative.ToString())
        {
            RemoveDerivative(card.ID, 1);
            return DataManager.instance.GetCardByID(card.ID);
        }
        bagCardInfos.Remove(card);
        ResetIndex();
        return card;
    }

    /// <summary>
    /// 下一次抽牌时间爆炸的概率（百分比，有可能就至少为1）。
    /// isPredict为true时按下一次抽牌的条件和峰值预测，false时按背包中全部卡牌
    /// </summary>
    public int GetTimeExplodePercent(bool isPredict)
    {
        List<CardInfo> cards = isPredict ? GetDrawCards(false, "") : allCardsInBag;
        if (cards.Count == 0)
        {
            return 0;
        }
        int limit = GameFlowManager.instance.TimeLabelLimit + GameFlowManager.instance.TempTimeLabelLimit;
        int nowTimeLabel = GameFlowManager.instance.NowRoundTimeLabel;
        // A card explodes when its label plus this round's total is greater than the limit;
        // reaching the limit exactly is fine. Limit 10, total 7 and labels {2,3,4,5} give 2
        // exploding cards, so (200+3)/4 = 50. With 1 of 3, (100+2)/3 = 34.
        int explodeNum = cards.Count(c => c.TimeLabel + nowTimeLabel > limit);
        // 向上取整，只要有可能爆炸就不为0
        return (explodeNum * 100 + cards.Count - 1) / cards.Count;
    }

    #endregion

    #region 衍生物

    /// <summary>
    /// 回合开始后依次自动抽出袋中的衍生物
    /// </summary>
    public void RoundBeginAutoDrawDerivative()
    {
        CancelInvoke("AutoDrawDerivative");
        // CancelInvoke comes first, so a second RoundBegin before the first draw does not start a
        // parallel chain.
        Invoke("AutoDrawDerivative", CardManager.Instance.NowAutoIntervalTime / 3);
    }

    public void StopDrawDerivative()
    {
        CancelInvoke("AutoDrawDerivative");
    }

    /// <summary>
    /// 以自动打出间隔的三分之一抽一个衍生物；手中衍生物达到设置的上限时等它们打出，
    /// 抽不到（只剩虫类衍生物）时停止
    /// </summary>
    private void AutoDrawDerivative()
    {
        // With no derivatives left, the chain ends without rescheduling; the next RoundBegin
        // starts it again.
        if (DerivativeNum <= 0)
        {
            return;
        }
        // Counts hand cards marked AutoPlay. At or above DerivativeMaxPlayNum nothing is drawn,
        // but the call still reschedules itself, and keeps checking until played cards make room.
        if (CardManager.Instance.HandCards.Count(c => c.thisCardInfo.AutoPlay) < GameManager.instance.DerivativeMaxPlayNum)
        {
            // A failed draw returns without rescheduling, so nothing more is drawn automatically
            // this round.
            if (!DrawCard(true, AutoDrawDerivativeCondition))
            {
                return;
            }
            PlayDrawAnimation();
        }
        Invoke("AutoDrawDerivative", CardManager.Instance.NowAutoIntervalTime / 3);
    }

    private Disp_BagInDerivative GetDerivativeFromPool()
    {
        if (derivativePool.Count == 0)
        {
            // The pool grows by one only when it is empty.
            derivativePool.Enqueue(Instantiate(Prefab_BagInDerivative, Parent_BagInDerivative));
        }
        Disp_BagInDerivative derivative = derivativePool.Dequeue();
        derivative.gameObject.SetActive(true);
        return derivative;
    }

    /// <summary>
    /// 衍生物飞入背包的动画结束后放回对象池
    /// </summary>
    public void ReturnDerivativeToPool(Disp_BagInDerivative derivative)
    {
        derivative.gameObject.SetActive(false);
        derivativePool.Enqueue(derivative);
    }

    #endregion

    #region 显示

    public void SetUpdateViewDirty()
    {
        isViewDirty = true;
    }

    /// <summary>
    /// 下次抽牌的条件变了，重新计算时间爆炸的概率
    /// </summary>
    public void SetPredictDirty()
    {
        isPredictDirty = true;
    }

    /// <summary>
    /// 背包中的卡牌逐项显示（非衍生物逐张，每种衍生物一项），并更新时间爆炸的概率
    /// </summary>
    private void UpdateView()
    {
        // Ordinary cards come first, then derivatives in derivatives.Keys order, the same order
        // DeleteBagCard(int, int) uses to turn an index into an entry.
        List<CardInfo> entries = new List<CardInfo>(bagCardInfos);
        foreach (var id in derivatives.Keys)
        {
            entries.Add(DataManager.instance.GetCardByID(id, false));
        }

        while (BagCards.Count < entries.Count)
        {
            BagCards.Add(Instantiate(Prefab_BagCard, Parent_BagCard));
        }
        for (int i = 0; i < BagCards.Count; i++)
        {
            bool isActive = i < entries.Count;
            BagCards[i].gameObject.SetActive(isActive);
            if (isActive)
            {
                BagCards[i].UpdateView(entries[i]);
            }
        }
        UpdateExplodePercentView();
    }

    /// <summary>
    /// 刷新背包中第index张卡牌的显示
    /// </summary>
    public void UpdateIndexView(int index)
    {
        // 没放进背包的卡牌位置默认也是Bag，序号不在背包范围内时忽略
        if (index >= 0 && index < bagCardInfos.Count && index < BagCards.Count)
        {
            BagCards[index].UpdateView(bagCardInfos[index]);
        }
    }

    private void UpdateExplodePercentView()
    {
        // Uses the predicted, buff-filtered draw set, unlike ContinueDraw, which checks the whole
        // bag.
        TMP_ExplodePercent.gameObject.SetActive(GameManager.instance.isExplosionChanceDisplay);
        TMP_ExplodePercent.text = GetTimeExplodePercent(true) + "%";
    }

    private void PlayDrawAnimation()
    {
        skeletonGraphic.timeScale = DrawSpeed;
        skeletonGraphic.AnimationState.SetAnimation(0, "Draw", false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SFX_Hover.Play();

        // 抽不了牌时播放瘪下去的动画
        if (CanDraw == false)
        {
            skeletonGraphic.AnimationState.SetAnimation(0, "Deflate_In", false);
            return;
        }

        skeletonGraphic.timeScale = 2f;
        skeletonGraphic.AnimationState.SetAnimation(0, "IN", false);
        // Both tweens are created together, so checking tweener_Scale is enough to know whether
        // both should be killed before new ones start.
        if (tweener_Scale != null && tweener_Scale.IsActive())
        {
            tweener_Scale.Kill();
            tweener_Rotate.Kill();
        }
        tweener_Scale = transform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.4f).SetEase(Ease.OutCubic);
        tweener_Rotate = transform.DORotate(new Vector3(0, 0, -6), 0.4f).SetEase(Ease.OutCubic);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (CanDraw == false)
        {
            skeletonGraphic.AnimationState.SetAnimation(0, "Deflate_Out", false);
            return;
        }

        skeletonGraphic.timeScale = 2f;
        skeletonGraphic.AnimationState.SetAnimation(0, "OUT", false);
        if (tweener_Scale != null && tweener_Scale.IsActive())
        {
            tweener_Scale.Kill();
            tweener_Rotate.Kill();
        }
        tweener_Scale = transform.DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetEase(Ease.OutCubic);
        tweener_Rotate = transform.DORotate(new Vector3(0, 0, 0), 0.4f).SetEase(Ease.OutCubic);
    }

    /// <summary>
    /// 测试输出用：背包内容
    /// </summary>
    public string GetBagCardsString()
    {
        StringBuilder sb = new StringBuilder();
        foreach (var card in bagCardInfos)
        {
            sb.Append($"{card.Name}   ");
        }
        foreach (var derivative in derivatives)
        {
            sb.Append($"{DataManager.instance.GetCardByID(derivative.Key, false).Name}x{derivative.Value}   ");
        }
        return sb.ToString();
    }

    #endregion

    #region 存档相关

    public void Save(GameSave evt)
    {
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError("[BagManager][Save] 文件不存在：" + evt.path);
            return;
        }
        Class_BagManagerSave data = new Class_BagManagerSave();
        // The live list and dictionary are handed to the save data as they are, not copied.
        data.BagCardInfos = bagCardInfos;
        data.Derivatives = derivatives;
        data.IsInOtherUI = IsInOtherUI;
        data._canDraw = _canDraw;

        ES3.Save(nameof(BagManager), data, evt.path);
        Debug.Log("[Save] 背包存档完成！");
    }

    public void Load(GameLoad evt)
    {
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError("[BagManager][Load] 文件不存在：" + evt.path);
            return;
        }
        Class_BagManagerSave data = ES3.Load<Class_BagManagerSave>(nameof(BagManager), evt.path);

        // A missing list or dictionary in the save becomes empty, so later code never meets null.
        bagCardInfos = data.BagCardInfos ?? new List<CardInfo>();
        derivatives = data.Derivatives ?? new Dictionary<string, int>();
        IsInOtherUI = data.IsInOtherUI;
        _canDraw = data._canDraw;
        // Derivatives that were waiting belonged to the state before loading; ResetIndex then
        // restores every card's bag position.
        nowWaitConsume.Clear();
        ResetIndex();
        SetUpdateViewDirty();
        Debug.Log("[Load] 背包数据读取完成！");
    }

    #endregion
}
