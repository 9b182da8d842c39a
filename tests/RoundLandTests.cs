using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Manager;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A year of the game scene from its entry points: rounds ended with the end-round button until the fourth ends the
/// year, the year's KPI checked (met, paid with health, or the game lost), the conclusion's count-up, award and way to
/// the map, health and the time gauge exploding; and the land: an item moved, a crop grown and harvested to money,
/// a tile opened with the shovel and the land view zoomed and panned.
/// </summary>
public class RoundLandTests : GameTest
{
    GameFlowManager flow;
    LandManager lands;
    BagManager bag;
    MapManager map;
    Disp_Conclusion conclusion;
    UI_Btn_EndThisRound endRound;
    UI_HealKPI healKPI;
    UI_Disp_GameOver gameOver;
    UI_Disp_TimeExplode timeExplode;
    UI_Disp_TimeScale timeScale;
    Disp_DeckPage deckPage;

    static readonly PointerEventData Click = new PointerEventData(null);

    // ----- R4 -----

    [Fact]
    public void EndRoundButton_EndsEachRoundAndBeginsTheNext_TheFourthEndsTheYearOnceTheLandHasHarvested()
    {
        Scene();
        var roundEnds = new List<bool>();
        var roundBegins = new List<bool>();
        int yearEnds = 0;
        EventManager.AddListener<RoundEnd>(e => roundEnds.Add(e.IsTimeExlpode));
        EventManager.AddListener<RoundBegin>(e => roundBegins.Add(e.IsFirstRound));
        EventManager.AddListener<YearEnd>(e => yearEnds++);
        CardInfo corn = Card("Plant-1"); // grows in 2, pays 7
        lands.PlaceItem(new Vector2Int(1, 1), corn);
        Earn(45); // 5 short of the year's KPI of 50

        for (int round = 1; round <= 3; round++)
        {
            endRound.OnPointerDown(Click);
            Seconds(0.6f); // past the button's click cooldown
        }
        Assert.Equal(3, flow.PassedRounds);
        Assert.Equal(new[] { false, false, false }, roundBegins);
        Assert.Equal("End the year", endRound.TMP.text);
        Assert.Same(endRound.Sprite_EndYear, endRound.Btn.sprite);

        lands.AllGrow(2); // the corn ripens: its harvest waits in LandManager's queue
        endRound.OnPointerDown(Click);
        Seconds(0.6f);
        Assert.Equal(4, flow.PassedRounds);
        Assert.Equal(3, roundBegins.Count); // no fifth round
        Assert.Equal(1, yearEnds); // the KPI was checked after the harvest had paid it
        Assert.False(healKPI.gameObject.activeSelf);
        Assert.Equal((0, 2), (flow.GoalNeedMoney, flow.Money));
        Assert.True(bag.IsInOtherUI); // the conclusion is up

        endRound.OnPointerDown(Click); // out of the year: refused
        Seconds(0.6f);
        Assert.Equal(new[] { false, false, false, false }, roundEnds);
    }

    // ----- R5 -----

    [Fact]
    public void YearEnd_WithTheKPIShort_PaysTheRestWithHealth_ThenConcludes()
    {
        Scene();
        Earn(20); // 30 of the KPI of 50 left
        var yearEnds = new List<YearEnd>();
        EventManager.AddListener<YearEnd>(yearEnds.Add);

        flow.CheckYearEnd();
        EngineLoop.Frame();
        Assert.True(healKPI.gameObject.activeSelf);
        Assert.True(healKPI.YesPage.activeSelf);
        Assert.False(healKPI.NoPage.activeSelf);
        Assert.Equal("Pay 30 health?", healKPI.TMP_NeedHealth.text);
        Assert.Empty(yearEnds);

        healKPI.Yes();
        EngineLoop.Frame();
        Assert.False(healKPI.gameObject.activeSelf);
        Assert.Equal(70, flow.Health);
        Assert.Equal("70/100", flow.HealthSlider.TMP_Health.text);
        Assert.Equal((0, 0), (flow.GoalNeedMoney, flow.Money));
        Assert.Single(yearEnds);
        Assert.True(bag.IsInOtherUI); // the conclusion is up
    }

    [Fact]
    public void YearEnd_WithTheKPIShortAndNoMoreHealthThanIt_OffersOnlyGameOver()
    {
        Scene();
        flow.Health = 50; // not more than the 50 owed
        var yearEnds = new List<YearEnd>();
        EventManager.AddListener<YearEnd>(yearEnds.Add);

        flow.CheckYearEnd();
        Assert.False(healKPI.YesPage.activeSelf);
        Assert.True(healKPI.NoPage.activeSelf);

        healKPI.No();
        Assert.True(gameOver.GameOverPage.activeSelf);
        Assert.Empty(yearEnds);
        Assert.False(bag.IsInOtherUI); // no conclusion
    }

