using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FMODUnity;
using Manager;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The smaller jobs of a run, each from its entry point: a box opened at a chest node (W1), a pendant's effect
/// running while it is owned and its save and load (W4), a buff's lifetime in rounds (W5), the tutorial's first
/// steps (U1), a developer tool's button and a hand card quick-sold (C5).
/// </summary>
public class MiscJobTests : GameTest
{
    readonly List<string> exceptions = new List<string>();

    public MiscJobTests()
    {
        Debug.MessageLogged += OnLog;
    }

    public override void Dispose()
    {
        Debug.MessageLogged -= OnLog;
        base.Dispose();
    }

    void OnLog(LogType type, string text)
    {
        if (type == LogType.Exception) exceptions.Add(text);
    }

    // ----- W1 -----

    [Fact]
    public void Box_OpenedAtAChestNode_FirstFree_ThenPaid_PaysTheAwardTheReelStopsOn_AndCloses()
    {
        GameFlowManager flow = Scene();
        Display_Box box = Box();
        MapManager map = EventMap(box);
        EngineLoop.Frame();
        flow.Money = 0;

        map.BoxEventPage(); // the chest node entered
        map.Choices[0].GetComponent<Button>().onClick.Invoke();
        Seconds(1f);
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal("<sprite=3><sprite=0>", box.AwardList[0].TMP_MoneyNum.text); // the pool on show
        Assert.Same(ImageManager.instance.CardPack[1], box.AwardList[1].Pic_Image.sprite);
        Assert.Equal(new[] { "100%", "0%" }, box.AwardPossibilityList.Select(t => t.text));
        Assert.Equal("-0<sprite=0>", box.TMP_Price.text);

        box.OpenBox(); // its open button
        Seconds(1.4f + 24 * box.OpenDisplay.BeginTime + 0.5f); // the lid, then the reel runs out
        Assert.Equal(30, flow.Money);
        Assert.False(box.OpenDisplay.gameObject.activeSelf);
        Assert.Equal("-10<sprite=0>", box.TMP_Price.text);

        box.OpenBox();
        Seconds(1.4f + 24 * box.OpenDisplay.BeginTime + 0.5f);
        Assert.Equal(30 - 10 + 30, flow.Money);
        Assert.Equal("-28<sprite=0>", box.TMP_Price.text); // e^2 rounded, times the first tier's 4
        Assert.Equal(2, RecordManager.instance.BoxNum);
        Assert.Contains("Box开箱花费了10", map.GameNodeLog);
        Assert.Contains("Box开箱获得了30金币", map.GameNodeLog);

        box.Close(); // its leave button
        Seconds(1f);
        Assert.False(box.Btns_BoxLevel.gameObject.activeSelf);
        Assert.Empty(exceptions);
    }

    // ----- W4 -----

