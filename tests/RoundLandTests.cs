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
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Playables;
using UnityEngine.Rendering.PostProcessing;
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
    GameObject assets;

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
    /// The game scene with what these jobs read: the chosen archive, the game settings, the data (cards and the
    /// year's KPI handed in memory, as the loaders would fill them), the game flow with its health bar and time
    /// gauge, a 3 x 3 land with its tile and item prefabs (the given origin tiles open; the centre by default), the
    /// hand, bag and buffs, the end-round button, the KPI and game-over pages, the conclusion with its award prefab and
    /// the map. Then the first year begins as the map does when its first node is entered.
    /// </summary>
    void Scene(params int[] originLands)
    {
        LocalizationSettings.SetEntry("zh-CN", "Entry", "Entry-1", "丰收");
        LocalizationSettings.SetEntry("zh-CN", "UI", "EndRound", "End the round");
        LocalizationSettings.SetEntry("zh-CN", "UI", "EndYear", "End the year");
        LocalizationSettings.SetEntry("zh-CN", "UI", "HealKPI", "Pay {0} health?");
        LocalizationSettings.SetEntry("zh-CN", "UI", "Conclusion-AwardName-Money", "+{0} coins");

        var save = Add<SaveManager>();
        save.NowChosenArchiveIndex = 1;
        ES3.Save("Info", new ArchiveInfo { Name = "farm" }, save.ArchiveSavePath);
        var gameManager = Inactive<GameManager>("GameManager");
        gameManager.versionText = Add<TextMeshProUGUI>();
        gameManager.gameObject.SetActive(true);
        Add<AddressableAssetManager>();
        Add<RecordManager>();
        Add<AchivementManager>();
        Images();
        var message = Inactive<Message>("Message");
        message.Prefab_Message = Hidden("Prefab_Message").AddComponent<TextMeshProUGUI>();
        message.Parent_Message = new GameObject("Messages", typeof(RectTransform)).transform;
        message.gameObject.SetActive(true);
        var input = Inactive<InputManager>("InputManager");
        input.BlackBG = Hidden("BlackBG");
        input.gameObject.SetActive(true);

        var data = Inactive<DataManager>("DataManager");
        data.CharacterNames = new List<string> { "StrongGrow" };
        data.CommonName = "Common";
        data.ValueTypeTable = ScriptableObject.CreateInstance<ValueTableData>();
        foreach (string name in new[] { "Name", "Type" })
            data.ValueTypeTable.ValueTable.Add(new ValueTableData.ValueAndType { valName = name, type = ValType.String });
        data.RangeTable = ScriptableObject.CreateInstance<RangeTableData>();
        data.RangeTable.RangeTable = new List<RangeTableData.RangeAttribute>
        {
            new RangeTableData.RangeAttribute { rangeName = "CardCollection", CanFilter = true },
        };
        data.OriginDeckData = ScriptableObject.CreateInstance<OriginDeckData>();
        data.SellParameter = ScriptableObject.CreateInstance<SellParameterData>();
        data.SellParameter.BasePrices = new[] { 3, 6, 9, 12, 15 };
        data._entries.Add(new Class_Entry("Entry-1", "", "")); // the keyword table, which every card text is read against
        data.KPI = new KPIData { YearDatas = new List<List<int>> { new List<int> { 50, 80 }, new List<int> { 200 }, new List<int> { 400 } } };
        data.gameObject.SetActive(true);
        data._cardCollection.Cards.Add(Plant("Plant-1", growPeriod: 2, income: 7));
        data._cardCollection.Cards.Add(Plant("Plant-2", growPeriod: 3, income: 4));

        flow = GameFlow();
        Lands(originLands.Length > 0 ? originLands : new[] { 5 });
        Add<CardManager>();
        bag = Inactive<BagManager>("BagManager");
        bag.skeletonGraphic = Add<SkeletonGraphic>();
        bag.TMP_ExplodePercent = Add<TextMeshProUGUI>();
        bag.gameObject.SetActive(true);
        Buffs();
        deckPage = Inactive<Disp_DeckPage>("DeckPage");
        deckPage.ExpandLand = Hidden("ExpandLandTip");
        deckPage.gameObject.SetActive(true);
        EndRoundButton();
        Pages();
        Conclusion();
        Map();
        EngineLoop.Frame(); // the managers' Start
        lands.InitLands(); // as LoadGame starts a new run
        EngineLoop.Frame();

        map.CloseMap(0); // the first node entered: the year and its first round begin
        Seconds(1f);
    }

    GameFlowManager GameFlow()
    {
        var volume = Add<PostProcessVolume>("GameVolume");
        volume.profile.AddSettings<Vignette>();
        var gamePost = Inactive<Disp_PostProcess>("GamePostProcess");
        gamePost.postProcessVolume = volume;
        gamePost.gameObject.SetActive(true);
        var displayManager = Inactive<DisplayManager>("DisplayManager");
        displayManager.GamePostPorcess = gamePost;
        displayManager.MainCameraScanlines = Add<ScanlinesEffect>("Main Camera");
        foreach (string name in new[] { "ThisRoundExplodeDie", "HealthDown30" })
        {
            var post = Inactive<Disp_PostProcess>(name);
            post.Name = name;
            post.postProcessVolume = volume;
            post.gameObject.SetActive(true);
            displayManager.PostProcessList.Add(post);
        }
        displayManager.gameObject.SetActive(true);

        var health = Inactive<UI_Disp_HealthBar>("HealthBar");
        health.Bar = Add<MMProgressBar>();
        health.TMP_Health = Add<TextMeshProUGUI>();
        health.Green = Add<UI_Disp_KPI_SliderColor>("Green");
        health.Green.Image_Fill = health.Green.gameObject.AddComponent<Image>();
        health.BarBG = Add<Image>("BarBG");
        health.Ani_HealthShield = Add<Animator>("HealthShield");
        health.isMainDisplay = true;
        health.gameObject.SetActive(true);

        var kpi = Inactive<UI_ShowGlobalValue>("KPIDisplay");
        kpi.TMP_Money = Add<TextMeshProUGUI>();
        kpi.TMP_KPIGoal = Add<TextMeshProUGUI>();
        kpi.TMP_YearCount = Add<TextMeshProUGUI>();
        kpi.KPIGoalAni = Add<Animator>();
        kpi.KPIFloatText = new GameObject("KPIFloatText", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<Display_FloatText>();
        kpi.Tip_Exclaimination = Hidden("Tip_Exclaimination");
        kpi.DisplayBar_KPI = Add<MMProgressBar>();
        kpi.gameObject.SetActive(true);

        var disaster = Inactive<Display_Disaster>("Disaster");
        disaster.RoundDisplay = Hidden("RoundDisplay");
        disaster.gameObject.SetActive(true);

        timeScale = Inactive<UI_Disp_TimeScale>("TimeScale");
        timeScale.Material_TimeScale = new Material(Shader.Find("UI/Default"));
        timeScale.gameObject.SetActive(true);
        timeExplode = Inactive<UI_Disp_TimeExplode>("TimeExplode");
        timeExplode.Director = Add<PlayableDirector>();
        timeExplode.Ani_UI = Add<Animator>();
        timeExplode.gameObject.SetActive(true);
        var healthSub = Inactive<UI_Disp_HealthSub>("HealthSub");
        healthSub.Director = Add<PlayableDirector>();
        healthSub.gameObject.SetActive(true);

        var flow = Inactive<GameFlowManager>("GameFlowManager");
        flow.NeedRandomSeed = false;
        flow.HealthSlider = health;
        flow.UI_KPIDisplay = kpi;
        flow.Display_Disaster = disaster;
        flow.TimeScaleDisplay = timeScale;
        flow.Display_HealthSub = healthSub;
        flow.WholeGameKPIMultiplier = 1f;
        flow.KPIVerStageMultiplier = new List<float> { 0f, 0f, 0f };
        flow.GO_IsEnterEndlessMode = Hidden("GO_IsEnterEndlessMode");
        flow.gameObject.SetActive(true);
        return flow;
    }

    void Images()
    {
        var images = Inactive<ImageManager>("ImageManager");
        images.Cursors = Enumerable.Range(0, 8).Select(_ => new Texture2D(4, 4)).ToList();
        images.MouseDetect = Add<Disp_MouseCursorUpdate>();
        images.CardPictures = new List<Sprite> { Pic("Card"), Pic("Spell") };
        images.LandItemDetail_NameBG = Enumerable.Range(0, 5).Select(i => Pic("NameBG" + i)).ToArray();
        images.LandItemDetail_TypeBG = Enumerable.Range(0, 7).Select(i => Pic("TypeBG" + i)).ToArray();
        images.TypeDic = new[] { "Plant", "Animal", "Insect", "Fungi", "Mineral", "Nest", "DisasterInsect" };
        images.LocalizedTypeDic = new LocalizedString[7];
        images.Conclusion_AwardNodeIcon = Enumerable.Range(0, 35).Select(i => Pic("Award" + i)).ToList();
        images.gameObject.SetActive(true);
    }

    /// <summary>The 3 x 3 land from its tile prefab, with the item prefab and the drag's discard tip.</summary>
    void Lands(int[] originLands)
    {
        var tile = new GameObject("Prefab_Land", typeof(SpriteRenderer), typeof(BoxCollider2D));
        var land = tile.AddComponent<Land>();
        land.Collider = tile.GetComponent<BoxCollider2D>();
        land.DownLand = Under<SpriteRenderer>(tile, "DownLand");
        land.UnactiveSprite = Under<SpriteRenderer>(tile, "Unactive");
        land.LandDownSprite = Under<SpriteRenderer>(tile, "LandDown");
        land.LandExpandSprite = Under<SpriteRenderer>(tile, "LandExpand");
        land.LandSprite = Under<SpriteRenderer>(tile, "LandSprite");
        land.SeasonSprites = Enumerable.Range(0, 12).Select(i => Pic("Season" + i)).ToArray();
        land.Shaker = tile.AddComponent<MMPositionShaker>();
        AsPrefab(tile);

        lands = Inactive<LandManager>("LandManager");
        lands.rows = 3;
        lands.columes = 3;
        lands.OriginLandIndex = originLands;
        lands.StartPlants = new List<string> { "" };
        lands.RoundMaxHarvestCount = 10;
        lands.AllGrowMultiplier = 1;
        lands.Prefab_Land = land;
        lands.Parent_Land = new GameObject("Lands").transform;
        lands.Prefab_LandItem = LandItemPrefab();
        lands.DiscardTip = Hidden("DiscardTip");
        lands.DiscardIcon = Add<Animator>("DiscardIcon").transform;
        lands.VFX_AllGrow = Add<ParticleSystem>("VFX_AllGrow");
        lands.gameObject.SetActive(true);
    }

    /// <summary>The land item prefab: its picture and shadow, growth bar, plant info, count-back badge, quick
    /// sell/discard page, detail page, float text and effects.</summary>
    Drag_LandItem LandItemPrefab()
    {
        var go = new GameObject("Prefab_LandItem", typeof(Animator), typeof(BoxCollider2D));
        AsPrefab(go);
        var item = go.AddComponent<Drag_LandItem>();
        item.Collider = go.GetComponent<BoxCollider2D>();
        item.Canvas = Under<Canvas>(go, "Canvas");
        item.MoneyPos = Under<RectTransform>(go, "MoneyPos");
        item.Picture = Under<Image>(go, "Picture");
        item.Shadow = Under<RectTransform>(go, "Shadow");
        item.Picture_Sprite = Under<SpriteRenderer>(go, "PictureSprite");
        item.CountBack = Under<RectTransform>(go, "CountBack").gameObject;
        item.TMPPop_CountBack = Under<Disp_TMP_Pop>(go, "CountBackPop");
        item.TMPPop_CountBack._tmp = item.TMPPop_CountBack.gameObject.AddComponent<TextMeshProUGUI>();
        item.Slider_Growth = Under<Slider>(go, "Slider_Growth");
        item.TMP_GrowthSlider = Under<TextMeshProUGUI>(go, "TMP_GrowthSlider");
        item.DisplayBar_Growth = Under<MMProgressBar>(go, "DisplayBar_Growth");
        item.Slider_Growth_Marks = Enumerable.Range(0, 5).Select(i => Under<RectTransform>(go, "Mark" + i)).ToList();
        item.PlantInfo = Under<RectTransform>(go, "PlantInfo").gameObject;
        item.TMP_PlantInfo_Growth = Under<TextMeshProUGUI>(go, "TMP_PlantInfo_Growth");
        item.TMP_PlantInfo_HarvestIncome = Under<TextMeshProUGUI>(go, "TMP_PlantInfo_HarvestIncome");
        item.GO_HarvestNumMax = Under<RectTransform>(go, "HarvestNumMax").gameObject;
        item.TMP_HarvestNumMax = Under<TextMeshProUGUI>(go, "TMP_HarvestNumMax");
        item.TMP_HarvestRemain = Under<TextMeshProUGUI>(go, "TMP_HarvestRemain");
        item.PlantLock = Under<RectTransform>(go, "PlantLock").gameObject;
        item.PlantGrowthUp = Under<RectTransform>(go, "PlantGrowthUp").gameObject;
        item.Lock = Under<RectTransform>(go, "Lock").gameObject;
        item.Trail = Under<RectTransform>(go, "Trail").gameObject;
        item.Page_FastDiscard = Under<RectTransform>(go, "Page_FastDiscard").gameObject;
        var fast = Under<FastDiscardAndSell>(go, "FastDiscardAndSell");
        fast.TMP_SellPrice = Under<TextMeshProUGUI>(fast.gameObject, "TMP_SellPrice");
        fast.TMP_CannotSell = Under<TextMeshProUGUI>(fast.gameObject, "TMP_CannotSell");
        fast.CannotSell = Under<RectTransform>(fast.gameObject, "CannotSell").gameObject;
        fast.Sell = Under<RectTransform>(fast.gameObject, "Sell").gameObject;
        fast.CannotMove = Under<RectTransform>(fast.gameObject, "CannotMove").gameObject;
        fast.Discard = Under<RectTransform>(fast.gameObject, "Discard").gameObject;
        item.Script_FastDiscardAndSell = fast;
        var detail = Under<Disp_LandItem_DetailPage>(go, "DetailPage");
        detail.gameObject.AddComponent<CanvasGroup>();
        detail.TMP_Detail_Name = Under<TextMeshProUGUI>(detail.gameObject, "Name");
        detail.TMP_Detail_Effect = Under<TextMeshProUGUI>(detail.gameObject, "Effect");
        detail.TMP_Detail_Type = Under<TextMeshProUGUI>(detail.gameObject, "Type");
        detail.BG = Under<RectTransform>(detail.gameObject, "BG");
        detail.Image_NameBG = Under<Image>(detail.gameObject, "NameBG");
        detail.Image_TypeBG = Under<Image>(detail.gameObject, "TypeBG");
        detail.EntryParent = Under<RectTransform>(detail.gameObject, "Entries");
        detail.Prefab_Entry = Under<Disp_Entry>(detail.gameObject, "Prefab_Entry");
        detail.Prefab_Entry.TMP_Text = detail.Prefab_Entry.gameObject.AddComponent<TextMeshProUGUI>();
        detail.Prefab_Entry.gameObject.SetActive(false);
        item.DetailPage = detail;
        var floatText = new GameObject("FloatText", typeof(RectTransform), typeof(CanvasGroup));
        floatText.transform.SetParent(go.transform, false);
        item.Disp_FloatText = floatText.AddComponent<Display_FloatText>();
        item.Disp_FloatText.TMP_TextUGUI = Under<TextMeshProUGUI>(floatText, "Text");
        item.VFX_Place = Under<ParticleSystem>(go, "VFX_Place");
        item.VFX_Grow = Under<ParticleSystem>(go, "VFX_Grow");
        item.VFX_Harvest = Under<ParticleSystem>(go, "VFX_Harvest");
        item.VFX_PickUp = Under<ParticleSystem>(go, "VFX_PickUp");
        item.VFX_Smoke = Under<ParticleSystem>(go, "VFX_Smoke");
        return item;
    }

    void Buffs()
    {
        var buffs = Inactive<BuffManager>("BuffManager");
        buffs.BuffDisplayHandler = buffs.gameObject.AddComponent<BuffDisplayHandler>();
        buffs.gameObject.SetActive(true);
    }

    void EndRoundButton()
    {
        var go = new GameObject("Btn_EndRound", typeof(RectTransform), typeof(StudioEventEmitter));
        go.SetActive(false);
        endRound = go.AddComponent<UI_Btn_EndThisRound>();
        endRound.LightImage = Add<Image>("Light");
        endRound.TMP_Text = Add<TextMeshProUGUI>();
        endRound.Tip = Add<UI_Disp_Explain>("Tip");
        endRound.TMP_TipText = Add<TextMeshProUGUI>();
        endRound.Btn = Add<Image>("Btn");
        endRound.Btn_Light = Add<Image>("Btn_Light");
        endRound.Sprite_EndRound = Pic("EndRound");
        endRound.Sprite_EndRoundLight = Pic("EndRoundLight");
        endRound.Sprite_EndYear = Pic("EndYear");
        endRound.Sprite_EndYearLight = Pic("EndYearLight");
        endRound.TMP = Add<TextMeshProUGUI>();
        endRound.Localstr_EndRound = new LocalizedString("UI", "EndRound");
        endRound.LocalStr_EndYear = new LocalizedString("UI", "EndYear");
        go.SetActive(true);
    }

    /// <summary>The KPI page (hidden until a year ends short) and the game-over page.</summary>
    void Pages()
    {
        var go = new GameObject("HealKPI", typeof(RectTransform));
        go.SetActive(false);
        healKPI = go.AddComponent<UI_HealKPI>();
        healKPI.YesPage = Hidden("YesPage");
        healKPI.NoPage = Hidden("NoPage");
        healKPI.TMP_NeedHealth = Add<TextMeshProUGUI>();
        healKPI.LocalizedStr_NeedHealthFormat = new LocalizedString("UI", "HealKPI");
        flow.HealKPI = go;

        gameOver = Inactive<UI_Disp_GameOver>("GameOver");
        gameOver.GameOverPage = Hidden("GameOverPage");
        gameOver.gameObject.SetActive(true);
    }

    /// <summary>The year-end page: its numbers, income list, award row with the award prefab, confirm button and
    /// the page for awards left behind.</summary>
    void Conclusion()
    {
        conclusion = Inactive<Disp_Conclusion>("Conclusion");
        conclusion.ConclusionPage = Add<Animator>("ConclusionPage");
        conclusion.BlurBG = Add<RawImage>("BlurBG");
        conclusion.SFX_ConclusionAppear = Add<StudioEventEmitter>();
        conclusion.TMP_KPI = Text("TMP_KPI");
        conclusion.TMP_Income = Text("TMP_Income");
        conclusion.TMP_Profit = Text("TMP_Profit");
        conclusion.NormalAwardMoney = new[] { 40, 60, 80, 100 };
        conclusion.DisasterAwardMoney = new[] { 50, 70, 90, 110 };
        conclusion.BossAwardMoney = new[] { 100, 200, 300 };
        conclusion.Str_Origins = new[] { "", "Cataclysm", "Disaster", "Year bonus" };
        conclusion.LocalStr_Origins = new LocalizedString[4];
        conclusion.Str_PackLevels = new[] { "I", "II", "III", "IV", "V" };
        conclusion.LocalStr_PackLevels = new LocalizedString[5];
        conclusion.Page_Reamin = Hidden("Page_Remain");
        conclusion.ConsumeLog = Add<ConsumeLog>();
        var log = Inactive<Disp_IncomeLog>("IncomeLog");
        log.scrollRect = Add<ScrollRect>();
        log.canvasGroup = log.gameObject.AddComponent<CanvasGroup>();
        log.Prefab_Log = Hidden("Prefab_Log").AddComponent<TextMeshProUGUI>();
        log.Parent_Log = new GameObject("Logs", typeof(RectTransform)).transform;
        log.gameObject.SetActive(true);
        conclusion.IncomeLog = log;
        conclusion.Prefab_Award = AwardPrefab();
        conclusion.Parent_Award = new GameObject("Awards", typeof(RectTransform)).transform;

        var confirm = new GameObject("Btn_Confirm", typeof(RectTransform), typeof(Button));
        confirm.SetActive(false);
        conclusion.Btn_Confirm = confirm.AddComponent<Btn_ConfirmToShop>();
        conclusion.Btn_Confirm.Conclusion = conclusion;
        conclusion.Btn_Confirm.BG = Add<Image>("ConfirmBG");
        conclusion.Btn_Confirm.SFX_Click = confirm.AddComponent<StudioEventEmitter>();
        confirm.SetActive(true);
        conclusion.gameObject.SetActive(true);
    }

    Btn_ConclusionAward AwardPrefab()
    {
        var go = new GameObject("Prefab_Award", typeof(RectTransform), typeof(Animator), typeof(Button), typeof(Display_UI_Hover));
        AsPrefab(go);
        var award = go.AddComponent<Btn_ConclusionAward>();
        award.Icon = Under<Image>(go, "Icon");
        award.Icon.gameObject.AddComponent<Shadow>();
        award.Icon.gameObject.AddComponent<Outline>();
        award.TMP_Name = Under<TextMeshProUGUI>(go, "Name");
        award.GO_Origin = Under<RectTransform>(go, "Origin").gameObject;
        award.TMP_Origin = Under<TextMeshProUGUI>(go, "TMP_Origin");
        award.Names = Enumerable.Repeat("", 7).ToList();
        award.SFX_Appear = go.AddComponent<StudioEventEmitter>();
        award.SFX_Click = go.AddComponent<StudioEventEmitter>();
        award.SFX_Enter = go.AddComponent<StudioEventEmitter>();
        return award;
    }

    void Map()
    {
        map = Inactive<MapManager>("MapManager");
        map.gameObject.AddComponent<Animator>();
        map.NodeNum = new List<int> { 8, 8, 8 };
        map.UnknownPossibility = new[] { 30, 10, 20, 10 };
        map.UnknownPossibilityIncrease = new[] { 5, 5, 5, 5 };
        map.Content = new GameObject("Content").transform;
        map.TMP_Year = Add<TextMeshProUGUI>();
        map.Page = Hidden("MapPage");
        map.Animator_UI = Add<Animator>("UI");
        map.Btn_Back = Hidden("Btn_Back");
        map.Btn_BackShop = Hidden("Btn_BackShop");
        map.EndlessModeHandler = Inactive<Map_EndlessMode>("EndlessMode");
        map.gameObject.SetActive(true);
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

    /// <summary>Unity's mouse message to the object under the pointer.</summary>
    static void Mouse(Drag_LandItem item, string message) =>
        typeof(Drag_LandItem).GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(item, null);

    static CardInfo Card(string id) => DataManager.instance.GetCardByID(id);

    static PointerEventData At(float x, float y) => new PointerEventData(null) { position = new Vector2(x, y) };

    /// <summary>A plant as the card table holds it, initialized as the loader does.</summary>
    static CardInfo Plant(string id, int growPeriod, int income)
    {
        var card = new CardInfo(id, id, "Item", 1, 1, "Plant", "Common", growPeriod, income, "", "", 1);
        card.Character = "Common";
        card.EffectParameters = new List<int>();
        card.OriginEffectParameters = new List<int>();
        card.Init();
        return card;
    }

    /// <summary>A prefab is an asset: its scripts wake only in the copies made of it.</summary>
    void AsPrefab(GameObject go)
    {
        if (assets == null) assets = Hidden("Assets");
        go.transform.SetParent(assets.transform, false);
    }

    static TextMeshProUGUI Text(string name) => new GameObject(name, typeof(RectTransform)).AddComponent<TextMeshProUGUI>();

    static T Inactive<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    static GameObject Hidden(string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        return go;
    }

    static T Under<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static Sprite Pic(string name)
    {
        var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }
}