    // ----- R6 -----

    [Fact]
    public void Conclusion_CountsUpTheYear_PaysItsMoneyAwardOnceCounted_AndGoesOnToTheMap()
    {
        Scene();
        Earn(80);
        Assert.Equal(30, flow.Money); // the first 50 went to the KPI

        flow.CheckYearEnd();
        Btn_ConclusionAward money = conclusion.MoneyAward;
        Assert.Equal((ConclusionAwardType.Money, 40), (money.AwardType, money.AwardMoney));
        Assert.Equal("+40 coins", money.TMP_Name.text);
        Assert.Single(conclusion.Awards, a => a.AwardType == ConclusionAwardType.CardPack);
        money.OnClick(); // still counting: not yet to be taken
        Assert.Equal(30, flow.Money);

        Seconds(8f);
        Assert.Equal(("50", "80", "30"), (conclusion.TMP_KPI.text, conclusion.TMP_Income.text, conclusion.TMP_Profit.text));
        Assert.Equal(1f, conclusion.Btn_Confirm.transform.localScale.x); // the confirm button is out
        money.OnClick();
        EngineLoop.Frame();
        Assert.Equal(70, flow.Money);
        Assert.DoesNotContain(money, conclusion.Awards);

        conclusion.Btn_Confirm.GetComponent<Button>().onClick.Invoke();
        Assert.True(conclusion.Page_Reamin.activeSelf); // the card pack is still there
        Assert.False(map.Page.activeSelf);

        conclusion.GoToShop(); // the remaining-award page's "go on anyway"
        Seconds(1f);
        Assert.True(map.Page.activeSelf);
        Assert.False(conclusion.BlurBG.gameObject.activeSelf);
        Assert.True(lands.CannotInteract);
    }

    // ----- R7 -----

    [Fact]
    public void TimeGauge_OverItsLimitExplodes_TheYearsShieldFirst_ThenHealthOncePerRound_UntilTheGameIsLost()
    {
        Scene();
        flow.HealthPunish = 40;
        flow.Health = 70;

        Draw(2);
        Seconds(0.2f);
        Assert.Equal(11f / 12f, timeScale.Material_TimeScale.GetFloat("_FillAmount"), 3);
        Draw(2); // 4 over the limit of 3: the year's shield takes it
        Assert.Equal(70, flow.Health);
        Assert.False(flow.isYearTimeExplodeShiled);
        Assert.False(bag.CanDraw);
        Assert.Equal(PlayState.Playing, timeExplode.Director.state);

        flow.TriggerRoundBegin(false);
        Assert.Equal(0, flow.NowRoundTimeLabel);
        Draw(4);
        Draw(1); // one explosion a round
        Assert.Equal(30, flow.Health);
        Assert.Equal("30/100", flow.HealthSlider.TMP_Health.text);
        Assert.False(gameOver.GameOverPage.activeSelf);

        flow.TriggerRoundBegin(false);
        Draw(5);
        Assert.Equal(0, flow.Health);
        Assert.True(gameOver.GameOverPage.activeSelf);
    }

    // ----- L1 -----

    [Fact]
    public void OriginLand_AtTheEndOfARow_IsOpenedAtTheStart()
    {
        Scene(3, 5); // counted from 1: (0,2), the first row's last plot, and the centre (1,1)

        Assert.True(lands.GetLand(0, 2).IsActive);
        Assert.True(lands.GetLand(1, 1).IsActive);
        Assert.Equal(2, lands.GetAllActiveLands().Count);
    }