    [Fact]
    public void Pendant_Gained_ShowsInTheBar_PaysOnEachRoundBegin_UntilItIsDestroyed()
    {
        GameFlowManager flow = Scene();
        PendantManager pendants = PendantBar();
        EngineLoop.Frame();
        flow.Money = 0;

        pendants.AddPendant(DataManager.instance.GetPendantByID("P-Coin")); // a pack's Take, an event's AddPendant
        EngineLoop.Frame();
        Pendant view = Assert.Single(pendants.PendantsObjectList);
        Assert.Equal("P-Coin", view.Image_Pic.sprite.name);
        Assert.True(DataManager.instance.GetPendantInfoByID("P-Coin").HaveGain);

        flow.TriggerRoundBegin(false);
        flow.TriggerRoundBegin(false);
        Assert.Equal(10, flow.Money);

        pendants.DestroyPendant("Coin purse"); // the effect DestroyPendant(name)
        EngineLoop.Frame();
        flow.TriggerRoundBegin(false);
        Assert.Equal(10, flow.Money);
        Assert.Empty(pendants.allPendant);
        Assert.Empty(pendants.PendantsObjectList);
        Assert.True(view == null);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void Pendants_SavedAndLoaded_ComeBackInTheBarAndPayAgain()
    {
        Scene();
        PendantManager pendants = PendantBar();
        EngineLoop.Frame();
        pendants.AddPendant(DataManager.instance.GetPendantByID("P-Coin"));
        string path = SaveManager._instance.ArchiveSavePath;
        ES3.Save("Info", new ArchiveInfo { Name = "farm" }, path);
        GameSave save = Events.GameSave; // a map node's autosave: the broadcast, then the node's own keys
        save.path = path;
        EventManager.Broadcast(save);
        ES3.Save("LastNodeType", MapNodeType.Normal, path);

        EngineLoop.Reset();
        EventManager.Clear();
        GameFlowManager flow = Scene();
        pendants = PendantBar();
        EngineLoop.Frame();
        flow.Money = 0;
        GameLoad load = Events.GameLoad; // LoadGame resuming the run
        load.path = path;
        EventManager.Broadcast(load);
        EngineLoop.Frame();

        Assert.Equal("P-Coin", Assert.Single(pendants.allPendant).ID);
        Assert.Equal("P-Coin", Assert.Single(pendants.PendantsObjectList).Image_Pic.sprite.name);
        Assert.True(DataManager.instance.GetPendantInfoByID("P-Coin").HaveGain);
        flow.TriggerRoundBegin(false);
        Assert.Equal(5, flow.Money);
        Assert.Empty(exceptions);
    }

    // ----- W5 -----

    [Fact]
    public void RoundBuff_AddedForTwoRounds_TakesHoldAtTheNextRound_AndIsUndoneWhenItsSecondRoundEnds()
    {
        GameFlowManager flow = Scene();
        UI_Btn_EndThisRound endRound = EndRoundButton();
        TextMeshProUGUI line = BuffManager.instance.BuffDisplayHandler.TMP_Lines[0];
        EngineLoop.Frame();
        Assert.Equal(3, flow.TimeLabelLimit);

        // A played card's effect: two more time labels for the next two rounds.
        EffectHandle.ExecuteResult("AddBuffWithRoundCount(Global,None,TimeLabelLimit,2;2)", "[Play]Card", out _);
        Assert.Equal(3, flow.TimeLabelLimit);
        Assert.Equal("Next round TimeLabelLimit 2 (2)", line.text);

        endRound.OnClick(); // the round ends and the next begins
        Seconds(0.6f);
        Assert.Equal(5, flow.TimeLabelLimit);
        Assert.Equal("This round TimeLabelLimit 2 (2)", line.text);

        endRound.OnClick();
        Seconds(0.6f);
        Assert.Equal(5, flow.TimeLabelLimit);
        Assert.Equal("This round TimeLabelLimit 2 (1)", line.text);

        endRound.OnClick();
        Seconds(0.6f);
        Assert.Equal(3, flow.TimeLabelLimit);
        Assert.Empty(BuffManager.instance.RoundBuffs);
        Assert.False(line.gameObject.activeSelf);
        Assert.Equal(3, flow.PassedRounds);
        Assert.Empty(exceptions);
    }

    // ----- U1 -----

    [Fact]
    public void Tutorial_FirstSteps_SpotlightTheIntroduction_ThenTheBagDrawsItsScriptedHand_AndThePlacingLessonBegins()
    {
        Scene("Item-Flower", "Spell-Rain", "Spell-Sun", "Spell-Wind", "Spell-Gold");
        bool seededDrawsChosen = GameManager.instance.isDrawDependOnSeed;
        TutorialManager tutorial = Tutorial(out Tutorial_BagDraw bag, out Tutorial_BagDrawListener lesson);
        Tutorial_Bag intro = tutorial.Tutorial_Bag;
        EngineLoop.Frame();
        Assert.False(seededDrawsChosen);
        Assert.True(GameManager.instance.isDrawDependOnSeed); // the tutorial's draws follow the seed

        tutorial.BeginTutorial(); // the tutorial scene's start button
        Seconds(0.5f);
        Assert.True(intro.ControductionTips[0].activeSelf);
        Assert.False(intro.ControductionTips[1].activeSelf);
        Assert.Equal(1f, tutorial.CanvasGroup_SpotLight.alpha); // the first tip's spotlight
        Assert.True(tutorial.SpotLight.CircleLight.gameObject.activeSelf);
        Assert.Equal(new Vector2(120, -80), tutorial.SpotLight.CircleLight.anchoredPosition);
        Assert.Equal(new Vector2(300, 300), tutorial.SpotLight.CircleLight.sizeDelta);

        Input.SetMouseButton(0, true); // a click moves the introduction on
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        Seconds(0.5f);
        Assert.True(intro.ControductionTips[1].activeSelf);
        Assert.False(tutorial.SpotLight.CircleLight.gameObject.activeSelf); // the second tip's square spot on the bag
        Assert.Equal(new Vector2(-700, -400), tutorial.SpotLight.RectLight.anchoredPosition);
        Assert.Equal(new Vector2(260, 320), tutorial.SpotLight.RectLight.sizeDelta);

        lesson.SetActive(true); // the last tip's button hands the bag to the player
        bag.OnPointerClick(null); // the bag's click reaches both of its handlers
        lesson.OnPointerClick(null);
        Seconds(1f);

        // The first card has two time labels, then the zeros and ones until the next could explode.
        List<Drag_HandCard> hand = CardManager.Instance.HandCards;
        Assert.Equal(new[] { 2, 0, 0, 1 }, hand.Select(c => c.thisCardInfo.TimeLabel));
        Assert.Equal(1, Assert.Single(BagManager.Instance.allCardsInBag).TimeLabel);
        Assert.Equal(1, lesson.drawTimes);
        Assert.True(intro.PlaceItem[0].activeSelf);
        Assert.Same(hand[0].transform.GetChild(0).GetChild(0), lesson.Tip_GrowPeriod.parent);
        FastDiscardAndSell quick = hand[0].Script_FastDiscardAndSell;
        Assert.False(quick.Btn_FastDiscard.enabled);
        Assert.False(quick.Btn_FastSell.enabled);
        Assert.Empty(exceptions);
    }

    // ----- C5 -----

    [Fact]
    public void HandCard_RightClickedAndQuickSold_PaysItsPriceToTheRunAndTheYearsIncome_AndLeavesTheHand()
    {
        GameFlowManager flow = Scene("Spell-Rain");
        Make<Disp_Conclusion>();
        EngineLoop.Frame();
        BagManager.Instance.AddCard(DataManager.instance.GetCardByID("Spell-Sun")); // a card won from a pack
        BagManager.Instance.OnPointerClick(null);
        Seconds(0.5f);
        flow.Money = 0;
        Drag_HandCard sun = CardManager.Instance.HandCards.Single(c => c.thisCardInfo.ID == "Spell-Sun");
        Drag_HandCard rain = CardManager.Instance.HandCards.Single(c => c.thisCardInfo.ID == "Spell-Rain");
        Button sell = sun.Script_FastDiscardAndSell.Btn_FastSell;
        sell.onClick.AddListener(sun.SellThis); // the scene's listener on the card's sell button

        Input.SetMouseButton(1, true); // right-clicked while the pointer is over the card
        Mouse(sun, "OnMouseOver");
        Assert.True(sun.Page_FastDiscard.activeSelf);
        Assert.True(sell.gameObject.activeSelf);
        Assert.Equal("3<sprite=0>", sun.Script_FastDiscardAndSell.TMP_SellPrice.text);
        Assert.False(rain.Script_FastDiscardAndSell.Btn_FastSell.gameObject.activeSelf); // an origin card can't be sold
        sell.onClick.Invoke();
        Seconds(0.5f);

        Assert.Equal(3, flow.Money);
        Assert.Equal(3, Disp_Conclusion.instance.Dictionary_CardIncome["Spell-Sun"]);
        Assert.Equal(new[] { rain }, CardManager.Instance.HandCards);
        Assert.DoesNotContain(CardManager.Instance.DiscardCards, c => c.ID == "Spell-Sun");
        Assert.DoesNotContain(BagManager.Instance.allCardsInBag, c => c.ID == "Spell-Sun");
        Assert.False(sun.gameObject.activeSelf);
        Assert.Empty(exceptions);
    }

    // ----- developer tools -----

    [Fact]
    public void EditorCheater_AddMoneyButton_PaysTheTypedSumToTheGameFlow()
    {
        GameFlowManager flow = Scene();
        EngineLoop.Frame();
        flow.Money = 7;
        var cheater = Add<EditorCheater>();
        cheater.Input_Money = Add<TMP_InputField>();
        cheater.Input_Money.text = "25";

        cheater.AddMoney();

        Assert.Equal(32, flow.Money);
        Assert.Empty(exceptions);
    }

    // ----- the scene's parts -----

    /// <summary>
    /// The game scene that these jobs run in: the boot singletons (the chosen archive, game settings, pictures,
    /// achievements), the records, the data, GameFlowManager with what it reads, the hand (CardManager with its hand
    /// card prefab), the bag (BagManager, holding the origin deck of a new run) and the buffs with their display.
    /// The game's generator is re-seeded from the run's seed, as LoadGame does.
    /// </summary>
    static GameFlowManager Scene(params string[] originDeck)
    {
        Transform prefabs = Hidden("Prefabs").transform;
        Make<SaveManager>(s => s.NowChosenArchiveIndex = 1);
        Make<GameManager>(g => g.versionText = Add<TextMeshProUGUI>());
        Add<AddressableAssetManager>();
        Add<AchivementManager>();
        Make<RecordManager>();
        Pictures();
        Data(originDeck);
        GameFlowManager flow = GameFlow();
        Common.CommonFunc.initialized = false;
        Make<CardManager>(c =>
        {
            c.Prefab_HandCard = HandCardPrefab(prefabs);
            c.Parent_HandCard = new GameObject("HandCards").transform;
            c.BezierArrow = Add<LineRenderer>();
            c.Tip_RightClickToHand = new GameObject("Tip_RightClickToHand").transform;
        });
        Make<BagManager>(b =>
        {
            b.Prefab_BagCard = CardFace(prefabs, "BagCard");
            b.Parent_BagCard = new GameObject("BagCards").transform;
            b.TMP_ExplodePercent = Add<TextMeshProUGUI>();
            b.skeletonGraphic = Add<SkeletonGraphic>();
            b.SFX_Click = Add<StudioEventEmitter>();
        });
        LocalizationSettings.SetEntry("zh-CN", "UI", "This", "This ");
        LocalizationSettings.SetEntry("zh-CN", "UI", "Next", "Next ");
        LocalizationSettings.SetEntry("zh-CN", "UI", "Round", "round");
        Make<BuffManager>(b =>
        {
            b.LocalizedStr_This = new LocalizedString("UI", "This");
            b.LocalizedStr_Next = new LocalizedString("UI", "Next");
            b.LocalizedStr_Round = new LocalizedString("UI", "Round");
            b.BuffDisplayHandler = Make<BuffDisplayHandler>(h => h.TMP_Lines = new List<TextMeshProUGUI> { Add<TextMeshProUGUI>(), Add<TextMeshProUGUI>() });
        });
        return flow;
    }

    /// <summary>
    /// DataManager with its inspector tables, then, as its loaders would hand them in: an entry, the cards (an
    /// item and spells of 2, 0, 0, 1 and 1 time labels), a pendant paying 5 coins at each round's begin and the
    /// chest node's event, whose one choice opens the first box type; names from the string tables.
    /// </summary>
    static void Data(string[] originDeck)
    {
        LocalizationSettings.SetEntry("zh-CN", "Pendant", "P-Coin-Name", "Coin purse");
        var values = ScriptableObject.CreateInstance<ValueTableData>();
        foreach (string name in new[] { "Name", "Type", "Category" })
            values.ValueTable.Add(new ValueTableData.ValueAndType { valName = name, type = ValType.String });
        foreach (string name in new[] { "Money", "TimeLabel", "TimeLabelLimit" })
            values.ValueTable.Add(new ValueTableData.ValueAndType { valName = name, type = ValType.Num });
        DataManager data = Make<DataManager>(d =>
        {
            d.CharacterNames = new List<string> { "StrongGrow" };
            d.CommonName = "Common";
            d.ValueTypeTable = values;
            d.SellParameter = ScriptableObject.CreateInstance<SellParameterData>();
            d.SellParameter.BasePrices = new[] { 3, 6, 9, 12, 15 };
            d.SellParameter.BasePendantPrices = new[] { 4, 8, 12, 16, 20 };
            d.OriginDeckData = ScriptableObject.CreateInstance<OriginDeckData>();
            d.OriginDeckData.OriginCardNames = originDeck.ToList();
        });
        data._entries.Add(new Class_Entry("Entry-1", "Consume", ""));
        data.KPI = new KPIData { YearDatas = new List<List<int>> { new List<int> { 50, 80 }, new List<int> { 200 }, new List<int> { 400 } } };
        foreach (CardInfo card in new[]
        {
            Card("Item-Flower", CardCategory.Item, 2), Card("Spell-Rain", CardCategory.Spell, 0), Card("Spell-Sun", CardCategory.Spell, 0),
            Card("Spell-Wind", CardCategory.Spell, 1), Card("Spell-Gold", CardCategory.Spell, 1),
        })
        {
            data._cardCollection.Cards.Add(card);
            card.Init();
        }
        var pendant = new PendantInfo("", "P-Coin", "", "Common", 1, "", "", "RoundBegin<Global,Money,5>") { CanGainByPack = 1 };
        data._pendantCollection.Pendant.Add(pendant);
        pendant.Init();
        data._MapEvents.Add(new Class_MapEvent
        {
            ID = "Box", Name = "Box", Content = "", Choices = new List<MapEventChoice> { new MapEventChoice("Open", "OpenBox(0)") },
        });
    }

    static CardInfo Card(string id, CardCategory category, int timeLabel) => new CardInfo
    {
        Name = id, ID = id, Category = category.ToString(), TimeLabel = timeLabel, Level = 1, Type = CardType.Plant.ToString(),
        Combo = "", Character = "Common", EffectDescription = "", Introduction = "", EffectString = "",
        EffectParameters = new List<int>(), OriginEffectParameters = new List<int>(),
    };

    /// <summary>The pictures ImageManager hands out: cursors, card parts, event pictures and the card packs.</summary>
    static void Pictures()
    {
        int types = Enum.GetNames(typeof(CardType)).Length, categories = Enum.GetNames(typeof(CardCategory)).Length;
        Make<ImageManager>(m =>
        {
            m.Cursors = new List<Texture2D>(new Texture2D[Enum.GetNames(typeof(CursorType)).Length]);
            m.MouseDetect = Add<Disp_MouseCursorUpdate>();
            m.Card_Outside = new Sprite[1];
            m.Card_Out = new Sprite[1];
            m.Card_Middle = new Sprite[2];
            m.Card_EffectBG = new Sprite[2];
            m.Card_Item_BG = new Sprite[types];
            m.Card_NameBG = new Sprite[5];
            m.Card_Item_TypeColor = new Color[types];
            m.TypeDic = Enum.GetNames(typeof(CardType));
            m.LocalizedTypeDic = new LocalizedString[types];
            m.Card_CategoryColor = new Color[categories];
            m.CategoryDic = Enum.GetNames(typeof(CardCategory));
            m.LocalizedCategoryDic = new LocalizedString[categories];
            m.Card_Spell_TimeLabelBG = new Sprite[5];
            m.Card_Item_TimeLabelBG = new Sprite[5];
            m.LandItemDetail_NameBG = new Sprite[5];
            m.LandItemDetail_TypeBG = new Sprite[types];
            m.MapEventPictures = new List<Sprite> { Pic("Event") };
            m.CardPack = Enumerable.Range(0, 5).Select(i => Pic("CardPack" + i)).ToArray();
        });
    }

    /// <summary>GameFlowManager with what its Awake, Start and round begin read: the seed, the health bar and the
    /// post-processing it sets at start, the time scale's awards, the KPI display and the disaster display.</summary>
    static GameFlowManager GameFlow()
    {
        var volume = Add<PostProcessVolume>("GameVolume");
        volume.profile.AddSettings<Vignette>();
        var gamePost = Make<Disp_PostProcess>(p => p.postProcessVolume = volume);
        Make<DisplayManager>(d =>
        {
            d.GamePostPorcess = gamePost;
            d.MainCameraScanlines = Add<ScanlinesEffect>("Main Camera");
        });
        var health = Add<UI_Disp_HealthBar>("HealthBar");
        health.Bar = Add<MMProgressBar>();
        health.TMP_Health = Add<TextMeshProUGUI>();
        health.Green = Add<UI_Disp_KPI_SliderColor>();
        health.Green.Image_Fill = Add<Image>();
        health.BarBG = Add<Image>();
        health.Ani_HealthShield = Add<Animator>();
        return Make<GameFlowManager>(f =>
        {
            f.NeedRandomSeed = false;
            f.Seed = 11;
            f.HealthSlider = health;
            f.TimeScaleDisplay = Hidden<UI_Disp_TimeScale>("TimeScale");
            f.UI_KPIDisplay = KPIDisplay();
            f.WholeGameKPIMultiplier = 1f;
            f.KPIVerStageMultiplier = new List<float> { 0f, 0f, 0f };
            f.Display_Disaster = Make<Display_Disaster>(d => d.RoundDisplay = Hidden("RoundDisplay"));
        });
    }

    /// <summary>The money and the year's KPI goal, with its bar, count-up text and warning.</summary>
    static UI_ShowGlobalValue KPIDisplay()
    {
        var kpi = Hidden<UI_ShowGlobalValue>("KPI");
        kpi.TMP_Money = Add<TextMeshProUGUI>();
        kpi.TMP_KPIGoal = Add<TextMeshProUGUI>();
        kpi.TMP_YearCount = Add<TextMeshProUGUI>();
        kpi.KPIGoalAni = Add<Animator>();
        kpi.KPIFloatText = new GameObject("KPIFloatText", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<Display_FloatText>();
        kpi.Tip_Exclaimination = Hidden("Tip_Exclaimination");
        kpi.DisplayBar_KPI = Add<MMProgressBar>();
        return kpi;
    }

    /// <summary>The end-round button with the input, achievements and land queues its press goes through.</summary>
    static UI_Btn_EndThisRound EndRoundButton()
    {
        Make<InputManager>(i => i.BlackBG = Hidden("BlackBG"));
        Make<LandManager>();
        return Make<UI_Btn_EndThisRound>(b =>
        {
            b.gameObject.AddComponent<StudioEventEmitter>();
            b.LightImage = Add<Image>();
            b.TMP_Text = Add<TextMeshProUGUI>();
            b.Btn = Add<Image>();
            b.Btn_Light = Add<Image>();
            b.TMP = Add<TextMeshProUGUI>();
        });
    }

    /// <summary>The pendant bar with its pendant prefab.</summary>
    static PendantManager PendantBar()
    {
        var prefab = Under<Pendant>(Hidden("Prefabs").transform, "Pendant");
        prefab.Image_Pic = prefab.gameObject.AddComponent<Image>();
        prefab.GO_StackCount = Under<RectTransform>(prefab, "StackCount").gameObject;
        prefab.TMP_StackCount = Under<TextMeshProUGUI>(prefab.GO_StackCount.transform, "TMP_StackCount");
        return Make<PendantManager>(m =>
        {
            m.Prefab_Pendant = prefab;
            m.Parent_Pendant = new GameObject("Pendants", typeof(RectTransform)).transform;
        });
    }

    /// <summary>
    /// MapManager with its event page (one choice slot) and the box page of the chest node.
    /// </summary>
    static MapManager EventMap(Display_Box box)
    {
        var choice = Hidden<Map_EventChoice>("Choice", typeof(Button), typeof(Image), typeof(Display_UI_Hover));
        choice.TMP_Choice = Add<TextMeshProUGUI>();
        choice.CannotInteractMask = Hidden("CannotInteractMask");
        choice.gameObject.SetActive(true);
        return Make<MapManager>(m =>
        {
            m.TMP_Year = Add<TextMeshProUGUI>();
            m.TMP_EventTitle = Add<TextMeshProUGUI>();
            m.TMP_EventContent = Add<TextMeshProUGUI>();
            m.Image_EventPic = Add<Image>();
            m.EventPage = Hidden("EventPage");
            m.EventScreen = Hidden("EventScreen");
            m.EventCamera = Add<CameraManualRender>();
            m.Choices = new List<Map_EventChoice> { choice };
            m.display_Box = box;
        });
    }

    /// <summary>
    /// The chest node's box page: skeleton, animator, sounds, the pool on show (a 30 coin award and a level 2 card
    /// pack, the pack's rarity never rolled), its tier buttons and price, and the opening reel of 28 slots.
    /// A box type has three tiers; the first opening of a visit is free, then the first tier costs 10.
    /// </summary>
    static Display_Box Box()
    {
        var pool = new Box
        {
            RarityPossibility = new List<float> { 100, 0 },
            AllBoxAwardsList = new List<BoxAward>
            {
                new BoxAward { Type = BoxAwardType.Money, Num = 30 },
                new BoxAward { Type = BoxAwardType.CardPack, Num = 2 },
            },
        };
        var box = Hidden<Display_Box>("Display_Box", typeof(Animator));
        box.animator = box.GetComponent<Animator>();
        box.skeletonGraphic = Under<SkeletonGraphic>(box, "Skeleton");
        box.SFX_BoxDown = box.gameObject.AddComponent<StudioEventEmitter>();
        box.SFX_BoxOpen = box.gameObject.AddComponent<StudioEventEmitter>();
        box.CanvasGroup_BoxLevelItem = Under<CanvasGroup>(box, "BoxLevelItem");
        box.Shaker_Btn_Open = Under<MMPositionShaker>(box, "Btn_Open");
        box.TMP_Price = Under<TextMeshProUGUI>(box, "Price");
        box.BoxDatas = new[] { pool, pool, pool };
        box.BoxSkinStr = new[] { "Wood", "Silver", "Gold" };
        box.BeginMoney = new List<int> { 10, 40, 150 };
        box.AwardList = Enumerable.Range(0, 2).Select(i => AwardSlot(Under<RectTransform>(box, "Award" + i).gameObject)).ToList();
        box.AwardPossibilityList = Enumerable.Range(0, 2).Select(i => Under<TextMeshProUGUI>(box, "Possibility" + i)).ToList();
        box.Btns_BoxLevel = Under<Box_Btns_BoxLevel>(box, "Btns_BoxLevel");
        box.Btns_BoxLevel.BtnsImage = Enumerable.Range(0, 3).Select(i => Under<Image>(box.Btns_BoxLevel, "Btn" + i)).ToList();
        box.Btns_BoxLevel.duration = 0.2f;

        var reel = Under<Box_OpenDisplay>(box, "OpenDisplay");
        reel.gameObject.SetActive(false);
        reel.OpenPageCanvasGroup = reel.gameObject.AddComponent<CanvasGroup>();
        reel.AwardsParent = Under<RectTransform>(reel, "Awards");
        reel.AwardList = Enumerable.Range(0, 28).Select(i =>
        {
            var slot = Under<RectTransform>(reel.AwardsParent, "Slot" + i).gameObject;
            AwardSlot(slot);
            return slot.AddComponent<Box_OpenAward>();
        }).ToList();
        reel.BeginTime = 0.05f;
        reel.display_Box = box;
        box.OpenDisplay = reel;
        return box;
    }

    /// <summary>An award's look: the pack picture or the money digits, over a background of its rarity's colour.</summary>
    static Box_Award AwardSlot(GameObject go)
    {
        var award = go.AddComponent<Box_Award>();
        award.RarityColor = new[] { Color.white, Color.blue, Color.red, Color.yellow, Color.magenta };
        award.Pic_Image = Under<Image>(award, "Pic");
        award.GO_Pack = award.Pic_Image.gameObject;
        award.GO_Money = Under<RectTransform>(award, "Money").gameObject;
        award.TMP_MoneyNum = Under<TextMeshProUGUI>(award, "MoneyNum");
        award.Pic_Rarity = Under<Image>(award, "Rarity");
        return award;
    }

    /// <summary>
    /// The tutorial scene's parts: the spotlight (round and square holes over a dark overlay), the tutorial manager,
    /// its bag lesson (two introduction tips, lighting a round spot and then a square one on the bag; a tip for
    /// placing the first card) and
    /// the tutorial bag with the lesson's draw counter and the grow-period tip it hangs on the first card drawn.
    /// </summary>
    static TutorialManager Tutorial(out Tutorial_BagDraw bag, out Tutorial_BagDrawListener lesson)
    {
        var spot = Hidden<Display_UI_SpotLight>("SpotLight");
        spot.CircleLight = Under<RectTransform>(spot, "Circle");
        spot.RectLight = Under<RectTransform>(spot, "Rect");
        var overlay = spot.gameObject.AddComponent<CanvasGroup>();
        overlay.alpha = 0;
        spot.gameObject.SetActive(true);

        var intro = Hidden<Tutorial_Bag>("Tutorial_Bag");
        GameObject Tip(string name) { var tip = Under<RectTransform>(intro, name).gameObject; tip.SetActive(false); return tip; }
        intro.ControductionTips = new List<GameObject> { Tip("Intro1"), Tip("Intro2") };
        Spot(intro.ControductionTips[0], true, new Vector2(120, -80), new Vector2(300, 300));
        Spot(intro.ControductionTips[1], false, new Vector2(-700, -400), new Vector2(260, 320));
        intro.ControductionTipsWaitTimeList = new List<float> { 100, 100 };
        intro.PlaceItem = new List<GameObject> { Tip("PlaceFlower") };
        intro.PlaceItemWaitTimeList = new List<float> { 100 };

        TutorialManager tutorial = Make<TutorialManager>(t =>
        {
            t.Tutorial_Bag = intro;
            t.SpotLight = spot;
            t.CanvasGroup_SpotLight = overlay;
            t.EndTip = Hidden("EndTip");
        });
        intro.gameObject.SetActive(true); // the lesson page, shown as the scene starts

        var go = Hidden("TutorialBag");
        bag = Deserialized(go.AddComponent<Tutorial_BagDraw>());
        bag.skeletonGraphic = Under<SkeletonGraphic>(bag, "Skeleton");
        bag.SFX_Click = go.AddComponent<StudioEventEmitter>();
        bag.SFX_Hover = go.AddComponent<StudioEventEmitter>();
        bag.SFX_DeflateClick = go.AddComponent<StudioEventEmitter>();
        bag.Particle_DeflateClick = Under<ParticleSystem>(bag, "DeflateClick");
        bag.DrawSpeed = 1;
        lesson = Deserialized(go.AddComponent<Tutorial_BagDrawListener>());
        lesson.Tip_GrowPeriod = Under<RectTransform>(bag, "Tip_GrowPeriod");
        go.SetActive(true);
        return tutorial;
    }

    /// <summary>A tip that opens the spotlight, round or square, when it shows.</summary>
    static void Spot(GameObject tip, bool isCircle, Vector2 position, Vector2 size)
    {
        var light = Deserialized(tip.AddComponent<ControlSpotLight>());
        light.isCircle = isCircle;
        light.AnchorPos = position;
        light.Size = size;
        light.IsOnEnable = true;
        light.OnEnableType = SpotLightControlType.Open;
    }

    // ----- the hand card prefab -----

    /// <summary>The hand card: collider, sorting canvas, the sprite faded when consumed (its first child, holding
    /// the card face), entries, item picture, outline, trail and its fast discard and sell page.</summary>
    static Drag_HandCard HandCardPrefab(Transform prefabs)
    {
        var root = Under<BoxCollider2D>(prefabs, "HandCard");
        var card = Deserialized(root.gameObject.AddComponent<Drag_HandCard>());
        card.Canvas = root.gameObject.AddComponent<Canvas>();
        var sprite = Under<SpriteRenderer>(card, "Sprite");
        sprite.gameObject.AddComponent<AllIn1SpriteShader.AllIn1Shader>();
        card.FadeMaterial = new Material(Shader.Find("AllIn1SpriteShaders/AllIn1SpriteShader"));
        card.VFX_FadeSmoke = Under<ParticleSystem>(card, "VFX_FadeSmoke");
        card.Card = Under<RectTransform>(sprite, "Card");
        card.Disp_Card = CardFace(card.Card, "Disp_Card");
        card.EntryParent = Under<CanvasGroup>(card, "EntryParent").transform;
        card.CardPage = Under<RectTransform>(card, "CardPage").gameObject;
        card.Item = Under<Image>(card, "Item").gameObject;
        card.Card_Outline = Under<Image>(card, "Card_Outline").gameObject;
        card.Trail = Under<RectTransform>(card, "Trail").gameObject;
        card.MoneyPos = Under<RectTransform>(card, "MoneyPos");
        var page = Under<FastDiscardAndSell>(card, "FastDiscard");
        Under<Image>(page, "BG");
        page.Btn_FastDiscard = Under<Button>(page, "Btn_FastDiscard");
        page.Btn_FastSell = Under<Button>(page, "Sell");
        page.Sell = page.Btn_FastSell.gameObject;
        page.TMP_SellPrice = Under<TextMeshProUGUI>(page.Btn_FastSell, "SellPrice");
        page.CannotSell = Under<RectTransform>(page, "CannotSell").gameObject;
        page.TMP_CannotSell = Under<TextMeshProUGUI>(page, "CannotSellText");
        page.CannotMove = Under<RectTransform>(page, "CannotMove").gameObject;
        page.Discard = Under<RectTransform>(page, "Discard").gameObject;
        card.Script_FastDiscardAndSell = page;
        card.Page_FastDiscard = page.gameObject;
        card.MinPos = new Vector3(-10, -10);
        card.MaxPos = new Vector3(10, 10);
        return card;
    }

    /// <summary>The card face Disp_Card draws: frame, pictures by category, name, type and category badges, time
    /// labels, growth and effect text.</summary>
    static Disp_Card CardFace(Component parent, string name)
    {
        var face = Under<Disp_Card>(parent, name);
        face.OutSide = Under<Image>(face, "OutSide");
        face.Out = Under<Image>(face, "Out");
        face.Middle = Under<Image>(face, "Middle");
        face.EffectBG = Under<Image>(face, "EffectBG");
        face.PictureBG = Enumerable.Range(0, 3).Select(i => Under<RectTransform>(face, "PictureBG" + i).gameObject).ToArray();
        face.Pictures = Enumerable.Range(0, 2).Select(i => Under<RectTransform>(face, "Picture" + i).gameObject).ToArray();
        face.Pic_Spell = Under<Image>(face, "Pic_Spell");
        face.Pic_ItemBG = Under<Image>(face, "Pic_ItemBG");
        face.Pic_Item = Under<Image>(face, "Pic_Item");
        face.Shadow = Under<RectTransform>(face, "Shadow");
        face.Name_ItemOrSpell = Under<Image>(face, "Name_ItemOrSpell");
        face.Name_Derivative = Under<Image>(face, "Name_Derivative");
        face.TMP_Name = Under<TextMeshProUGUI>(face, "Name");
        face.Image_TypeBG = Under<Image>(Under<RectTransform>(face, "Type"), "TypeBG");
        face.TMP_Type = Under<TextMeshProUGUI>(face, "TypeText");
        face.Image_CategoryBG = Under<Image>(face, "CategoryBG");
        face.TMP_Category = Under<TextMeshProUGUI>(face, "Category");
        face.TimeLabels = Enumerable.Range(0, 3).Select(i => Under<Image>(face, "TimeLabel" + i)).ToArray();
        face.TMP_TimeLabel = Under<TextMeshProUGUI>(face, "TimeLabel");
        face.Growth = Under<RectTransform>(face, "Growth").gameObject;
        face.TMP_Growth = Under<TextMeshProUGUI>(face, "GrowthText");
        face.TMP_Effect = Under<TextMeshProUGUI>(face, "Effect");
        return face;
    }

    // ----- plain scene helpers -----

    /// <summary>A scene object: its fields are set before Awake, as a scene's are, then it wakes.</summary>
    static T Make<T>(Action<T> set = null) where T : Component
    {
        T component = Hidden<T>(typeof(T).Name);
        set?.Invoke(component);
        component.gameObject.SetActive(true);
        return component;
    }

    /// <summary>A component on an inactive object, its serialized fields as Unity's serializer leaves them.</summary>
    static T Hidden<T>(string name, params Type[] with) where T : Component
    {
        var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(with).ToArray());
        go.SetActive(false);
        return Deserialized(go.AddComponent<T>());
    }

    static GameObject Hidden(string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        return go;
    }

    static T Under<T>(Component parent, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return Deserialized(go.GetComponent<T>() ?? go.AddComponent<T>());
    }

    /// <summary>Unity's mouse message to the object under the pointer.</summary>
    static void Mouse(Component target, string message) =>
        target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, null);

    static Sprite Pic(string name)
    {
        var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// What Unity's serializer gives a scene object's serialized fields that the scene leaves empty: strings "",
    /// arrays and lists empty, a LocalizedString made. The stand-in's AddComponent is a plain constructor call, so
    /// the game's own components get that here.
    /// </summary>
    static T Deserialized<T>(T component) where T : Component
    {
        if (component.GetType().Assembly != typeof(GameFlowManager).Assembly) return component;
        for (Type t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsInitOnly || field.IsNotSerialized || field.GetValue(component) != null) continue;
                if (!field.IsPublic && !field.IsDefined(typeof(SerializeField))) continue;
                Type type = field.FieldType;
                if (type == typeof(string)) field.SetValue(component, "");
                else if (type.IsArray) field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(component, Activator.CreateInstance(type));
                else if (type == typeof(LocalizedString)) field.SetValue(component, new LocalizedString());
            }
        }
        return component;
    }
}
