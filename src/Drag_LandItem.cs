/*
 * Handles one card item placed on a land tile. It binds the item's CardInfo to a parent Land and
 * draws its picture, growth bar and counter badge. The player can drag it to another land, swap it
 * with another item, drop it on the trash can or send it to the bag. Global events from
 * EventManager are forwarded into per-item Action hooks, which AddListeners fills from the card's
 * effect triggers; those hooks call ExecuteEffect, which passes each matching result to
 * EffectHandleOptimized. Grow turns each full GrowPeriod into a harvest handed to LandManager, and
 * Harvest pays income until the per-round cap is reached. Land buffs are applied to this card and
 * recorded so they can be undone, and the card's own Buff effects are pushed onto lands in range;
 * both are removed at pick-up and reapplied by SetData after a drop.
 */
using System;
using UnityEngine;
using DG.Tweening;
using MoreMountains.Tools;
using System.Collections.Generic;
using TMPro;
using FMODUnity;
using UnityEngine.UI;
using Common;
using Manager;
using MoreMountains.Feedbacks;
using System.Collections;
using System.Text.RegularExpressions;


/// <summary>
/// isDestroyed, _watchType, _watchValue, AddWatchListener and RemoveWatchListener are not declared
/// in this class, so they come from Watcher; ExecuteWatch and ExecuteAroundHarvest override its
/// hooks.
/// </summary>
public class Drag_LandItem : Watcher //放置物品
{
    /// <summary>
    /// Grid position used by effect conditions, harvest events and buff ranges; it is read from the
    /// parent land each time, so it follows the item after SetData moves it.
    /// </summary>
    public Vector2Int Coordinate
    {
        get
        {
            // An item with no parent land reports the fixed value (100, 100) instead of
            // dereferencing a missing land.
            if (!ParentLand)
            {
                return new Vector2Int(100, 100);
            }
            return ParentLand.Coordinate;
        }
    }
    public CardInfo thisCardInfo;
    public Land ParentLand;
    public Canvas Canvas;
    public Transform MoneyPos;
    public BoxCollider2D Collider;
    /// <summary>
    /// World-space gap between the item and the mouse, captured at pick-up and added on every drag
    /// frame so the grab point stays under the cursor.
    /// </summary>
    Vector3 _offset;
    #region Buff
    /// <summary>
    /// BuffApplyString holds each (value name, amount) pair applied from the parent land's buffs;
    /// RemoveAlLandlEffect replays them with negated amounts, so every addition made by
    /// ChangeBuffEffect must be recorded here to be undone.
    /// </summary>
    [Header("Buff")]
    public List<(string, string)> BuffApplyString = new List<(string, string)>();
    /// <summary>
    /// Buffs this card projects onto other lands, built from its Buff effects in AddListeners and
    /// pushed out or withdrawn by CreateBuffToRange and DeleteBuffFromRange.
    /// </summary>
    public List<BuffInfo> BuffInfos = new List<BuffInfo>();
    #endregion

    #region FastDicardAndSell
    [Header("FastDiscard")]
    public GameObject Page_FastDiscard;
    public FastDiscardAndSell Script_FastDiscardAndSell;
    #endregion


    #region Detail
    public GameObject Trail;
    [Header("Detail")]
    public Disp_LandItem_DetailPage DetailPage;
    #endregion


    #region Plant
    [Header("Plant Info")]
    public GameObject PlantInfo;
    public TextMeshProUGUI TMP_PlantInfo_Growth;
    public TextMeshProUGUI TMP_PlantInfo_HarvestIncome;
    public GameObject GO_HarvestNumMax;
    public TextMeshProUGUI TMP_HarvestNumMax;
    public TextMeshProUGUI TMP_HarvestRemain;

    [Header("Outside")]
    public Slider Slider_Growth;
    public TextMeshProUGUI TMP_GrowthSlider;
    public MMProgressBar DisplayBar_Growth;
    public List<RectTransform> Slider_Growth_Marks;
    public Image Picture;
    public GameObject PlantLock;
    public GameObject PlantGrowthUp;
    public GameObject Lock;
    public SpriteRenderer Picture_Sprite;
    public Material Mat_NormalSprite;
    public Material Mat_GreySprite;

    public TextMeshProUGUI TMP_CountBack;
    public Disp_TMP_Pop TMPPop_CountBack;
    public GameObject CountBack;
    RectTransform CountBack_Rect;
    /// <summary>
    /// Income accumulated from harvests and effect results since the last frame; Update shows it as
    /// one floating number, and Destroy flushes it before the object goes away.
    /// </summary>
    int FloatTextWaitNum;
    private Vector3 _originPos;
    public RectTransform Shadow;
    /// <summary>
    /// Last growth value seen by Grow; together with _oldGrowPeriod it decides whether the grow
    /// animation, sound and dirty-marking should run at all.
    /// </summary>
    int _oldGrowth;
    /// <summary>
    /// Seeded in PlaceSetData so the first Grow call compares against the placed card's period.
    /// </summary>
    int _oldGrowPeriod;
    public TextMeshProUGUI TMP_TestInfo;
    Animator _ani;
    #endregion


    /// <summary>
    /// Harvests taken this round, compared with LandManager.RoundMaxHarvestCount; it is pushed one
    /// past the cap when the cap is reached and reset by HandleRoundBegin, PlaceSetData and
    /// HandleTransfer.
    /// </summary>
    int RoundHarvestCount = 0;

    public bool isDrag = false;
    /// <summary>
    /// True once the round cap is hit; Grow returns early and ExecuteEffect skips Self,Growth
    /// results until HandleRoundBegin clears it.
    /// </summary>
    public bool harvestCounterReachMax;
    bool isMouseEnter = false;
    /// <summary>
    /// Set while the right-click discard page is open or a discard flight is running; it blocks
    /// hover in OnMouseEnter and dragging through CanInteract.
    /// </summary>
    bool isFastDiscardOrSell = false;
    bool isThorn = false;
    /// <summary>
    /// UpdateView only marks the detail page stale here; the rebuild happens on the next
    /// OnMouseEnter, with needUpdateEntry passed through to it.
    /// </summary>
    bool needUpdateDetail = false;
    bool needUpdateEntry = false;
    /// <summary>
    /// Keeps AddListeners from building BuffInfos more than once; HandleTransfer resets it together
    /// with clearing the list.
    /// </summary>
    bool hasCreateBuffInfo = false;
    /// <summary>
    /// Guards HighLight so the 1.05 scale is applied once per hover; OnMouseExit and Grow clear it.
    /// </summary>
    bool isIn = false;
    Sequence seq;
    #region Action
    /// <summary>
    /// Per-item hooks. The Handle* methods forward global events into them, and AddListeners
    /// subscribes the matching On*Handler only for triggers that appear in the card's effects, so a
    /// card without a given trigger leaves its hook null.
    /// </summary>
    public Action OnRoundEnd;
    public Action OnRoundBegin;
    public Action OnTimeExplode;
    public Action OnTimeSafe;
    public Action OnPlace;
    public Action OnDestroyed;
    public Action OnGrow;
    public Action OnHarvest;
    public Action OnYearBegin;
    public Action OnYearEnd;
    #endregion

    /// <summary>
    /// Repeat count for RoundEnd effects, computed when the round end is queued and read later when
    /// LandManager runs the queued OnRoundEndHandler.
    /// </summary>
    int nowRoundEndTimes;

    #region VFX
    [Header("VFX")]
    public ParticleSystem VFX_Place;
    public ParticleSystem VFX_Grow;
    public ParticleSystem VFX_Harvest;
    public ParticleSystem VFX_PickUp;
    public ParticleSystem VFX_Smoke;

    public Display_FloatText Disp_FloatText;
    /// <summary>
    /// Cached emission module of VFX_Harvest so Display_Harvest can set its burst size per harvest.
    /// </summary>
    ParticleSystem.EmissionModule emission;

    /// <summary>
    /// isOtherAni is true while a place, grow, harvest, pick-up or fall animation plays and blocks
    /// hover, right-click and the Scale animation; isGrowOrHarvest additionally blocks dragging
    /// through CanInteract.
    /// </summary>
    bool isOtherAni = false;
    bool isGrowOrHarvest = false;
    #endregion