    [Fact]
    public void LandItem_PickedUpAndDroppedOnNothing_ReturnsToItsLand_AndMovesOrSwapsOnTheLandItWouldHit()
    {
        Scene(2, 4, 5); // (0,1), (1,0), (1,1) open
        CardInfo corn = Card("Plant-1");
        CardInfo bean = Card("Plant-2");
        lands.PlaceItem(new Vector2Int(1, 0), corn);
        lands.PlaceItem(new Vector2Int(1, 1), bean);
        Seconds(0.5f);
        Drag_LandItem cornItem = lands.GetLand(1, 0).thisItem;
        Drag_LandItem beanItem = lands.GetLand(1, 1).thisItem;

        // Unity sends the mouse messages to the item under the pointer. The drop's Physics2D raycast finds nothing
        // in the stand-in, so the drop targets are reached below through the calls OnMouseUp makes for each hit.
        Vector3 start = cornItem.transform.position;
        Input.SetMousePosition(start);
        Mouse(cornItem, "OnMouseDown");
        Assert.True(lands.isDragItem);
        Input.SetMousePosition(start + new Vector3(3, 1, 0));
        Mouse(cornItem, "OnMouseDrag");
        Assert.True(lands.DiscardTip.activeSelf);
        Assert.Equal(start.x + 3, cornItem.transform.position.x, 3); // follows the pointer
        Mouse(cornItem, "OnMouseUp");
        Assert.False(lands.isDragItem);
        Assert.False(lands.DiscardTip.activeSelf);
        Assert.Same(cornItem, lands.GetLand(1, 0).thisItem);
        Assert.Equal(new Vector3(0, 2.22f, -1), cornItem.transform.localPosition);

        // Dropped on the empty land (0,1): OnMouseUp's "Land" hit.
        cornItem.SetData(lands.GetLand(0, 1), new Vector2(0, 2.22f), corn);
        Assert.True(lands.GetLand(1, 0).IsEmpty);
        Assert.Same(cornItem, lands.GetLand(0, 1).thisItem);
        Assert.Equal(new Vector2Int(0, 1), cornItem.Coordinate);

        // Dropped on the bean: OnMouseUp's "Item" hit swaps the two.
        Land target = beanItem.ParentLand;
        beanItem.ClearBuff();
        beanItem.SetData(cornItem.ParentLand, new Vector2(0, 2.22f), bean);
        cornItem.SetData(target, new Vector2(0, 2.22f), corn);
        Assert.Same(cornItem, lands.GetLand(1, 1).thisItem);
        Assert.Same(beanItem, lands.GetLand(0, 1).thisItem);
        Assert.Same(lands.GetLand(1, 1).transform, cornItem.transform.parent);
    }

    [Fact]
    public void RandomForcePlace_CanDropACopyOnEveryOpenLand()
    {
        Scene(4, 5); // (1,0), (1,1) open

        lands.RandomForcePlace(Card("Plant-1"), 2);
        Seconds(0.5f);

        Assert.All(lands.GetAllActiveLands(), land => Assert.Equal("Plant-1", land.thisItem?.thisCardInfo.ID));
    }

    // ----- L2 -----

    [Fact]
    public void Crop_GrownToItsPeriod_IsHarvestedForItsIncome_PaidToTheGameFlowAndTheYearsTally()
    {
        Scene();
        var harvests = new List<Vector2Int>();
        EventManager.AddListener<HarvestEvt>(e => harvests.Add(e.coordinate));
        CardInfo corn = Card("Plant-1"); // grows in 2, pays 7
        lands.PlaceItem(new Vector2Int(1, 1), corn);
        Seconds(0.5f);
        Earn(50); // the KPI is met: the harvest is money

        lands.AllGrow(1);
        EngineLoop.Frame();
        Assert.Equal(1, corn.Growth);
        Assert.Equal(0, flow.Money);

        lands.AllGrow(1);
        Assert.Equal(0, flow.Money); // queued, paid on LandManager's next Update
        EngineLoop.Frame();
        Assert.Equal(7, flow.Money);
        Assert.Equal(new[] { new Vector2Int(1, 1) }, harvests);
        Assert.Equal((0, 1), (corn.Growth, corn.HarvestCounter));
        Assert.Equal(7, conclusion.Dictionary_CardIncome["Plant-1"]);
        Assert.Equal(57, conclusion.Income);
    }

    [Fact]
    public void Crop_HarvestedWithOneExtraHarvestLeft_BroadcastsAHarvestForEachPayout()
    {
        Scene();
        var harvests = new List<Vector2Int>();
        EventManager.AddListener<HarvestEvt>(e => harvests.Add(e.coordinate));
        lands.PlaceItem(new Vector2Int(1, 1), Card("Plant-1"));
        Seconds(0.5f);
        Earn(50);
        lands.ExtraHarvestTimes = 1;

        lands.AllGrow(1);
        EngineLoop.Frame();
        lands.AllGrow(1);
        EngineLoop.Frame();

        Assert.Equal(14, flow.Money); // paid twice
        Assert.Equal(2, harvests.Count);
    }

    // ----- L3 -----

