using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Manager;
using MoreMountains.Feedbacks;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The smaller jobs of a run, each from its entry point: a box opened at a chest node (W1), a pendant's effect
/// running while it is owned and its save and load, and a disaster's while it is shown (W4), a buff's lifetime in
/// rounds and in draws (W5), the tutorial's first steps (U1), a developer tool's button and a hand card quick-sold
/// (C5).
/// </summary>
public class MiscJobTests : GameTest
{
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
        Assert.Empty(Exceptions);
    }

    // ----- W4 -----

    [Fact]
    public void Pendant_Gained_ShowsInTheBar_PaysOnEachRoundBegin_UntilItIsDestroyed()
    {
        GameFlowManager flow = Scene();
        PendantManager pendants = GameScene.PendantBar();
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
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void Pendants_SavedAndLoaded_ComeBackInTheBarAndPayAgain()
    {
        Scene();
        PendantManager pendants = GameScene.PendantBar();
        EngineLoop.Frame();
        pendants.AddPendant(DataManager.instance.GetPendantByID("P-Coin"));
        string path = SaveManager._instance.ArchiveSavePath;
        GameSave save = Events.GameSave; // a map node's autosave: the broadcast, then the node's own keys
        save.path = path;
        EventManager.Broadcast(save);
        ES3.Save("LastNodeType", MapNodeType.Normal, path);

        Restart();
        GameFlowManager flow = Scene();
        pendants = GameScene.PendantBar();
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
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void DisasterYear_RunsTheDisastersEffectAtEachRoundBegin_UntilTheYearEnds()
    {
        GameFlowManager flow = Scene();
        EngineLoop.Frame();
        flow.Money = 20;

        flow.SetDisaster(GameScene.Pendant("Locusts", "RoundBegin<Global,Money,-7>#Watch(Type,Animal)<Global,Money,-3>", "Disaster")); // the map's disaster node
        flow.DisasterHandler(); // the year begins
        flow.TriggerRoundBegin(true);
        flow.TriggerRoundBegin(false);
        Assert.Equal(6, flow.Money);

        flow.HandleConclusionAndDisaster(); // the year ends
        flow.TriggerRoundBegin(true);
        Assert.Equal(6, flow.Money);
        Assert.Empty(Exceptions);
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
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void DrawBuff_AddedForTwoDraws_TakesHoldAtOnce_AndIsUndoneByTheSecondDraw()
    {
        GameFlowManager flow = Scene("Item-Flower", "Item-Flower");
        TextMeshProUGUI line = BuffManager.instance.BuffDisplayHandler.TMP_Lines[0];
        EngineLoop.Frame();

        // A played card's effect: two more time labels for the next two draws.
        EffectHandle.ExecuteResult("AddBuffWithDrawCount(Global,None,TimeLabelLimit,2;2)", "[Play]Card", out _);
        Assert.Equal(5, flow.TimeLabelLimit);
        Assert.EndsWith("TimeLabelLimit 2 (2)", line.text);

        BagManager.Instance.DrawCard(false, ""); // the bag clicked
        Assert.Equal(5, flow.TimeLabelLimit);
        Assert.EndsWith("TimeLabelLimit 2 (1)", line.text);

        BagManager.Instance.DrawCard(false, ""); // its 4 time labels land under the buff's limit of 5
        Assert.True(BagManager.Instance._canDraw);
        Assert.Equal(3, flow.TimeLabelLimit);
        Assert.Empty(BuffManager.instance.DrawBuffs);
        Assert.False(line.gameObject.activeSelf);
        Assert.Equal(2, CardManager.Instance.HandCards.Count);
        Assert.Empty(Exceptions);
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
        Assert.Empty(Exceptions);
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
        Assert.Empty(Exceptions);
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
        Assert.Empty(Exceptions);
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
        GameScene.Save();
        GameScene.Game();
        Add<AddressableAssetManager>();
        Add<AchivementManager>();
        GameScene.Records();
        GameScene.Pictures();
        Data(originDeck);
        GameFlowManager flow = GameScene.GameFlow();
        Common.CommonFunc.initialized = false;
        GameScene.Hand();
        GameScene.Bag();
        LocalizationSettings.SetEntry("zh-CN", "UI", "This", "This ");
        LocalizationSettings.SetEntry("zh-CN", "UI", "Next", "Next ");
        LocalizationSettings.SetEntry("zh-CN", "UI", "Round", "round");
        GameScene.Buffs();
        return flow;
    }

    /// <summary>
    /// DataManager with the origin deck and, as its loaders would hand them in: the cards (an item and spells of 2, 0,
    /// 0, 1 and 1 time labels), the KPIs, a pendant paying 5 coins at each round's begin and the chest node's event,
    /// whose one choice opens the first box type; names from the string tables.
    /// </summary>
    static void Data(string[] originDeck)
    {
        LocalizationSettings.SetEntry("zh-CN", "Pendant", "P-Coin-Name", "Coin purse");
        DataManager data = GameScene.Data(d => d.OriginDeckData.OriginCardNames = originDeck.ToList(),
            GameScene.Card("Item-Flower", "Item", timeLabel: 2), GameScene.Card("Spell-Rain", timeLabel: 0),
            GameScene.Card("Spell-Sun", timeLabel: 0), GameScene.Card("Spell-Wind"), GameScene.Card("Spell-Gold"));
        data.KPI = new KPIData { YearDatas = new List<List<int>> { new List<int> { 50, 80 }, new List<int> { 200 }, new List<int> { 400 } } };
        data._pendantCollection.Pendant.Add(GameScene.Pendant("P-Coin", "RoundBegin<Global,Money,5>"));
        data._MapEvents.Add(new Class_MapEvent
        {
            ID = "Box", Name = "Box", Content = "", Choices = new List<MapEventChoice> { new MapEventChoice("Open", "OpenBox(0)") },
        });
    }

    /// <summary>The end-round button with the input and land queues its press goes through.</summary>
    static UI_Btn_EndThisRound EndRoundButton()
    {
        Make<InputManager>(i => i.BlackBG = Hidden("BlackBG"));
        Make<LandManager>();
        return GameScene.EndRoundButton();
    }

    /// <summary>MapManager with its event page (one choice slot) and the box page of the chest node.</summary>
    static MapManager EventMap(Display_Box box) => GameScene.Map(m =>
    {
        m.Choices = new List<Map_EventChoice> { GameScene.Choice() };
        m.display_Box = box;
    });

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
        var box = Inactive<Display_Box>("Display_Box", typeof(RectTransform), typeof(Animator));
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
        var spot = Inactive<Display_UI_SpotLight>("SpotLight", typeof(RectTransform));
        spot.CircleLight = Under<RectTransform>(spot, "Circle");
        spot.RectLight = Under<RectTransform>(spot, "Rect");
        var overlay = spot.gameObject.AddComponent<CanvasGroup>();
        overlay.alpha = 0;
        spot.gameObject.SetActive(true);

        var intro = Inactive<Tutorial_Bag>("Tutorial_Bag", typeof(RectTransform));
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
        bag = go.AddComponent<Tutorial_BagDraw>();
        bag.skeletonGraphic = Under<SkeletonGraphic>(bag, "Skeleton");
        bag.SFX_Click = go.AddComponent<StudioEventEmitter>();
        bag.SFX_Hover = go.AddComponent<StudioEventEmitter>();
        bag.SFX_DeflateClick = go.AddComponent<StudioEventEmitter>();
        bag.Particle_DeflateClick = Under<ParticleSystem>(bag, "DeflateClick");
        bag.DrawSpeed = 1;
        lesson = go.AddComponent<Tutorial_BagDrawListener>();
        lesson.Tip_GrowPeriod = Under<RectTransform>(bag, "Tip_GrowPeriod");
        go.SetActive(true);
        return tutorial;
    }

    /// <summary>A tip that opens the spotlight, round or square, when it shows.</summary>
    static void Spot(GameObject tip, bool isCircle, Vector2 position, Vector2 size)
    {
        var light = tip.AddComponent<ControlSpotLight>();
        light.isCircle = isCircle;
        light.AnchorPos = position;
        light.Size = size;
        light.IsOnEnable = true;
        light.OnEnableType = SpotLightControlType.Open;
    }
}