    /// <summary>
    /// Subscribes to the six global events as soon as the object exists; the forwarding handlers do
    /// nothing useful until AddListeners fills the per-item hooks, and OnDestroy removes the same
    /// six subscriptions.
    /// </summary>
    void Awake()
    {
        _ani = GetComponent<Animator>();
        EventManager.AddListener<RoundEnd>(HandleRoundEnd);
        EventManager.AddListener<RoundBegin>(HandleRoundBegin);
        EventManager.AddListener<TimeExplode>(HandleTimeExplode);
        EventManager.AddListener<YearBegin>(HandleYearBegin);
        EventManager.AddListener<YearEnd>(HandleYearEnd);
        EventManager.AddListener<TimeSafe>(HandleTimeSafe);
        // The module is fetched before any harvest so Display_Harvest can reconfigure the burst
        // without looking it up again.
        emission = VFX_Harvest.emission;

        CountBack_Rect = CountBack.GetComponent<RectTransform>();
    }
    /// <summary>
    /// Called directly by Destroy, Delete and DiscardMove as well as by Unity, so the global events
    /// stop reaching the item as soon as removal begins, even when the object lives on during an
    /// animation.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.RemoveListener<RoundEnd>(HandleRoundEnd);
        EventManager.RemoveListener<RoundBegin>(HandleRoundBegin);
        EventManager.RemoveListener<TimeExplode>(HandleTimeExplode);
        EventManager.RemoveListener<YearBegin>(HandleYearBegin);
        EventManager.RemoveListener<YearEnd>(HandleYearEnd);
        EventManager.RemoveListener<TimeSafe>(HandleTimeSafe);
    }

    /// <summary>
    /// Full removal of an item; cards flagged CannotDestroy return at once and keep everything.
    /// Otherwise the pending float text is flushed, buffs are stripped, the card's Destroy effects
    /// fire, DestroyItem is broadcast and the global events are unsubscribed. OnDestroyed is
    /// invoked before OnDestroy so Destroy effects still run.
    /// </summary>
    public void Destroy() //只有UI视为正式销毁
    {
        if (thisCardInfo.CannotDestroy)
        {
            return;
        }
        Disp_FloatText.UpdateText(FloatTextWaitNum, false, false);

        ClearBuff();
        OnDestroyed?.Invoke();

        DestroyItem eventDestroy = Events.DestroyItem;
        eventDestroy.card = thisCardInfo;
        EventManager.Broadcast(eventDestroy);

        OnDestroy();

        // Disaster-27 plays the moon sprite list through Display_KeyAni, and PlayAnimation
        // destroys the object after the last frame; every other card is destroyed immediately.
        if (thisCardInfo.ID == "Disaster-27")//月亮
        {
            Display_KeyAni(LandManager.instance.SpriteList_Moon);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Removes the item without clearing buffs, firing Destroy effects or broadcasting DestroyItem;
    /// it only unsubscribes and destroys the object.
    /// </summary>
    public void Delete()
    {
        OnDestroy();
        Destroy(gameObject);
    }
    /// <summary>
    /// First placement of a card on a land. It resets growth and the harvest cap, binds the item to
    /// the land and positions it, and refreshes view and detail page with isPlace true so a new
    /// picture does not trigger HandleTransfer. Then it subscribes the effect hooks, optionally
    /// fires Place effects, applies the land's buffs and projects this card's buffs. AddListeners
    /// must run before CreateBuffToRange, because AddListeners builds BuffInfos.
    /// </summary>
    public void PlaceSetData(Land parent, Vector2 pos, CardInfo card, bool needInvoke = true)
    {
        RecordManager.instance.AddEncounterItem(card.ID);
        thisCardInfo = card;
        isFastDiscardOrSell = false;
        thisCardInfo.Growth = 0;

        ParentLand = parent;

        ParentLand.SetItem(this);
        transform.parent = parent.transform;
        transform.localPosition = new Vector3(pos.x, pos.y, -0.1f);
        Script_FastDiscardAndSell.SetData(card, true);
        UpdateView(true, true);

        DetailPage.UpdateView(thisCardInfo, true);
        if (thisCardInfo.ID == "Disaster-27")
        {
            // Disaster-27 gets a fresh default sprite material here, the same one Display_KeyAni
            // sets before its frame animation.
            Picture_Sprite.material = new Material(Shader.Find("Sprites/Default"));
        }

        transform.rotation = Quaternion.identity;
        _originPos = transform.localPosition;
        _oldGrowPeriod = thisCardInfo.GrowPeriod;

        RoundHarvestCount = 0;
        harvestCounterReachMax = false;
        thisCardInfo.harvestMax = false;
        GO_HarvestNumMax.SetActive(false);

        Display_Land();

        AddListeners();
        // Callers pass false to place the card without running its Place effects; the subscription
        // itself still happens in AddListeners.
        if (needInvoke)
        {
            OnPlace?.Invoke();
        }
        ApplyAllLandEffect();
        CreateBuffToRange();

    }

    /// <summary>
    /// Drops every subscriber from all ten per-item hooks, including OnHarvestHandler, and removes
    /// the watch subscriptions; the item reacts to nothing again until AddListeners runs.
    /// </summary>
    public void ClearListeners()
    {
        Debug.Log(thisCardInfo.Name + " 监听取消");

        OnRoundEnd = null;
        OnRoundBegin = null;
        OnTimeExplode = null;
        OnTimeSafe = null;
        OnPlace = null;
        OnDestroyed = null;
        OnGrow = null;
        OnHarvest = null;
        OnYearBegin = null;
        OnYearEnd = null;

        RemoveWatchListener();
    }

    /// <summary>
    /// Subscribes one handler per effect trigger found on the card. ExecuteEffect already loops
    /// over every effect with a given trigger, so subscribing the same handler twice would double
    /// each run; the invocation-list checks keep a trigger that appears in several effects to a
    /// single subscription.
    /// </summary>
    public void AddListeners()
    {
        if (thisCardInfo.Type == "Plant")
        {
            OnHarvest += OnHarvestHandler;
        }

        for (int i = 0; i < thisCardInfo.EffectInfo.Count; i++)
        {
            switch (thisCardInfo.EffectInfo[i].Trigger)
            {
                case "RoundEnd":
                    // The null test comes first because GetInvocationList cannot be called on an
                    // empty hook; ContainsMethod then checks whether OnRoundEndHandler is already
                    // in the list.
                    if (OnRoundEnd == null || !OnRoundEnd.GetInvocationList().ContainsMethod(OnRoundEndHandler))
                    {
                        OnRoundEnd += OnRoundEndHandler;
                    }
                    break;
                case "RoundBegin":
                    if (OnRoundBegin == null || !OnRoundBegin.GetInvocationList().ContainsMethod(OnRoundBeginHandler))
                    {
                        OnRoundBegin += OnRoundBeginHandler;
                    }
                    break;
                case "TimeExplode":
                    if (OnTimeExplode == null || !OnTimeExplode.GetInvocationList().ContainsMethod(OnTimeExplodeHandler))
                    {
                        OnTimeExplode += OnTimeExplodeHandler;
                    }
                    break;
                case "TimeSafe":
                    if (OnTimeSafe == null || !OnTimeSafe.GetInvocationList().ContainsMethod(OnTimeSafeHandler))
                    {
                        OnTimeSafe += OnTimeSafeHandler;
                    }
                    break;
                case "Place":
                    if (OnPlace == null || !OnPlace.GetInvocationList().ContainsMethod(OnPlaceHandler))
                    {
                        OnPlace += OnPlaceHandler;
                    }
                    break;
                case "Destroy":
                    if (OnDestroyed == null || !OnDestroyed.GetInvocationList().ContainsMethod(OnDestroyedHandler))
                    {
                        OnDestroyed += OnDestroyedHandler;
                    }
                    break;
                case "Grow":
                    if (OnGrow == null || !OnGrow.GetInvocationList().ContainsMethod(OnGrowHandler))
                    {
                        OnGrow += OnGrowHandler;
                    }
                    break;
                case "YearBegin":
                    if (OnYearBegin == null || !OnYearBegin.GetInvocationList().ContainsMethod(OnYearBeginHandler))
                    {
                        OnYearBegin += OnYearBeginHandler;
                    }
                    break;
                case "YearEnd":
                    if (OnYearEnd == null || !OnYearEnd.GetInvocationList().ContainsMethod(OnYearEndHandler))
                    {
                        OnYearEnd += OnYearEndHandler;
                    }
                    break;
                case "Buff":

                    // Buff entries are not event triggers: each behaviour becomes a BuffInfo,
                    // built only on the first call until HandleTransfer resets hasCreateBuffInfo.
                    if (!hasCreateBuffInfo)
                    {
                        foreach (BehaviourInfo behaviour in thisCardInfo.EffectInfo[i].Behaviours)
                        {
                            BuffInfo newBuff = new BuffInfo(behaviour);
                            BuffInfos.Add(newBuff);
                        }
                        hasCreateBuffInfo = true;
                    }

                    break;
                default:
                    // Any other trigger containing Watch must have the form Watch(type,value); for
                    // example Watch(A,B) adds A to _watchType and B to _watchValue and registers
                    // the watch listener. A Watch trigger that does not match the pattern throws.
                    if (thisCardInfo.EffectInfo[i].Trigger.Contains("Watch"))
                    {
                        string pattern = @"Watch\((.*?),(.*?)\)";
                        Match match = Regex.Match(thisCardInfo.EffectInfo[i].Trigger, pattern);
                        if (match.Success)
                        {
                            string type1 = match.Groups[1].Value;
                            string value = match.Groups[2].Value;
                            _watchType.Add(type1);
                            _watchValue.Add(value);
                            AddWatchListener();
                        }
                        else
                        {
                            throw new Exception("Watch字符串 " + thisCardInfo.EffectInfo[i].Trigger + " 不合规！");
                        }
                    }
                    break;

            }
        }
    }
    /// <summary>
    /// Moves an already placed item to a land, including back to its own after a cancelled drag.
    /// Growth, harvest counts and listeners are kept; only the binding, transform, view and buffs
    /// are redone. UpdateView is called without isPlace, so a changed picture also runs
    /// HandleTransfer.
    /// </summary>
    public void SetData(Land parent, Vector2 pos, CardInfo card)
    {
        // The old land is unbound only if it still points at this item. During a swap the other
        // item's SetData runs first and has already rebound that land, so unbinding would clear
        // the other item.
        if (this == ParentLand.thisItem)
        {
            ParentLand.SetItem(null);
        }
        ParentLand = parent;
        ParentLand.SetItem(this);
        transform.parent = parent.transform;
        transform.localPosition = new Vector3(pos.x, pos.y, -1f);
        // The fixed 2.5 scale also undoes the 1.05 hover enlargement from HighLight.
        transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
        thisCardInfo = card;
        Script_FastDiscardAndSell.SetData(card, true);
        UpdateView(true);

        transform.rotation = Quaternion.identity;
        _originPos = transform.localPosition;

        Display_Land();
        // Buffs are reapplied from the new land and re-projected from the new coordinate;
        // OnMouseDown removed both at pick-up.
        ApplyAllLandEffect();
        CreateBuffToRange();
        DetailPage.ChangeAlpha(0, 0, Canvas);
    }

    /// <summary>
    /// Editor button and UpdateView entry point that re-runs listener and buff setup for the
    /// current thisCardInfo. Outgoing buffs are withdrawn from their lands before BuffInfos is
    /// cleared, then the list is rebuilt by AddListeners and pushed out again. Harvest counters,
    /// the cap display, the encounter record, the fast discard page and the detail page are
    /// refreshed as in PlaceSetData.
    /// </summary>
    [NaughtyAttributes.Button()]
    public void HandleTransfer()
    {
        hasCreateBuffInfo = false;
        ClearListeners();
        DeleteBuffFromRange();
        BuffInfos.Clear();
        BuffApplyString.Clear();
        AddListeners();
        ApplyAllLandEffect();
        CreateBuffToRange();

        RoundHarvestCount = 0;

        RecordManager.instance.AddEncounterItem(thisCardInfo.ID);
        Script_FastDiscardAndSell.SetData(thisCardInfo, true);
        harvestCounterReachMax = false;
        thisCardInfo.harvestMax = false;
        GO_HarvestNumMax.SetActive(false);
        DetailPage.UpdateView(thisCardInfo, true);
    }
    /// <summary>
    /// Refreshes everything drawn from thisCardInfo: effect text, picture, shadow, counter badge,
    /// lock tint and, for plants, the growth bar. The detail page is only flagged here, and a
    /// picture change replays the place animation and, when not placing, runs HandleTransfer.
    /// </summary>
    public void UpdateView(bool needUpdateEntry = false, bool isPlace = false)
    {
        thisCardInfo.RebuildEffectDescription();


        Sprite picture;


        // With the addressable manager present, pictures are looked up by ID (Disaster-27 takes a
        // fixed entry of CardPictures); otherwise by card name.
        if (AddressableAssetManager.instance != null)
        {
            if (thisCardInfo.ID == "Disaster-27")
            {
                picture = ImageManager.instance.CardPictures[2];
            }
            else
            {
                picture = ImageManager.instance.GetPictureByID(thisCardInfo.ID);
            }

        }
        else
        {
            picture = ImageManager.instance.GetPictureByName(thisCardInfo.Name, false);
        }
        needUpdateDetail = true;
        this.needUpdateEntry = needUpdateEntry;
        if (Picture.sprite != picture)
        {
            Picture.sprite = picture;

            Display_Land();
            if (!isPlace)
            {
                HandleTransfer();
            }
        }
        Picture.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -53);
        Shadow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -63);
        Picture_Sprite.sprite = Picture.sprite;
        Picture.SetNativeSize();
        // The shadow width follows the picture's native width divided by 2.4; for example a
        // 240-wide picture gets a 100-wide shadow.
        Shadow.sizeDelta = new Vector2(Picture.GetComponent<RectTransform>().sizeDelta.x / 2.4f, Shadow.sizeDelta.y);

        string countBack = thisCardInfo.GetCountBackStr();
        // GetCountBackStr chooses the badge. HarvestIncome, SpecialVal and CountVal show the value
        // itself (negatives as 0), while the form Name:N shows what remains to N. For example
        // CountVal:5 with CountVal 3 shows 2, and with CountVal 7 shows 0.
        if (countBack == "HarvestIncome" || countBack.Contains("CountVal") || countBack.Contains("SpecialVal"))
        {
            CountBack.SetActive(true);
            if (thisCardInfo.Type == "Plant")
            {
                CountBack_Rect.anchoredPosition = new Vector2(38.4f, -23f);
            }
            else
            {
                CountBack_Rect.anchoredPosition = new Vector2(38.4f, -42.3f);
            }

            switch (countBack)
            {
                case "SpecialVal":
                    TMPPop_CountBack.SetNumber(Mathf.Max(0, thisCardInfo.SpecialVal));
                    break;
                case "HarvestIncome":
                    TMPPop_CountBack.SetNumber(thisCardInfo.HarvestIncome);
                    break;
                case "CountVal":
                    TMPPop_CountBack.SetNumber(Mathf.Max(0, thisCardInfo.CountVal));
                    break;
                default:
                    if (countBack.Contains("CountVal"))
                    {
                        // The text after the colon must parse as an integer, or int.Parse throws.
                        int num = int.Parse(countBack.Split(':')[1]);
                        TMPPop_CountBack.SetNumber(Mathf.Max(0, num - thisCardInfo.CountVal));
                    }
                    else if (countBack.Contains("SpecialVal"))
                    {
                        int num = int.Parse(countBack.Split(':')[1]);
                        TMPPop_CountBack.SetNumber(Mathf.Max(0, num - thisCardInfo.SpecialVal));
                    }
                    break;
            }
        }
        else
        {
            CountBack.SetActive(false);
        }

        bool isPlant = thisCardInfo.Type == "Plant";
        Slider_Growth.gameObject.SetActive(isPlant);
        PlantInfo.SetActive(isPlant);

        // Disaster-27 is excluded from the lock icon and the grey disabled tint.
        if (thisCardInfo.ID != "Disaster-27")
        {
            Lock.gameObject.SetActive(thisCardInfo.Disable == 1);
            Picture_Sprite.color = thisCardInfo.Disable == 1 ? Color.gray : Color.white;
        }


        if (isPlant)
        {
            Picture.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -42);
            Shadow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -52);
            // Grow(0, true) adds nothing, because the multiplier is only added to a non-zero
            // amount. It still rechecks whether Growth already reaches GrowPeriod, for example
            // after the period was lowered, and hands any full periods to the harvest queue.
            Grow(0, true);
            TMP_GrowthSlider.text = string.Format("{0}/{1}", thisCardInfo.Growth, thisCardInfo.GrowPeriod);




            // Tick marks are rebuilt only when the period changes. A period up to 29 shows
            // GrowPeriod - 1 marks spread over a 300-unit track; for example period 4 puts marks
            // at 75, 150 and 225. Longer periods hide the marks and show the numeric label
            // instead.
            if (Slider_Growth.maxValue != thisCardInfo.GrowPeriod)
            {
                Slider_Growth.maxValue = thisCardInfo.GrowPeriod;

                //初始化
                foreach (RectTransform rect in Slider_Growth_Marks)
                {
                    rect.gameObject.SetActive(false);
                }
                for (int i = 0; i < Slider_Growth.maxValue - 1; i++)
                {
                    if (Slider_Growth.maxValue <= 29)
                    {
                        // For period 29 this indexes up to 27, so Slider_Growth_Marks needs at
                        // least 28 entries.
                        Slider_Growth_Marks[i].gameObject.SetActive(true);
                        Slider_Growth_Marks[i].anchoredPosition = new Vector2(300f / Slider_Growth.maxValue * (i + 1), Slider_Growth_Marks[i].anchoredPosition.y);
                    }
                    else if (i < Slider_Growth_Marks.Count)
                    {
                        Slider_Growth_Marks[i].gameObject.SetActive(false);
                    }
                }
            }

            PlantLock.gameObject.SetActive(thisCardInfo.Thorns == 1);
            PlantGrowthUp.gameObject.SetActive(thisCardInfo.GrowMultiplier > 0);
            Slider_Growth.value = thisCardInfo.Growth;
            DisplayBar_Growth.UpdateBar(Slider_Growth.value / Slider_Growth.maxValue, 0, 1);
            // The numeric label is the fallback for periods of 30 or more, where no tick marks are
            // drawn.
            TMP_GrowthSlider.gameObject.SetActive(Slider_Growth.maxValue >= 30);
        }
        if (Test)
        {
            TestPic();
        }

    }
    public void ChangeOutLine(bool open)
    {
        if (open)
        {
            Dispay_MouseEnterOutline();
        }
        else
        {
            Dispay_MouseExitOutline();
        }
    }

    /// <summary>
    /// Hover entry: ignored while an animation runs, another item is being pointed at, interaction
    /// is locked or the discard page is open. Otherwise it sets the cursor, fills the plant stats,
    /// rebuilds the detail page if UpdateView flagged it, fades the page in and highlights the
    /// item.
    /// </summary>
    public void OnMouseEnter() //组织物体的第一层拦截
    {
        if (isOtherAni || CardManager.Instance.IsPointItem ||
            LandManager.instance.CannotInteract || isFastDiscardOrSell)
        {
            return;
        }

        isMouseEnter = true;

        if (!thisCardInfo.CannotMove)
        {
            ImageManager.instance.SetCursor(CursorType.Drag);
        }

        if (thisCardInfo.Type == "Plant")
        {
            TMP_PlantInfo_Growth.text = string.Format("{0}/{1}", thisCardInfo.Growth, thisCardInfo.GrowPeriod);
            TMP_PlantInfo_HarvestIncome.text = thisCardInfo.HarvestIncome.ToString();
            // RoundHarvestCount goes one past the cap once it is reached, so the shown count is
            // clamped; with a cap of 3 a capped plant reads 3 of 3, not 4 of 3.
            TMP_HarvestRemain.text = LandManager.instance.Str_HarvestRemain.Replace("{0}",
                Mathf.Min(RoundHarvestCount, LandManager.instance.RoundMaxHarvestCount).ToString()).
                Replace("{1}", LandManager.instance.RoundMaxHarvestCount.ToString());
        }
        if (needUpdateDetail)
        {
            DetailPage.UpdateView(thisCardInfo, needUpdateEntry);
            needUpdateDetail = false;
        }
        DetailPage.ChangeAlpha(1, 0.2f, Canvas);
        HighLight();
    }
    /// <summary>
    /// A right-click opens the fast discard page; the flag it sets then blocks hover and dragging
    /// until OnMouseExit closes the page.
    /// </summary>
    void OnMouseOver()//第二层拦截
    {
        if (CardManager.Instance.IsPointItem || isOtherAni || LandManager.instance.CannotInteract)
        {
            return;
        }
        if (Input.GetMouseButtonDown(1))//右键
        {
            Page_FastDiscard.SetActive(true);
            isFastDiscardOrSell = true;
        }
    }
    /// <summary>
    /// Scales by 1.05 relative to the current scale and suspends the parent land; OnMouseExit
    /// restores the absolute 2.5 scale rather than dividing back.
    /// </summary>
    public void HighLight()//高亮
    {
        if (isIn)
        {

            return;
        }
        isIn = true;
        ChangeOutLine(true);
        transform.localScale = transform.localScale * 1.05f;
        ParentLand.Suspend(true);
    }
    /// <summary>
    /// Resets all hover state, even when OnMouseEnter returned early, and closes the fast discard
    /// page.
    /// </summary>
    private void OnMouseExit()
    {
        isMouseEnter = false;
        ImageManager.instance.SetCursor(CursorType.Normal);
        isIn = false;
        DetailPage.ChangeAlpha(0, 0.2f, Canvas);
        Page_FastDiscard.SetActive(false);
        isFastDiscardOrSell = false;
        ChangeOutLine(false);
        transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
        ParentLand.Suspend(false);
    }

    /// <summary>
    /// Dragging is refused while the discard page is open, a grow or harvest animation is locked,
    /// another item is pointed at, lands are expanding, interaction or dragging is locked globally,
    /// or the card cannot move.
    /// </summary>
    public bool CanInteract()
    {
        if (isFastDiscardOrSell || isGrowOrHarvest || CardManager.Instance.IsPointItem ||
             LandManager.instance.IsExpandingLands || LandManager.instance.CannotInteract ||
             LandManager.instance.CannotDrag || thisCardInfo.CannotMove)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Starts a drag. The land's buffs are removed from this card and its own buffs from their
    /// lands, so nothing stays applied while the item is in the air; every drop that keeps the item
    /// calls SetData, which reapplies both. The sorting order is raised above the board.
    /// </summary>
    private void OnMouseDown()
    {
        if (!CanInteract())
        {
            return;
        }
        CountBack.SetActive(false);
        isDrag = true;
        ImageManager.instance.SetCursor(CursorType.Draging);

        RemoveAlLandlEffect();
        DeleteBuffFromRange();
        Display_PickUp();
        LandManager.instance.isDragItem = true;
        Picture_Sprite.sortingOrder = 20;
        DetailPage.ChangeAlpha(0, 0, Canvas);

        Vector3 v3 = Camera.main.WorldToScreenPoint(transform.position);
        // The mouse is converted at the item's own screen depth so the offset is measured on the
        // item's plane.
        _offset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, v3.z));
    }

    /// <summary>
    /// Moves the item with the mouse while a drag is active. If interaction becomes blocked
    /// mid-drag, for example by a grow or harvest animation, the drag is cancelled by snapping back
    /// to the current land through SetData.
    /// </summary>
    private void OnMouseDrag()
    {
        if (!isDrag)
        {
            return;
        }
        if (!CanInteract() && isDrag)//拖拽时进入限制状态
        {
            SetData(ParentLand, new Vector2(0, 2.22f), thisCardInfo);
            isDrag = false;
            Picture_Sprite.sortingOrder = 11;
            LandManager.instance.isDragItem = false;
            LandManager.instance.SetAreaActive(false);
            return;
        }
        ImageManager.instance.SetCursor(CursorType.Draging);



        LandManager.instance.SetAreaActive(true);
        Vector3 v3 = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
        Vector3 newPosition = Camera.main.ScreenToWorldPoint(v3) + _offset;
        // Only x and y of the converted mouse position are used; z is fixed at 0.5.
        transform.position = new Vector3(newPosition.x, newPosition.y) + Vector3.forward * 0.5f;
    }


    /// <summary>
    /// Resolves a drop by raycasting at the mouse point: TrashCan discards, Bag returns the card
    /// and destroys the object, an empty Land moves the item, an occupied Land or another Item
    /// swaps the two, and anything else or no hit snaps back. Nothing happens if no drag is active
    /// or interaction is blocked.
    /// </summary>
    private void OnMouseUp()
    {

        if (!CanInteract() || !isDrag)
        {
            return;
        }
        Picture_Sprite.sortingOrder = 11;
        ImageManager.instance.SetCursor(CursorType.Normal);
        LandManager.instance.isDragItem = false;



        RaycastHit2D hit = Physics2D.Raycast(CommonFunc.GetMousePos(), Vector2.zero);
        LandManager.instance.SetAreaActive(false);
        isOtherAni = false;
        //射线打到了 物体
        if (hit.collider != null)
        {
            if (hit.collider.CompareTag("TrashCan"))
            {
                DiscardThis();
                isDrag = false;
                return;
            }
            else if (hit.collider.CompareTag("Bag"))
            {
                // The bag path uses Destroy(gameObject), not the item's own Destroy, so no Destroy
                // effects or DestroyItem broadcast happen; buffs were already removed at pick-up.
                BagManager.Instance.AddCard(this.thisCardInfo);
                Destroy(gameObject);
                isDrag = false;
                return;
            }
            else if (hit.collider.CompareTag("Land"))
            {
                Land HitLand = hit.collider.GetComponent<Land>();
                if (hit.collider.GetComponent<Land>().IsEmpty)//命中的地没有水晶
                {

                    SetData(HitLand, new Vector2(0, 2.22f), thisCardInfo);
                    isDrag = false;
                    return;
                }
                else if (HitLand.thisItem == this || HitLand.thisItem.thisCardInfo.CannotMove)
                {
                    // Dropping onto its own land or onto an item that cannot move snaps back;
                    // unlike the other branches this one falls through to the final reset below.
                    SetData(ParentLand, new Vector2(0, 2.22f), thisCardInfo);
                }
                else//命中的地有，而且不是自己
                {
                    // The target's buffs are cleared before it moves so its old land buffs are
                    // undone and its projected buffs withdrawn. It then moves to this item's land
                    // and this item takes the target's land, each SetData reapplying buffs from
                    // the new position.
                    HitLand.thisItem.ClearBuff();
                    HitLand.thisItem.SetData(ParentLand, new Vector2(0, 2.22f), HitLand.thisItem.thisCardInfo);
                    SetData(HitLand, new Vector2(0, 2.22f), thisCardInfo);
                    isDrag = false;
                    return;
                }
            }
            else if (hit.collider.CompareTag("Item"))
            {
                Drag_LandItem HitItem = hit.collider.GetComponent<Drag_LandItem>();
                if (HitItem == this || HitItem.thisCardInfo.CannotMove)
                {
                    SetData(ParentLand, new Vector2(0, 2.22f), thisCardInfo);
                    isDrag = false;
                    return;
                }
                else
                {

                    HitItem.ClearBuff();
                    // The target land is captured before HitItem.SetData changes
                    // HitItem.ParentLand.
                    Land targetLand = HitItem.ParentLand;
                    HitItem.SetData(ParentLand, new Vector2(0, 2.22f), HitItem.thisCardInfo);
                    SetData(targetLand, new Vector2(0, 2.22f), thisCardInfo);
                    isDrag = false;
                    return;
                }
            }
            else
            {
                SetData(ParentLand, new Vector2(0, 2.22f), thisCardInfo);
                isDrag = false;
                return;
            }
        }
        else//射线没接到东西
        {
            SetData(ParentLand, new Vector2(0, 2.22f), thisCardInfo);
            isDrag = false;
            return;
        }
        // Reached only from the snap-back case on a Land hit; _originPos was just set by SetData,
        // so the position does not change.
        isDrag = false;
        transform.localPosition = _originPos;

    }
    /// <summary>
    /// DicardMoveHeight lifts the Bézier control point of the discard flight; pathCount is the
    /// number of path samples.
    /// </summary>
    [Header("飞入弃牌堆或者背包")]
    public float DicardMoveHeight = 4;
    public int pathCount = 10;
    /// <summary>
    /// Animated discard. It locks interaction, hides the UI, disables the Animator so the tweens
    /// own the transform, and unsubscribes from the global events. It then flies the item along a
    /// quadratic Bézier to a fixed world point while scaling and turning toward the flight
    /// direction, and runs the item's own Destroy on completion.
    /// </summary>
    public void DiscardMove()
    {

        isFastDiscardOrSell = true;
        Page_FastDiscard.SetActive(false);
        DetailPage.ChangeAlpha(0, 0, Canvas);
        GetComponent<Animator>().enabled = false;
        Slider_Growth.gameObject.SetActive(false);



        OnDestroy();


        //消失自身
        transform.localRotation = Quaternion.identity;

        float duration = 0.55f;
        // 计算起点、终点和控制点  
        Vector3 startPos = transform.position;
        Vector3 endPos = new Vector3(-7.76f, -4.46f, -1.04f);
        // The control point is a fifth of the sum of start and end, lifted by DicardMoveHeight;
        // for example start at the origin, this end point and height 4 give (-1.552, 3.108,
        // -0.208).
        Vector3 controlPos = ((startPos + endPos) * 0.2f) + Vector3.up * DicardMoveHeight;
        Vector3[] bezierPoints = new Vector3[pathCount];

        // t runs from 1/pathCount to 1, so the start point is left out and the last sample equals
        // endPos.
        for (int i = 0; i < pathCount; i++)
        {
            float t = (i + 1) / (float)pathCount;
            bezierPoints[i] = GetBezierPoint(t, startPos, controlPos, endPos);
        }

        // 计算目标角度  
        Vector3 direction = endPos - startPos;
        // Subtracting 90 degrees turns the transform's up axis onto the flight direction; straight
        // down gives -90 - 90 = -180.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f;
        DOVirtual.DelayedCall(duration / 7f, () => { Trail.SetActive(true); });
        seq = DOTween.Sequence();
        seq.Append(
        transform.DOPath(bezierPoints, duration, PathType.Linear, PathMode.Full3D, 10).SetEase(Ease.InSine));
        seq.Join(transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), duration / 5f).SetEase(Ease.OutQuad));
        seq.Join(transform.DORotate(angle * Vector3.forward, duration / 3, RotateMode.Fast));
        // This calls the parameterless Destroy, the full removal path, so Destroy effects fire and
        // DestroyItem is broadcast after the flight.
        seq.OnComplete(() => Destroy());
    }
    /// <summary>
    /// Quadratic Bézier: t = 0 gives start, t = 1 gives end, and t = 0.5 gives 0.25 start + 0.5
    /// center + 0.25 end.
    /// </summary>
    public static Vector3 GetBezierPoint(float t, Vector3 start, Vector3 center, Vector3 end)
    {
        // 二次贝塞尔曲线公式  
        return (1 - t) * (1 - t) * start + 2 * t * (1 - t) * center + t * t * end;
    }
    /// <summary>
    /// The card goes back through LandManager and CardManager's discard first. Without animation
    /// the object is destroyed directly; with animation buffs are cleared, then DiscardMove flies
    /// it and runs the full Destroy at the end.
    /// </summary>
    public void DiscardThis(bool needAni = false)
    {
        LandManager.instance.RemoveCardInList(thisCardInfo); //卡牌要退回去
        CardManager.Instance.DiscardItem(thisCardInfo);
        ImageManager.instance.SetCursor(CursorType.Normal);
        if (!needAni)
        {
            Destroy(gameObject);
        }
        else
        {
            ClearBuff();
            DiscardMove();
        }
    }
    /// <summary>
    /// Sells the card: strips buffs, broadcasts a money change of SellPrice from MoneyPos, records
    /// the income in the conclusion screen when one exists, and destroys the object.
    /// </summary>
    public void SellThis()
    {
        LandManager.instance.RemoveCardInList(thisCardInfo);
        ClearBuff();

        MoneyChangeEvent moneyEvent = Events.MoneyChangeEvent;
        moneyEvent.Source = "Sell";
        moneyEvent.ChangeValue = thisCardInfo.SellPrice;
        moneyEvent.SourcePos = MoneyPos.position;
        EventManager.Broadcast(moneyEvent);
        if (Disp_Conclusion.instance != null)
        {
            Disp_Conclusion.instance.AddCardIncome(thisCardInfo.ID, thisCardInfo.SellPrice);
        }
        ImageManager.instance.SetCursor(CursorType.Normal);

        Destroy(gameObject);
    }
    /// <summary>
    /// Adds growth and turns full periods into harvests. Disabled cards, capped plants and
    /// non-plants ignore it. A non-zero amount gets GrowMultiplier added once per call when
    /// affectByGrowMultiplier is true, so Grow(1) with multiplier 2 adds 3. Growth never drops
    /// below 0, and Grow effects fire for any positive amount.
    /// </summary>
    public void Grow(int num, bool affectByGrowMultiplier = true)
    {
        if (thisCardInfo.Disable == 1 || harvestCounterReachMax)
        {
            return;
        }
        if (thisCardInfo.Type == "Plant")
        {
            isIn = false;


            //倍速buff加载
            if (affectByGrowMultiplier)
            {
                if (num != 0)
                {
                    num = num + thisCardInfo.GrowMultiplier;//生长 + 倍速
                }

            }

            thisCardInfo.Growth = Mathf.Clamp(thisCardInfo.Growth + num, 0, int.MaxValue);



            if (num > 0)
            {
                OnGrow?.Invoke();
            }


            // Animation, sound and dirty-marking run only when growth or the period changed since
            // the last call; the grow animation plays only for a rise that stays below a full
            // period.
            if (_oldGrowth != thisCardInfo.Growth
            || _oldGrowPeriod != thisCardInfo.GrowPeriod
            )
            {
                if (thisCardInfo.Growth > _oldGrowth && thisCardInfo.Growth < thisCardInfo.GrowPeriod)
                {
                    Display_Grow();
                }
                if (num > 0)
                {
                    RuntimeManager.PlayOneShot("event:/Grow");
                }
                _oldGrowth = thisCardInfo.Growth;
                _oldGrowPeriod = thisCardInfo.GrowPeriod;

                EffectHandleOptimized.MarkCardDirty(thisCardInfo);

                // Each full period is subtracted and one Harvest is handed to
                // LandManager.EnqueueHarvest, so growth 7 with period 3 hands over two harvests
                // and leaves 1. The second argument is true when the card's effect text contains
                // TimeExplodeShield.
                while (thisCardInfo.Growth >= thisCardInfo.GrowPeriod && thisCardInfo.Type == "Plant")
                {
                    DisplayBar_Growth.UpdateBar(1, 0, 1f);
                    if (thisCardInfo.Type == "Plant")// 丰收效果1
                    {
                        thisCardInfo.Growth = Mathf.Max(0, thisCardInfo.Growth - thisCardInfo.GrowPeriod);
                        _oldGrowth = thisCardInfo.Growth;
                        LandManager.instance.EnqueueHarvest(Harvest, thisCardInfo.EffectString.Contains("TimeExplodeShield"));
                    }
                }
            }

            _oldGrowth = thisCardInfo.Growth;
        }
    }

    /// <summary>
    /// Editor button that hands one harvest to LandManager without touching growth.
    /// </summary>
    [NaughtyAttributes.Button()]
    void TestHarvest()
    {
        if (thisCardInfo.Type == "Plant")// 丰收效果1
        {
            LandManager.instance.EnqueueHarvest(Harvest, false);
        }
    }
    /// <summary>
    /// Runs one harvest while the plant is under the round cap. It locks interaction briefly,
    /// counts the harvest, fires OnHarvest (income and Harvest effects), broadcasts one HarvestEvt
    /// per payout and zeroes TempHarvestIncome. Then it plays the harvest display after 0.2 s.
    /// </summary>
    void Harvest()
    {
        if (thisCardInfo.Type == "Plant")// 丰收效果1
        {
            if (RoundHarvestCount < LandManager.instance.RoundMaxHarvestCount)
            {
                isGrowOrHarvest = true;
                isOtherAni = true;
                // isOtherAni is released after 0.6 s, while isGrowOrHarvest is released by
                // Display_Harvest's own timer.
                DOVirtual.DelayedCall(0.6f, () => { isOtherAni = false; });
                RoundHarvestCount++;
                thisCardInfo.HarvestCounter++;
                if (thisCardInfo.HarvestCounter >= 500 && !AchivementManager.instance.IsAchUnlock("ACH_Harvest500"))
                {
                    AchivementManager.instance.UnlockAch("ACH_Harvest500");
                }
                int extraHarvest = LandManager.instance.HaveExtraHarvest;
                OnHarvest?.Invoke();
                // The broadcast count must stay the same as the payout count in OnHarvestHandler.
                // The loop uses the HaveExtraHarvest value read before OnHarvest decrements
                // ExtraHarvestTimes.
                for (int i = 0; i < thisCardInfo.HarvestTimes * GameFlowManager.instance.HarvestTimes + extraHarvest; i++)
                {
                    HarvestEvt evt = Events.HarvestEvt;
                    evt.card = thisCardInfo;
                    evt.coordinate = Coordinate;
                    EventManager.Broadcast(evt);
                }

                thisCardInfo.TempHarvestIncome = 0;

                EffectHandleOptimized.MarkCardDirty(thisCardInfo);
                DOVirtual.DelayedCall(0.2f, () =>
                {
                    Display_Harvest();
                });


            }
            // This is checked after the increment, so the harvest that reaches the cap also
            // triggers it. With a cap of 3 the third harvest makes the count 3, then this block
            // raises it to 4 so it cannot fire again for harvests still queued. It also sets the
            // cap flags, zeroes growth, greys the sprite and posts a message.
            if (RoundHarvestCount == LandManager.instance.RoundMaxHarvestCount)//收获上网
            {
                RoundHarvestCount += 1;
                harvestCounterReachMax = true;
                thisCardInfo.harvestMax = true;
                thisCardInfo.Growth = 0;
                GO_HarvestNumMax.SetActive(true);
                TMP_HarvestNumMax.text = string.Format(LandManager.instance.Str_HarvestNumMax, LandManager.instance.RoundMaxHarvestCount);
                Picture_Sprite.material = Mat_GreySprite;
                Message.instance.AddMessage(LandManager.instance.HarvestMaxMessageStr.Replace("{name}", thisCardInfo.Name));
                EffectHandleOptimized.MarkCardDirty(thisCardInfo);
            }
        }
    }
    /// <summary>
    /// A plant with Thorns set to 1 loses all growth at each round end; the view is refreshed for
    /// every card.
    /// </summary>
    public void HandleThorn()
    {
        if (thisCardInfo.Thorns == 1 && thisCardInfo.Type == "Plant")
        {
            thisCardInfo.Growth = 0;
        }
        UpdateView();
    }

    /// <summary>
    /// The repeat count is fixed now and the current OnRoundEnd delegate is queued; since delegates
    /// are immutable, handlers added later do not join this queued call. The thorn reset runs right
    /// after queuing.
    /// </summary>
    public void HandleRoundEnd(RoundEnd evt)
    {
        if (isDestroyed)
        {
            return;
        }
        nowRoundEndTimes = thisCardInfo.RoundEndTimes * GameFlowManager.instance.RoundEndTimes;
        LandManager.instance.EnqueueRoundEnd(OnRoundEnd, thisCardInfo.EffectString.Contains("TimeExplodeShield"));
        HandleThorn();
    }
    /// <summary>
    /// The harvest cap is lifted and the normal material restored before the isDestroyed check, so
    /// this happens even for destroyed items.
    /// </summary>
    public void HandleRoundBegin(RoundBegin evt)
    {
        RoundHarvestCount = 0;
        harvestCounterReachMax = false;
        thisCardInfo.harvestMax = false;
        GO_HarvestNumMax.SetActive(false);
        if (thisCardInfo.Type == "Plant")
        {
            Picture_Sprite.material = Mat_NormalSprite;
        }
        if (isDestroyed)
        {
            return;
        }
        OnRoundBegin?.Invoke();
    }
    public void HandleTimeExplode(TimeExplode evt)
    {
        if (isDestroyed)
        {
            return;
        }
        OnTimeExplode?.Invoke();
    }

    public void HandleYearBegin(YearBegin evt)
    {
        if (isDestroyed)
        {
            return;
        }
        OnYearBegin?.Invoke();
    }
    public void HandleYearEnd(YearEnd evt)
    {
        if (isDestroyed)
        {
            return;
        }
        OnYearEnd?.Invoke();
    }
    public void HandleTimeSafe(TimeSafe evt)
    {
        if (isDestroyed)
        {
            return;
        }
        OnTimeSafe?.Invoke();
    }

    /// <summary>
    /// Fires a trigger by name outside the global events, calling the handler directly even if the
    /// card has no such subscription. RoundEnd queues OnRoundEndHandler without the shield flag.
    /// Harvest grows by exactly the missing amount without the multiplier; growth 2 of period 5
    /// adds 3 and hands one harvest over. Unlisted names do nothing.
    /// </summary>
    public void TriggerEvent(string trigger)
    {
        switch (trigger)
        {
            case "RoundEnd":
                nowRoundEndTimes = thisCardInfo.RoundEndTimes * GameFlowManager.instance.RoundEndTimes;
                LandManager.instance.EnqueueRoundEnd(OnRoundEndHandler);
                break;
            case "RoundBegin":
                OnRoundBeginHandler();
                break;
            case "TimeExplode":
                OnTimeExplodeHandler();
                break;
            case "Place":
                OnPlaceHandler();
                break;
            case "Destroy":
                OnDestroyedHandler();
                break;
            case "Grow":
                OnGrowHandler();
                break;
            case "Harvest":
                Grow(thisCardInfo.GrowPeriod - thisCardInfo.Growth, false);
                break;
            case "YearEnd":
                OnYearEndHandler();
                break;

        }
    }

    /// <summary>
    /// SpecialVal rises by specialNum at once, while the effect run itself is queued on LandManager
    /// and executes once.
    /// </summary>
    public override void ExecuteWatch(string trigger, int specialNum = 1)
    {
        if (thisCardInfo.Disable == 1)
        {
            return;
        }
        thisCardInfo.SpecialVal += specialNum;
        EffectHandleOptimized.MarkCardDirty(thisCardInfo);
        LandManager.instance.EnqueueWatch(() => ExecuteEffect(trigger, 1));
    }

    /// <summary>
    /// Only reacts to positions CommonFunc.IsVector2IntAdjacent accepts; unlike ExecuteWatch it
    /// runs the effect immediately instead of queuing it.
    /// </summary>
    public override void ExecuteAroundHarvest(string trigger, Vector2Int pos)
    {
        if (CommonFunc.IsVector2IntAdjacent(pos, Coordinate))
        {
            thisCardInfo.SpecialVal += 1;
            ExecuteEffect(trigger, 1);
            EffectHandleOptimized.MarkCardDirty(thisCardInfo);
        }
    }

    /// <summary>
    /// Each handler multiplies the card's own repeat count by the global one from GameFlowManager;
    /// RoundEnd uses the count stored when it was queued. For example PlaceTimes 2 with a global 2
    /// runs Place effects four times, and a zero on either side skips them.
    /// </summary>
    public void OnRoundEndHandler()
    {
        ExecuteEffect("RoundEnd", nowRoundEndTimes);
    }
    public void OnRoundBeginHandler()
    {
        ExecuteEffect("RoundBegin", thisCardInfo.RoundBeginTimes * GameFlowManager.instance.RoundBeginTimes);
    }
    public void OnTimeExplodeHandler()
    {
        ExecuteEffect("TimeExplode", thisCardInfo.TimeExplodeTimes * GameFlowManager.instance.TimeExplodeTimes);
    }
    public void OnTimeSafeHandler()
    {
        ExecuteEffect("TimeSafe", thisCardInfo.TimeSafeTimes * GameFlowManager.instance.TimeSafeTimes);
    }
    public void OnPlaceHandler()
    {

        ExecuteEffect("Place", thisCardInfo.PlaceTimes * GameFlowManager.instance.PlaceTimes);
    }
    public void OnDestroyedHandler()
    {

        ExecuteEffect("Destroy", thisCardInfo.DestroyTimes * GameFlowManager.instance.DestroyTimes);
    }
    public void OnGrowHandler()
    {
        ExecuteEffect("Grow", thisCardInfo.GrowTimes * GameFlowManager.instance.GrowTimes);
    }
    public void OnYearBeginHandler()
    {
        ExecuteEffect("YearBegin", thisCardInfo.YearBeginTimes * GameFlowManager.instance.YearBeginTimes);
    }
    public void OnYearEndHandler()
    {
        ExecuteEffect("YearEnd", thisCardInfo.YearEndTimes * GameFlowManager.instance.YearEndTimes);
    }

    public void OnHarvestHandler()
    {
        // HaveExtraHarvest is read before ExtraHarvestTimes is lowered by one. The payout count is
        // card HarvestTimes × global HarvestTimes + that extra; for example 1 × 2 + 1 gives three
        // money events of HarvestIncome each, then Harvest effects run three times.
        int extraHarvest = LandManager.instance.HaveExtraHarvest;
        if (LandManager.instance.ExtraHarvestTimes > 0)
        {
            LandManager.instance.ExtraHarvestTimes -= 1;
        }
        RecordManager.instance.OnHarvest(thisCardInfo.Name);

        //多少倍
        for (int i = 0; i < thisCardInfo.HarvestTimes * GameFlowManager.instance.HarvestTimes + extraHarvest; i++)
        {
            MoneyChangeEvent moneyEvent = Events.MoneyChangeEvent;
            moneyEvent.SourceCard = thisCardInfo;
            moneyEvent.ChangeValue = thisCardInfo.HarvestIncome;
            moneyEvent.Source = "[Land]" + thisCardInfo.Name;
            moneyEvent.SourcePos = new Vector3();
            FloatTextWaitNum += moneyEvent.ChangeValue;
            EventManager.Broadcast(moneyEvent);
            if (Disp_Conclusion.instance != null && thisCardInfo.HarvestIncome != 0)
            {
                Disp_Conclusion.instance.AddCardIncome(thisCardInfo.ID, thisCardInfo.HarvestIncome);
            }
        }

        ExecuteEffect("Harvest", thisCardInfo.HarvestTimes * GameFlowManager.instance.HarvestTimes + extraHarvest);
    }


    /// <summary>
    /// Runs every effect whose trigger matches, resultTimes times each, and is skipped while
    /// dragging or disabled. Each behaviour's If is rechecked on every repetition, so earlier
    /// results can change later checks. Results containing Self,Growth are skipped once the harvest
    /// cap is reached.
    /// </summary>
    public void ExecuteEffect(string triggerName, int resultTimes = 1)
    {
        if (isDrag || thisCardInfo.Disable == 1)
        {
            return;
        }
        foreach (EffectInfo effect in thisCardInfo.EffectInfo)
        {
            if (effect.Trigger == triggerName)
            {
                for (int i = 0; i < resultTimes; i++)
                {
                    foreach (BehaviourInfo behaviour in effect.Behaviours)
                    {
                        //检测能否进行效果
                        if (EffectHandle.CheckIf(behaviour.If, thisCardInfo, Coordinate))
                        {
                            for (int j = 0; j < behaviour.Result.Count; j++)
                            {
                                if (harvestCounterReachMax && behaviour.Result[j].Contains("Self,Growth"))
                                {
                                    continue;
                                }
                                // The Scale animation plays around each result unless another
                                // animation holds isOtherAni.
                                Display_Scale();
                                EffectHandleOptimized.ExecuteResultFast(behaviour.Result[j], "[Land " + triggerName + "]" + thisCardInfo.Name, out int changedValue, thisCardInfo, Coordinate, transform.position, null);
                                Display_Scale();

                                // Changed values reach the floating text only when the conclusion
                                // screen exists, since both updates share this check.
                                if (Disp_Conclusion.instance != null && changedValue != 0)
                                {
                                    FloatTextWaitNum += changedValue;
                                    Disp_Conclusion.instance.AddCardIncome(thisCardInfo.ID, changedValue);
                                }
                            }
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Applies one land buff if the card meets the condition. Adding records the (name, amount)
    /// pair and adds the amount; removing drops the first matching record and subtracts it.
    /// goalValue must parse as an integer, so "3" adds 3 to the named value.
    /// </summary>
    public void ChangeBuffEffect(string condition, string valueName, string goalValue, bool isAdd = true)
    {
        goalValue = Convert.ToString(goalValue, System.Globalization.CultureInfo.InvariantCulture);
        int nGoalValue = int.Parse(goalValue);
        if (EffectHandle.CheckCardConditions(thisCardInfo, condition))
        {
            if (isAdd)
            {
                BuffApplyString.Add((valueName, goalValue));
            }
            else
            {
                nGoalValue *= -1;
                BuffApplyString.Remove((valueName, goalValue));
            }
            ChangeValue(valueName, nGoalValue);
        }

    }

    /// <summary>
    /// Undoes every recorded land buff by applying its negated amount, so (HarvestIncome, 2)
    /// subtracts 2, then forgets the records; it must run before the item leaves its land.
    /// </summary>
    public void RemoveAlLandlEffect()
    {
        foreach (var item in BuffApplyString)
        {
            int goalValue = -1 * int.Parse(Convert.ToString(item.Item2, System.Globalization.CultureInfo.InvariantCulture));
            ChangeValue(item.Item1, goalValue);
        }
        BuffApplyString.Clear();
    }
    /// <summary>
    /// Each land buff's BuffString carries the condition in Item2, the value name in Item3 and the
    /// amount in Item4.
    /// </summary>
    public void ApplyAllLandEffect()
    {
        var buffs = ParentLand.BuffInfos;
        if (buffs.Count == 0)
        {
            return;
        }

        foreach (var item in buffs)
        {
            ChangeBuffEffect(item.BuffString.Item2, item.BuffString.Item3, item.BuffString.Item4, true);
        }
    }
    /// <summary>
    /// Global buffs are added without target lands; others resolve their range through
    /// LandManager.GetLands from this item's coordinate. The item must therefore be bound to its
    /// new land before this runs.
    /// </summary>
    public void CreateBuffToRange()
    {
        foreach (BuffInfo behaviour in BuffInfos)
        {
            List<Land> affectLands = new List<Land>();
            if (behaviour.BuffString.Item1 == "Global")
            {
                behaviour.Add();
            }
            else
            {
                affectLands = LandManager.instance.GetLands(behaviour.BuffString.Item1, Coordinate);
                behaviour.AffectLands = affectLands;
                behaviour.Add();
            }
        }
    }

    /// <summary>
    /// Withdraws every projected buff from its lands; needDeleteSelf is passed through to
    /// BuffInfo.Remove.
    /// </summary>
    public void DeleteBuffFromRange(bool needDeleteSelf = false)
    {

        foreach (BuffInfo behaviour in BuffInfos)
        {
            behaviour.Remove(needDeleteSelf);
        }
    }
    /// <summary>
    /// Adds goal to the named CardInfo value and marks the card dirty. Growth never drops below 0,
    /// and Disable stays within 0 and 1, so +1, +1, -1 leaves it at 0. EffectParN changes parameter
    /// N - 1, so EffectPar2 calls ChangeEffectPar(1, goal). Unknown names change nothing but still
    /// mark the card dirty.
    /// </summary>
    public void ChangeValue(string valueName, int goal)
    {
        switch (valueName)
        {
            case "TimeLabel":
                thisCardInfo._timeLabel += goal;//临时效果不出现文字
                break;
            case "Growth":
                thisCardInfo.Growth = Mathf.Clamp(thisCardInfo.Growth + goal, 0, int.MaxValue);
                break;
            case "GrowPeriod":
                thisCardInfo._growPeriod += goal;//临时效果不出现文字
                break;
            case "GrowMultiplier":
                thisCardInfo._growMultiplier += goal;//临时效果不出现文字
                break;
            case "HarvestIncome":
                thisCardInfo._harvestIncome += goal;//临时效果不出现文字
                break;
            case "TempHarvestIncome":
                thisCardInfo.TempHarvestIncome += goal;
                break;
            case "TempTimeLabel":
                thisCardInfo.TempTimeLabel += goal;
                break;
            case "DrawTimes":
                thisCardInfo.DrawTimes += goal;
                break;
            case "PlayTimes":
                thisCardInfo.PlayTimes += goal;
                break;
            case "ConsumeTimes":
                thisCardInfo.ConsumeTimes += goal;
                break;
            case "RoundEndTimes":
                thisCardInfo.RoundEndTimes += goal;
                break;
            case "TimeExplodeTimes":
                thisCardInfo.TimeExplodeTimes += goal;
                break;
            case "PlaceTimes":
                thisCardInfo.PlaceTimes += goal;
                break;
            case "DestroyTimes":
                thisCardInfo.DestroyTimes += goal;
                break;
            case "GrowTimes":
                thisCardInfo.GrowTimes += goal;
                break;
            case "HarvestTimes":
                thisCardInfo.HarvestTimes += goal;
                break;
            case "SpecialVal":
                thisCardInfo.SpecialVal += goal;
                break;
            case "Disable":
                thisCardInfo.Disable = Mathf.Clamp(thisCardInfo.Disable + goal, 0, 1);
                break;
            default:
                if (valueName.Contains("EffectPar"))
                {
                    thisCardInfo.ChangeEffectPar(int.Parse(valueName.Remove(0, 9)) - 1, goal);
                }
                break;

        }
        EffectHandleOptimized.MarkCardDirty(thisCardInfo);
    }



    public void ClearBuff()
    {
        RemoveAlLandlEffect();
        DeleteBuffFromRange();
    }


    /// <summary>
    /// Only a positive total is shown and reset; a zero or negative total stays pending and keeps
    /// accumulating.
    /// </summary>
    private void Update()
    {
        if (FloatTextWaitNum > 0)
        {
            Disp_FloatText.UpdateText(FloatTextWaitNum, false, false);
            FloatTextWaitNum = 0;
        }
    }

    Tweener tweener_falldown;
    /// <summary>
    /// Drops the item from local y 20 to 2.22 over 0.4 s, killing any fall still running. On
    /// landing it shakes the land, plays the place animation, and discards OldItem with the flight
    /// animation when one is given.
    /// </summary>
    public void Display_FallDown(Drag_LandItem OldItem = null)
    {
        isOtherAni = true;
        if (tweener_falldown != null)
        {
            if (tweener_falldown.IsActive())
            {
                tweener_falldown.Kill();
            }
        }

        transform.localPosition = new Vector3(0, 20, 0);
        tweener_falldown = transform.DOLocalMoveY(2.22f, 0.4f).SetEase(Ease.InSine).OnComplete(() =>
        {
            ParentLand.Shaker.Play();
            isOtherAni = false;
            Display_Land();
            if (OldItem != null)
            {
                OldItem.DiscardThis(true);
            }
        });
    }
    public void Display_KeyAni(List<Sprite> sprites)
    {
        Picture_Sprite.material = new Material(Shader.Find("Sprites/Default"));
        StartCoroutine(PlayAnimation(sprites));
    }


    /// <summary>
    /// lockedTime is how long place, grow and harvest animations hold isOtherAni; KeyAniFrameRate
    /// is the number of seconds each frame of Display_KeyAni stays on screen.
    /// </summary>
    private float lockedTime = 0.2f;
    public float KeyAniFrameRate = 0.2f;
    /// <summary>
    /// Hides the shadow and steps through the frames, then destroys the object 0.5 s after the last
    /// one; five frames at 0.2 s end after 1.5 s.
    /// </summary>
    IEnumerator PlayAnimation(List<Sprite> sprites)
    {
        VFX_Smoke.Play();
        Shadow.gameObject.SetActive(false);
        foreach (var frame in sprites)
        {
            Picture_Sprite.sprite = frame;
            yield return new WaitForSeconds(KeyAniFrameRate);
        }
        yield return new WaitForSeconds(0.5f);
        Destroy(this.gameObject);
    }
    /// <summary>
    /// Plays the place animation and particles, using the _Snow sound event when PassedRounds is 3,
    /// and holds isOtherAni for lockedTime.
    /// </summary>
    private void Display_Land()
    {
        _ani.Play("Place", 0, 0);



        VFX_Place.Play();
        if (GameFlowManager.instance?.PassedRounds == 3)
        {
            RuntimeManager.PlayOneShot("event:/PlaceItem_Snow");
        }
        else
        {
            RuntimeManager.PlayOneShot("event:/PlaceItem");
        }
        isOtherAni = true;
        DOVirtual.DelayedCall(lockedTime, () =>
        {
            isOtherAni = false;
        });
    }
    private void Display_Grow()
    {
        _ani.Play("Grow", 0, 0);
        VFX_Grow.Play();
        isOtherAni = true;
        isGrowOrHarvest = true;
        DOVirtual.DelayedCall(lockedTime, () =>
        {
            isOtherAni = false;
            isGrowOrHarvest = false;
        });
    }
    /// <summary>
    /// The burst size scales with income, HarvestIncome × 3 particles, so income 4 emits 12; this
    /// timer also releases isGrowOrHarvest set by Harvest.
    /// </summary>
    private void Display_Harvest()
    {
        _ani.Play("Harvest", 0, 0);
        emission.burstCount = 1;
        emission.SetBurst(0, new ParticleSystem.Burst(0, thisCardInfo.HarvestIncome * 3));
        VFX_Harvest.Play();
        isOtherAni = true;
        RuntimeManager.PlayOneShot("event:/Harvest");
        DOVirtual.DelayedCall(lockedTime, () =>
        {
            isOtherAni = false;
            isGrowOrHarvest = false;
        });
    }
    void Dispay_MouseEnterOutline()
    {
    }
    void Dispay_MouseExitOutline()
    {
    }

    /// <summary>
    /// isOtherAni set here stays on until OnMouseUp or the Display_Land run by SetData releases it.
    /// </summary>
    private void Display_PickUp()
    {
        _ani.Play("PickUP", 0, 0);
        VFX_PickUp.Play();
        if (GameFlowManager.instance.PassedRounds == 3)
        {
            RuntimeManager.PlayOneShot("event:/TakeItem_Snow");
        }
        else

        {
            RuntimeManager.PlayOneShot("event:/TakeItem");
        }
        isOtherAni = true;
    }
    /// <summary>
    /// Skipped while another animation holds isOtherAni, so effect pulses do not cut into place,
    /// grow or harvest animations.
    /// </summary>
    public void Display_Scale()
    {
        if (isOtherAni)
        {
            return;
        }
        _ani.Play("Scale", 0, 0);
    }

    #region 图片测试
    public Sprite Test_Image;
    public bool Test;
    /// <summary>
    /// Editor button that shows Test_Image with the same native sizing and shadow width as
    /// UpdateView; UpdateView also calls it when Test is set.
    /// </summary>
    [NaughtyAttributes.Button("图片测试")]
    public void TestPic()
    {

        Picture.sprite = Test_Image;
        Picture_Sprite.sprite = Picture.sprite;
        Picture.SetNativeSize();
        Shadow.sizeDelta = new Vector2(Picture.GetComponent<RectTransform>().sizeDelta.x / 2.4f, Shadow.sizeDelta.y);
    }

    #endregion
}