    [Fact]
    public void Shovel_PaysItsPrice_OffersTheTilesNextToTheOpenLand_AndOpensTheOneClicked()
    {
        Scene(); // only the centre (1,1) is open
        var shovel = Shovel();
        EngineLoop.Frame();
        shovel.Appear(); // shown by the scene (nothing in src calls it); the price slides out once it has grown
        Seconds(0.5f);
        Assert.Equal("12<sprite=0>", shovel.TMP_Price.text);
        Earn(50 + 20);

        shovel.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(8, flow.Money);
        Assert.True(lands.IsExpandingLands);
        Assert.True(deckPage.ExpandLand.activeSelf);
        var offered = lands.lands.Values.Where(l => l.IsWaitForExpand).Select(l => l.Coordinate).OrderBy(c => c.x).ThenBy(c => c.y);
        Assert.Equal(new[] { new Vector2Int(0, 1), new Vector2Int(1, 0), new Vector2Int(1, 2), new Vector2Int(2, 1) }, offered);
        Assert.False(shovel.GetComponent<Button>().interactable);

        lands.GetLand(1, 2).OnMouseDown();
        Assert.True(lands.GetLand(1, 2).IsActive);
        Assert.False(lands.IsExpandingLands);
        Assert.False(deckPage.ExpandLand.activeSelf);
        Assert.Equal(2, lands.GetAllActiveLands().Count);
        Assert.DoesNotContain(lands.lands.Values, l => l.IsWaitForExpand);
        Assert.False(lands.GetLand(0, 1).GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(24, lands.GetNowExpandLandCost()); // the next shovel costs more
    }

    // ----- L4 -----

    [Fact]
    public void LandView_ZoomsWithTheWheelAndPansWithTheRightButton_WithinItsBounds()
    {
        Scene();
        var view = Inactive<Func_Land_AdjustView>("LandView");
        view.gameObject.AddComponent<RectTransform>();
        view.ScaleSlider = Add<Slider>();
        view.CanvasGroup_MoveLandTip = Add<CanvasGroup>();
        view.GoalTransform = new GameObject("LandContent").transform;
        view.MinScale = 0.5f;
        view.MaxScale = 1.5f;
        view.zoomSpeed = 0.1f;
        view.posMultiplier = 0.01f;
        view.MinPos = new Vector2(-2, -2);
        view.MaxPos = new Vector2(2, 2);
        view.gameObject.SetActive(true);
        EngineLoop.Frame();
        Assert.Equal(0.5f, view.ScaleSlider.value, 3);

        view.OnPointerEnter(Click);
        Input.SetAxis("Mouse ScrollWheel", 2f);
        EngineLoop.Frame();
        Assert.Equal(1.2f, view.GoalTransform.localScale.x, 3);
        EngineLoop.Run(5);
        Assert.Equal(new Vector3(1.5f, 1.5f, 1), view.GoalTransform.localScale);
        Assert.Equal(1f, view.ScaleSlider.value, 3);
        Input.SetAxis("Mouse ScrollWheel", -20f);
        EngineLoop.Frame();
        Assert.Equal(0.5f, view.GoalTransform.localScale.x, 3);
        Input.SetAxis("Mouse ScrollWheel", 0f);

        view.OnBeginDrag(At(0, 0)); // left button: no pan
        view.OnDrag(At(100, 0));
        Assert.Equal(Vector3.zero, view.GoalTransform.position);
        Input.SetMouseButton(1, true);
        view.OnBeginDrag(At(0, 0));
        view.OnDrag(At(100, -50));
        Assert.Equal(new Vector3(1, -0.5f, 0), view.GoalTransform.position);
        view.OnDrag(At(1000, -1000));
        view.OnEndDrag(At(1000, -1000));
        Assert.Equal(new Vector3(2, -2, 0), view.GoalTransform.position);
    }

    // ----- the game scene's objects, references set as the scene holds them -----

    /// <summary>
    /// The game scene with what these jobs read: the chosen archive, the game settings, the data (cards and the year's
    /// KPI handed in memory, as the loaders would fill them), the game flow with its health bar, time gauge and its
    /// explosion, a 3 x 3 land (the given origin tiles open; the centre by default), the bag and buffs, the end-round
    /// button, the KPI and game-over pages, the conclusion and the map. Then the first year begins as the map does when
    /// its first node is entered.
    /// </summary>
    void Scene(params int[] originLands)
    {
        LocalizationSettings.SetEntry("zh-CN", "Entry", "Entry-1", "丰收");
        LocalizationSettings.SetEntry("zh-CN", "UI", "EndRound", "End the round");
        LocalizationSettings.SetEntry("zh-CN", "UI", "EndYear", "End the year");
        LocalizationSettings.SetEntry("zh-CN", "UI", "HealKPI", "Pay {0} health?");
        LocalizationSettings.SetEntry("zh-CN", "UI", "Conclusion-AwardName-Money", "+{0} coins");

        GameScene.Save();
        GameScene.Game();
        Add<AddressableAssetManager>();
        GameScene.Records();
        Add<AchivementManager>();
        GameScene.Pictures();
        Make<Message>(m =>
        {
            m.Prefab_Message = Hidden("Prefab_Message").AddComponent<TextMeshProUGUI>();
            m.Parent_Message = new GameObject("Messages", typeof(RectTransform)).transform;
        });
        Make<InputManager>(i => i.BlackBG = Hidden("BlackBG"));
        GameScene.Data(d => d.KPI = new KPIData { YearDatas = new List<List<int>> { new List<int> { 50, 80 }, new List<int> { 200 }, new List<int> { 400 } } },
            GameScene.Card("Plant-1", "Item", growPeriod: 2, income: 7), GameScene.Card("Plant-2", "Item", growPeriod: 3, income: 4));

        timeExplode = Make<UI_Disp_TimeExplode>(t =>
        {
            t.Director = Add<PlayableDirector>();
            t.Ani_UI = Add<Animator>();
        });
        flow = GameScene.GameFlow(0, f => f.Display_HealthSub = Make<UI_Disp_HealthSub>(h => h.Director = Add<PlayableDirector>()));
        timeScale = flow.TimeScaleDisplay;
        lands = GameScene.Lands(set: l => l.OriginLandIndex = originLands.Length > 0 ? originLands : new[] { 5 });
        Add<CardManager>();
        bag = GameScene.Bag();
        GameScene.Buffs();
        deckPage = Make<Disp_DeckPage>(d => d.ExpandLand = Hidden("ExpandLandTip"));
        endRound = GameScene.EndRoundButton();
        Pages();
        conclusion = GameScene.Conclusion();
        map = GameScene.Map();
        EngineLoop.Frame(); // the managers' Start
        lands.InitLands(); // as LoadGame starts a new run
        EngineLoop.Frame();

        map.CloseMap(0); // the first node entered: the year and its first round begin
        Seconds(1f);
    }

    /// <summary>The KPI page (hidden until a year ends short) and the game-over page.</summary>
    void Pages()
    {
        healKPI = Inactive<UI_HealKPI>("HealKPI", typeof(RectTransform));
        healKPI.YesPage = Hidden("YesPage");
        healKPI.NoPage = Hidden("NoPage");
        healKPI.TMP_NeedHealth = Add<TextMeshProUGUI>();
        healKPI.LocalizedStr_NeedHealthFormat = new LocalizedString("UI", "HealKPI");
        flow.HealKPI = healKPI.gameObject;
        gameOver = Make<UI_Disp_GameOver>(g => g.GameOverPage = Hidden("GameOverPage"));
    }

    Btn_ExpandLand Shovel()
    {
        var go = new GameObject("Btn_ExpandLand", typeof(RectTransform), typeof(Button), typeof(MMPositionShaker));
        go.SetActive(false);
        var shovel = go.AddComponent<Btn_ExpandLand>();
        shovel.Price = Under<RectTransform>(go, "Price");
        shovel.TMP_Price = Under<TextMeshProUGUI>(go, "TMP_Price");
        shovel.NotEnoughMoney = Under<CanvasGroup>(go, "NotEnoughMoney");
        shovel.BG = Under<Image>(go, "BG");
        shovel.TMP_Title = Under<TextMeshProUGUI>(go, "Title");
        shovel.OutX = 80;
        shovel.SFX_Click = go.AddComponent<StudioEventEmitter>();
        shovel.SFX_Enter = go.AddComponent<StudioEventEmitter>();
        go.SetActive(true);
        return shovel;
    }

    // ----- what the player or the cards do -----

    /// <summary>Money earned as a card's effect pays it.</summary>
    static void Earn(int money)
    {
        MoneyChangeEvent evt = Events.MoneyChangeEvent;
        evt.ChangeValue = money;
        evt.Source = "[Land]Card";
        evt.SourceCard = null;
        evt.SourcePos = Vector3.zero;
        EventManager.Broadcast(evt);
    }

    /// <summary>A card drawn from the bag adds its time labels to the round.</summary>
    static void Draw(int timeLabel)
    {
        TimeLabelChangeEvent evt = Events.TimeLabelChangeEvent;
        evt.ChangeValue = timeLabel;
        evt.Source = "Card";
        EventManager.Broadcast(evt);
    }

    static CardInfo Card(string id) => DataManager.instance.GetCardByID(id);

    static PointerEventData At(float x, float y) => new PointerEventData(null) { position = new Vector2(x, y) };
}
