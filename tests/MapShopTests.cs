using System.Collections.Generic;
using System.Linq;
using Common;
using Manager;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The map and the shop of the game scene, each job from its entry point: the map generated on a seed and a node
/// entered, a map event resolved, a disaster and a boss year chosen on the map, the shop opened, bought from (a card,
/// and a scratch card that opens the lottery) and refreshed, the frog poked to chat, and cards and land items sold.
/// </summary>
public class MapShopTests : GameTest
{
    GameFlowManager flow;
    DataManager data;
    MapManager map;
    // Exceptions thrown by a script: the engine logs them and the frame goes on, as in Unity.
    readonly List<string> exceptions = new List<string>();

    public MapShopTests()
    {
        Debug.MessageLogged += OnLog;
    }

    void OnLog(LogType type, string text)
    {
        if (type == LogType.Exception) exceptions.Add(text);
    }

    public override void Dispose()
    {
        Debug.MessageLogged -= OnLog;
        base.Dispose();
    }

    [Fact]
    public void Map_GeneratedOnASeed_IsTheSameForTheSeed_WithItsFixedColumnsAndTheStageBosses()
    {
        Scene();
        Seed(20240611);
        Generate();
        string layout = Layout();
        EngineLoop.Frame();

        Assert.Equal(Enumerable.Range(1, 24), map.Nodes.Select(n => n.Pos.x).Distinct());
        Assert.All(map.Nodes.Where(n => n.Pos.x == 1 || n.Pos.x == 9), n => Assert.Equal(MapNodeType.Normal, n.NodeType));
        Assert.Equal(new[] { new Vector2Int(8, 3), new Vector2Int(16, 3), new Vector2Int(24, 3) },
            map.Nodes.Where(n => n.NodeType == MapNodeType.Boss).Select(n => n.Pos));
        Assert.Equal(new[] { 1, 2, 3 }, map.BossData.Select(b => b.Level)); // a boss of each stage's pool
        // Every node shown, with a dashed line to each of its next nodes; only the first column can be entered.
        var shown = Displays();
        Assert.Equal(map.Nodes.Count, shown.Count);
        Assert.All(shown, d => Assert.Equal(d.NextNodes.Count, d.GetComponentsInChildren<HandDrawnDashedLine>().Length));
        Assert.Equal(shown.Where(d => d.CoordinateX == 1), shown.Where(d => d.CanInteract));

        Seed(20240611);
        Generate();
        Assert.Equal(layout, Layout());
        // This seed draws a chest just before the third stage's middle chest, a column whose type is fixed.
        Seed(4);
        Generate();
        Assert.NotEqual(layout, Layout());
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    [Fact]
    public void Map_EnteringAFirstNode_SavesThere_OpensItsNextNodesAndBeginsTheYear()
    {
        Scene();
        Seed(99);
        map.GenerateMap();
        map.OpenMap(false);
        EngineLoop.Frame();
        var years = new List<YearBegin>();
        EventManager.AddListener<YearBegin>(years.Add);

        var first = Displays().Where(d => d.CoordinateX == 1).ToList();
        first[0].OnMouseDown();
        Seconds(1f);

        Assert.True(first[0].isPassed);
        Assert.All(first.Skip(1), d => Assert.False(d.CanInteract));
        Assert.All(first[0].NextNodes, d => Assert.True(d.CanInteract));
        Assert.Equal(MapNodeType.Normal, Assert.Single(map.NodeRecords).Type);
        string path = SaveManager._instance.ArchiveSavePath;
        Assert.Equal(MapNodeType.Normal, ES3.Load<MapNodeType>("LastNodeType", path));
        Assert.True(ES3.KeyExists("MapManager", path));
        Assert.Single(years);
        Assert.Equal(1, flow.PassedYears);
        Assert.Equal(120, flow.GoalNeedMoney);
        Assert.False(map.Page.activeSelf);
        Assert.True(CardManager.Instance.CanInteract);
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    [Fact]
    public void MapEvent_OfTheStage_TurnsToItsNextPageByChoice_AndItsExitChoiceClosesThePageForTheMap()
    {
        Scene();
        Seed(3);
        map.GenerateMap();
        map.OpenMap(false);
        EngineLoop.Frame();

        Displays().First(d => d.CoordinateX == 1).MapNodeClickHandler(MapNodeType.Event); // an unknown node's draw
        Seconds(0.5f);

        // The one first-stage event (not the sub-page, the box or the second stage's), choices from the last slot back.
        Assert.Equal("Well", map.NowEventID);
        Assert.Equal("Well-Name", map.TMP_EventTitle.text);
        Assert.True(map.EventPage.activeSelf);
        Assert.Equal(new[] { "Well-Choice2-Description", "Well-Choice1-Description" }, map.Choices.Select(c => c.TMP_Choice.text));
        Assert.False(map.MapCanInteract);
        Assert.Equal(1, flow.PassedYears);

        map.Choices[1].GetComponent<Button>().onClick.Invoke(); // "Turn": the event's first branch
        Seconds(0.5f);
        Assert.Equal("Well-1", map.NowEventID);
        Assert.Equal("Well-1-Content", map.TMP_EventContent.text);
        Assert.False(map.Choices[1].gameObject.activeSelf);

        map.Choices[0].GetComponent<Button>().onClick.Invoke(); // "Exit"
        Seconds(1f);
        Assert.False(map.EventPage.activeSelf);
        Assert.True(map.MapCanInteract);
        Assert.Empty(data.GetMapEventsByStage(0)); // used: not drawn again
        Assert.Contains("Well选择了选项[1]", map.GameNodeLog);
        Assert.Contains("Well-1选择了选项[1]", map.GameNodeLog);
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    [Fact]
    public void DisasterNode_DrawsAStageDisasterForTheYear_BossNodeSetsTheStageBossForThreeTimesTheKPI()
    {
        Scene();
        Seed(11);
        map.GenerateMap();
        map.OpenMap(false);
        EngineLoop.Frame();
        var node = Displays().First(d => d.CoordinateX == 1);

        node.MapNodeClickHandler(MapNodeType.Debuff);
        Seconds(0.5f);
        PendantInfo disaster = flow.Disaster;
        Assert.Equal(("Disaster", 1), (disaster.Combo, disaster.Level));
        Assert.True(disaster.HaveGain);
        Assert.DoesNotContain(disaster, data.GetDisaster()); // not drawn again this run
        Assert.True(flow.isDisasterYear);
        Assert.Same(disaster, flow.Display_Disaster.NowDisaster);
        Assert.Equal(170, flow.GoalNeedMoney); // 100 × (1 + 0.2 stage + 0.5 disaster)
        Assert.Equal(MapNodeType.Debuff, map.NodeRecords.Last().Type);
        Assert.Contains(disaster.ID, map.NodeRecords.Last().Log);

        flow.HandleConclusionAndDisaster(); // the year ends
        node.MapNodeClickHandler(MapNodeType.Boss);
        Seconds(0.5f);
        Assert.Same(map.BossData[0], flow.Disaster);
        Assert.True(flow.isBoss);
        Assert.Equal(1, flow.BossYear);
        Assert.True(flow.Display_Disaster.GO_Boss.activeSelf);
        Assert.Equal(720, flow.GoalNeedMoney); // 200 × 3 × (1 + 0.2)
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    [Fact]
    public void Shop_OpenedFromTheMap_IsStockedFromTheDataWithOneItemFree_AndClosingGoesBackToTheMap()
    {
        Scene();
        UI_Shop shop = Shop();
        Seed(5);
        var states = new List<int>();
        EventManager.AddListener<MoneyStateChange>(e => states.Add(e.index));

        map.OpenAllShop(true);
        EngineLoop.Frame();

        Assert.True(shop.Page.activeSelf);
        Assert.True(map.Btn_BackShop.activeSelf);
        Assert.Equal(new[] { 1 }, states);
        var cards = shop.Generater.Commodity_Cards;
        var pendants = shop.Generater.Commodity_Pendants;
        Assert.Equal(2, cards.Select(c => c.Card.ID).Distinct().Count());
        Assert.All(cards, c => Assert.Contains(c.Card.ID, new[] { "Spell-1", "Spell-2", "Spell-3", "Spell-4" }));
        Assert.Equal(2, pendants.Select(c => c.Pendant.ID).Distinct().Count());
        Assert.Equal(cards[0].Card.Name, cards[0].CardDisplay.TMP_Name.text);
        // Cards cost the level's pack price, pendants the pendant price, health its price; one of them is free.
        var prices = cards.Select(c => (c.Price, List: 5)).Concat(pendants.Select(c => (c.Price, List: 8)))
            .Append((shop.Generater.Commodity_Health.Price, List: 6)).ToList();
        Assert.Single(prices, p => p.Price == 0);
        Assert.All(prices.Where(p => p.Price > 0), p => Assert.Equal(p.List, p.Price));
        Assert.Equal("<sprite=0>0", Shop_SharedItem.instance.Commodities.Single(c => c.Price == 0).TMP_Price.text);
        Assert.Equal("-2", Shop_SharedItem.instance.Btn_UpdateShop.TMP_Price.text);
        Assert.Equal("Welcome", Shop_SharedItem.instance.Frog.Chat.TMP_Text.text);

        shop.Btn_CloseShop();
        Assert.True(map.Page.activeSelf);
        Assert.False(map.MapCanInteract);
        Seconds(1.5f);
        Assert.True(map.MapCanInteract);
        Assert.False(shop.Page.activeSelf);
        Assert.Equal(new[] { 1, 2 }, states);
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    [Fact]
    public void ShopCard_Bought_GoesToTheBagForItsPrice_ASecondClickAndAPendantTooDearBuyNothing()
    {
        Scene();
        UI_Shop shop = Shop();
        Seed(5);
        map.OpenAllShop(true);
        EngineLoop.Frame();
        flow.Money = 12;
        var card = shop.Generater.Commodity_Cards.First(c => c.Price > 0);
        var pendant = shop.Generater.Commodity_Pendants.First(c => c.Price > 0);

        card.OnPointerClick(null);
        card.OnPointerClick(null);
        pendant.OnPointerClick(null);

        Assert.Equal(new[] { card.Card.ID }, BagManager.Instance.allCardsInBag.Select(c => c.ID));
        Assert.Equal(7, flow.Money);
        Assert.Equal(5, Shop_SharedItem.instance.NowTurnOver);
        Assert.Equal(5, RecordManager.instance.TotalShopConsumeMoney);
        Assert.False(card.rectTransform.gameObject.activeSelf); // sold out
        Assert.Empty(PendantManager.instance.allPendant);
        Assert.True(pendant.rectTransform.gameObject.activeSelf);
        Assert.Equal("Not enough", Shop_SharedItem.instance.Frog.Chat.TMP_Text.text);
        Assert.Contains("商店花费5购买了", map.GameNodeLog);
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    [Fact]
    public void ShopRefresh_RestocksTheShopWhileTheOldStockSlidesOut_ForARisingPrice()
    {
        Scene();
        UI_Shop shop = Shop();
        Seed(5);
        map.OpenAllShop(true);
        EngineLoop.Frame();
        flow.Money = 20;
        var shared = Shop_SharedItem.instance;
        string[] before = shared.CardList1.Select(c => c.Card.ID).ToArray();

        shared.Btn_UpdateShop.Purchase();

        Assert.Equal(18, flow.Money);
        Assert.Equal(before, shared.CardList2.Select(c => c.Card.ID)); // the old stock, sliding out
        Assert.False(shared.CanInteract);
        Assert.Equal("-" + Mathf.RoundToInt(Mathf.Pow(3, 2 * 1.3f)), shared.Btn_UpdateShop.TMP_Price.text);
        shared.Btn_UpdateShop.Purchase(); // not while the stock moves
        Assert.Equal(18, flow.Money);
        Seconds(1f);
        Assert.True(shared.CanInteract);
        Assert.Equal(shared.PendantsOriginPos, shared.Pendants.anchoredPosition);
        Assert.All(shared.CardList1, c => Assert.Equal(5, c.Price));
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    [Fact]
    public void ShopScratchCard_Bought_OpensTheScratchLotteryItsPurchaseIsWiredTo()
    {
        Scene();
        UI_Shop shop = Shop();
        BingoAndScratch lottery = Lottery();
        var ticket = Under<Shop_Commodity_ScratchCard>(shop.Generater.AllCommodity, "ScratchCard");
        Commodity(ticket);
        ticket.Price = 4;
        ticket.OnPurchase.AddListener(lottery.OpenScratch); // wired in the scene
        Seed(5);
        map.OpenAllShop(true);
        EngineLoop.Frame();
        flow.Money = 10;

        ticket.OnPointerClick(null);

        Assert.Equal(6, flow.Money);
        Assert.True(lottery.BlackBG.activeSelf);
        Assert.True(lottery.Scratch.gameObject.activeSelf);
        Assert.Equal(100, lottery.Scratch.Icons.Sum(i => i.Money)); // a prize drawn and laid under the mask
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    [Fact]
    public void Frog_PokedOnItsLeft_SaysALineOfThatStateAndPlaysItsAnimationThenIdles()
    {
        Scene();
        Shop();
        Seed(5);
        map.OpenAllShop(true);
        EngineLoop.Frame();
        Frog_InteractHandler frog = Shop_SharedItem.instance.Frog;
        frog.transform.position = new Vector3(5, 0, 0);
        Input.SetMousePosition(new Vector3(1, 0, 0));

        frog.OnPointerDown(null);

        Assert.True(frog.Chat.ChatBubble.activeSelf);
        Assert.Contains(frog.Chat.TMP_Text.text, new[] { "Ouch", "Hey" });
        var skeleton = frog.GetComponent<Spine.Unity.SkeletonGraphic>();
        Assert.Equal("Poke_L", skeleton.AnimationState.GetCurrent(0).Animation.Name);
        Seconds(1.2f);
        Assert.Equal("idle", skeleton.AnimationState.GetCurrent(0).Animation.Name);
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    [Fact]
    public void SellPage_ListsTheBagAndTheLand_AndSellsTheChosenCardAndLandItemForTheirPrices()
    {
        Scene(landRows: 1);
        UI_Shop shop = Shop();
        var bag = BagManager.Instance;
        bag.AddCard(data.GetCardByID("Spell-1"));
        bag.AddCard(data.GetCardByID("Spell-2"));
        CardInfo crop = Place(new Vector2Int(0, 1), "Item-1");
        Seed(5);
        map.OpenAllShop(true);
        EngineLoop.Frame();
        flow.Money = 10;

        shop.OpenSellPage();
        Seconds(0.5f);
        SellManager sell = SellManager.instance;
        Assert.Equal(new[] { "Spell-1", "Spell-2" }, sell.BagCards.Select(c => c.Card.ID));
        Assert.Equal(new[] { false, true }, sell.LandItems.Values.OrderBy(l => l.Coordinate.y).Select(l => l.HaveItem));

        sell.BagCards[0].OnPointerClick(null);
        sell.LandItems[new Vector2Int(0, 1)].OnMouseDown();
        Assert.Equal("9", sell.TMP_SumPrice.text); // level 1 card 3, level 2 item 6
        sell.SellCard();

        Assert.Equal(19, flow.Money);
        Assert.Equal(new[] { "Spell-2" }, bag.allCardsInBag.Select(c => c.ID));
        Assert.True(LandManager.instance.GetLand(0, 1).IsEmpty);
        Assert.DoesNotContain(crop, LandManager.instance.Items);
        Assert.Equal("0", sell.TMP_SumPrice.text);
        Assert.Contains("出售获得了9金币", map.GameNodeLog);
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    // ----- the game scene's objects, references set as the scene holds them -----

    /// <summary>The game scene with the managers the map and shop read: the chosen archive, the game settings, the
    /// data (handed in memory, as the loaders would fill it), the game flow, the land, cards, bag and pendants, and the
    /// map with its node prefab.</summary>
    void Scene(int landRows = 0)
    {
        var save = Add<SaveManager>();
        save.NowChosenArchiveIndex = 1;
        ES3.Save("Info", new ArchiveInfo { Name = "farm" }, save.ArchiveSavePath);

        var gameManager = Inactive<GameManager>("GameManager");
        gameManager.versionText = Add<TextMeshProUGUI>();
        gameManager.gameObject.SetActive(true);
        Add<AddressableAssetManager>();
        Add<RecordManager>();

        var images = Inactive<ImageManager>("ImageManager");
        images.Cursors = Enumerable.Range(0, 6).Select(_ => new Texture2D(4, 4)).ToList();
        images.MouseDetect = Add<Disp_MouseCursorUpdate>();
        images.Boss = new[] { Pic("Boss") };
        images.Card_Outside = new[] { Pic("Outside") };
        images.Card_Out = new[] { Pic("Out") };
        images.Card_Middle = new[] { Pic("Middle") };
        images.Card_EffectBG = new[] { Pic("EffectBG") };
        images.Card_NameBG = Enumerable.Range(1, 5).Select(i => Pic("NameBG" + i)).ToArray();
        images.Card_Spell_TimeLabelBG = Enumerable.Range(1, 5).Select(i => Pic("SpellTimeLabel" + i)).ToArray();
        images.Card_CategoryColor = new[] { Color.cyan, Color.green, Color.gray };
        images.CategoryDic = new[] { "Spell", "Item", "Derivative" };
        images.LocalizedCategoryDic = new UnityEngine.Localization.LocalizedString[3];
        images.TypeDic = System.Enum.GetNames(typeof(CardType));
        images.LocalizedTypeDic = new UnityEngine.Localization.LocalizedString[images.TypeDic.Length];
        images.LandItemDetail_NameBG = Enumerable.Range(1, 5).Select(i => Pic("DetailName" + i)).ToArray();
        images.LandItemDetail_TypeBG = images.TypeDic.Select(t => Pic("DetailType" + t)).ToArray();
        images.gameObject.SetActive(true);

        data = Inactive<DataManager>("DataManager");
        data.CharacterNames = new List<string> { "StrongGrow" };
        data.CommonName = "Common";
        data.BossStageStart = 0;
        data.OriginDeckData = ScriptableObject.CreateInstance<OriginDeckData>();
        data.SellParameter = ScriptableObject.CreateInstance<SellParameterData>();
        data.SellParameter.BasePrices = new[] { 3, 6, 9, 12, 15 };
        data.SellParameter.BaseDerivativePrices = new[] { 1, 2, 3, 4, 5 };
        data.ValueTypeTable = ScriptableObject.CreateInstance<ValueTableData>();
        data.ValueTypeTable.ValueTable.Add(new ValueTableData.ValueAndType { valName = "Name", type = ValType.String });
        data.ValueTypeTable.ValueTable.Add(new ValueTableData.ValueAndType { valName = "Type", type = ValType.String });
        data._entries.Add(new Class_Entry("Entry-1", "Consume", ""));
        for (int i = 1; i <= 4; i++)
        {
            var card = new CardInfo("", "Spell-" + i, "Spell", 1, 1, "Mineral", "", 0, 0, "", "", 1) { Character = "Common" };
            card.EffectParameters = new List<int>();
            card.OriginEffectParameters = new List<int>();
            data._cardCollection.Cards.Add(card);
        }
        data._cardCollection.Cards.Add(new CardInfo("", "Item-1", "Item", 1, 2, "Plant", "", 3, 5, "", "", 0)
            { Character = "Common", EffectParameters = new List<int>(), OriginEffectParameters = new List<int>() });
        for (int i = 1; i <= 3; i++)
            data._pendantCollection.Pendant.Add(new PendantInfo("", "P-" + i, "", "Common", 1, "", "", "") { CanGainByPack = 1 });
        data.KPI = new KPIData { YearDatas = new List<List<int>> { new List<int> { 100, 200 }, new List<int> { 300 }, new List<int> { 400 } } };
        for (int stage = 1; stage <= 3; stage++)
            foreach (string v in new[] { "a", "b" })
            {
                data._disasterCollection.Pendant.Add(Disaster($"Boss-{stage}{v}", "Boss", "Common", stage));
                data._disasterCollection.Pendant.Add(Disaster($"Disaster-{stage}{v}", "Disaster", "All", stage));
            }
        data._MapEvents.AddRange(new[]
        {
            Event("Well", "1", "Turn", "Exit"),
            Event("Well-1", "1", "Exit"),
            Event("Tower", "2", "Exit"),
            Event("Box", "0", "Exit"),
        });
        data.gameObject.SetActive(true);
        // As the loaders leave each entry after Awake read it.
        data._cardCollection.Cards.ForEach(c => c.Init());
        data._pendantCollection.Pendant.ForEach(p => p.Init());
        data._disasterCollection.Pendant.ForEach(p => p.Init());

        flow = GameFlow();
        flow.KPIVerStageMultiplier = new List<float> { 0.2f, 0.4f, 0.6f };
        flow.KPIDisasterMultiplier = new List<float> { 0.5f, 0.5f, 0.5f };
        flow.WholeGameKPIMultiplier = 1f;
        flow.WholeGameKPIDisasterMultiplier = 1f;

        var land = Inactive<LandManager>("LandManager");
        land.rows = landRows;
        land.columes = 2;
        land.Prefab_Land = LandPrefab();
        land.Parent_Land = new GameObject("Lands").transform;
        land.gameObject.SetActive(true);
        foreach (Land plot in land.lands.Values) plot.Active();
        Add<CardManager>();
        var bag = Inactive<BagManager>("BagManager");
        bag.skeletonGraphic = Add<Spine.Unity.SkeletonGraphic>();
        bag.TMP_ExplodePercent = Add<TextMeshProUGUI>();
        bag.Prefab_BagCard = CardView(Under<RectTransform>(Prefabs().gameObject, "BagCard").gameObject);
        bag.Parent_BagCard = new GameObject("BagCards", typeof(RectTransform)).transform;
        bag.gameObject.SetActive(true);
        Add<PendantManager>();

        map = Inactive<MapManager>("MapManager");
        map.gameObject.AddComponent<Animator>();
        map.NodeNum = new List<int> { 8, 8, 8 };
        map.BossData = new List<PendantInfo> { null, null, null };
        map.UnknownPossibility = new[] { 30, 10, 20, 10 };
        map.UnknownPossibilityIncrease = new[] { 5, 5, 5, 5 };
        map.MapNodeSprites = Enumerable.Range(0, 7).Select(i => Pic(((MapNodeType)i).ToString())).ToArray();
        map.Prefab_Node = NodePrefab();
        map.Parent_Node = new GameObject("Nodes").transform;
        map.Content = new GameObject("Content").transform;
        map.TMP_Year = Add<TextMeshProUGUI>();
        map.Page = Hidden("MapPage");
        map.Animator_UI = Add<Animator>("UI");
        map.Btn_Back = Hidden("Btn_Back");
        map.Btn_BackShop = Hidden("Btn_BackShop");
        map.Slider = Inactive<Map_Slider>("MapSlider");
        map.Slider.MapSlider = Add<Slider>();
        map.Slider.ScrollContent = map.Content;
        map.Slider.Map1Limit = new[] { 0f, 20000f };
        map.Slider.gameObject.SetActive(true);
        map.EndlessModeHandler = Inactive<Map_EndlessMode>("EndlessMode");
        // The event page: its screen, title, content, picture, two choice slots, and the overlays it waits for.
        map.EventPage = Hidden("EventPage");
        map.EventScreen = Hidden("EventScreen");
        map.EventScreenTime = 0.4f;
        map.EventCamera = new GameObject("EventCamera", typeof(Camera)).AddComponent<CameraManualRender>();
        map.TMP_EventTitle = Add<TextMeshProUGUI>();
        map.TMP_EventContent = Add<TextMeshProUGUI>();
        map.Image_EventPic = Add<Image>();
        images.MapEventPictures = new List<Sprite> { Pic("Event") };
        map.Choices = new List<Map_EventChoice> { Choice(), Choice() };
        map.BingoAndScratchHandler = Inactive<BingoAndScratch>("BingoAndScratch");
        map.BingoAndScratchHandler.BlackBG = Hidden("BlackBG");
        map.display_Box = Inactive<Display_Box>("Box");
        map.gameObject.SetActive(true);
        EngineLoop.Frame(); // the managers' Start, before LoadGame starts the run
    }

    /// <summary>The shop of the game scene: its page (hidden behind the map) with the stock, the refresh button and
    /// the frog, the shared shop state with its prices, the stock generator with the award screens it draws from, and
    /// the frog's states.</summary>
    UI_Shop Shop()
    {
        data._frogStates.AddRange(new[]
        {
            Frog("Enter", "Welcome", "Wave"),
            Frog("CannotAfford", "Not enough", "Shake"),
            Frog("PokeLeft", "Ouch$Hey", "Poke_L"),
            Frog("PokeRight", "Ouch$Hey", "Poke_R"),
        });
        Add<Disp_DeckPage>();
        var awards = Inactive<AwardManager>("AwardManager");
        awards.CardCollection = Inactive<Award_CardCollection>("Award_CardCollection");
        awards.CardCollection.Pack = AwardPack();
        awards.PendantCollection = Inactive<Award_PendantCollection>("Award_PendantCollection");
        awards.PendantCollection.Pack = AwardPack();
        awards.gameObject.SetActive(true);
        awards.CardCollection.gameObject.SetActive(true);
        awards.PendantCollection.gameObject.SetActive(true);

        var ui = Inactive<UI_Shop>("UI_Shop");
        ui.Page = Hidden("ShopPage");
        ui.Page.AddComponent<Canvas>();
        ui.Animator_UI = map.Animator_UI;
        ui.Animator_Shop = Add<Animator>("ShopAnimator");
        ui.Map = map.Page;
        ui.Page_Sell = SellPage().gameObject;

        var frog = Under<Frog_InteractHandler>(ui.Page, "Frog");
        frog.gameObject.AddComponent<Spine.Unity.SkeletonGraphic>();
        frog.IsNeedChat = true;
        frog.TriggerAniProbability = 100;
        frog.IdleIntervalTime = 30;
        frog.Chat = Under<Frog_Chat>(ui.Page, "Chat");
        frog.Chat.TMP_Text = Under<TextMeshProUGUI>(frog.Chat.gameObject, "Text");
        frog.Chat.ChatBubble = Under<RectTransform>(frog.Chat.gameObject, "Bubble").gameObject;
        frog.Chat.ChatBubble.SetActive(false);
        ui.FrogSkeleton = frog.GetComponent<Spine.Unity.SkeletonGraphic>();

        var shared = Inactive<Shop_SharedItem>("Shop_SharedItem");
        shared.Frog = frog;
        shared.needFrog = true;
        shared.BlackBG = Hidden("BlackBG");
        shared.TMP_Turnover = Add<TextMeshProUGUI>();
        shared.CardPackPrice = new[] { 5, 10, 20, 40 };
        shared.PendantPrice = new[] { 8, 16, 32, 64 };
        shared.RefreshPriceInterval = 2;
        shared.HealthPrice = 6;
        shared.HealthPricePlusInterval = 3;
        shared.BuyFree = 1;
        shared.PendantsOriginPos = new Vector2(0, 0);
        shared.PendantsNewPos = new Vector2(0, 300);
        shared.PendantsMoveY = -300;
        shared.CardsOriginPos = new Vector2(0, -200);
        shared.CardsNewPos = new Vector2(0, 100);
        shared.CardsMoveY = -500;

        var generator = Inactive<Shop_Generate>("Shop_Generate");
        generator.AllCommodity = Under<RectTransform>(ui.Page, "AllCommodity").gameObject;
        generator.Stage1CardPossibility = new List<float> { 100, 0, 0, 0 };
        generator.Stage1PendantPossibility = new List<float> { 100, 0, 0, 0 };
        generator.CardHanging = new[] { Pic("Hanging1"), Pic("Hanging2"), Pic("Hanging3"), Pic("Hanging4") };
        generator.Award_CardCollection = awards.CardCollection;
        generator.Award_PendantCollection = awards.PendantCollection;
        shared.Shop_Generate = generator;
        ui.Generater = generator;

        shared.Pendants = Under<RectTransform>(generator.AllCommodity, "Pendants");
        shared.Pendants2 = Under<RectTransform>(generator.AllCommodity, "Pendants2");
        shared.Cards = Under<RectTransform>(generator.AllCommodity, "Cards");
        shared.Cards2 = Under<RectTransform>(generator.AllCommodity, "Cards2");
        shared.PendantsList1 = new List<Shop_Commodity_Pendant> { ShopPendant(shared.Pendants, generator), ShopPendant(shared.Pendants, generator) };
        shared.PendantsList2 = new List<Shop_Commodity_Pendant> { ShopPendant(shared.Pendants2, generator), ShopPendant(shared.Pendants2, generator) };
        shared.CardList1 = new List<Shop_Commodity_Card> { ShopCard(shared.Cards, generator), ShopCard(shared.Cards, generator) };
        shared.CardList2 = new List<Shop_Commodity_Card> { ShopCard(shared.Cards2, generator), ShopCard(shared.Cards2, generator) };
        generator.Commodity_Pendants = shared.PendantsList1;
        generator.Commodity_Cards = shared.CardList1;

        var health = Under<Shop_Commodity_Health>(generator.AllCommodity, "Health");
        Commodity(health);
        health.HealthBar = Inactive<UI_Disp_HealthBar>("ShopHealthBar");
        health.HealthBar.Bar = Add<MMProgressBar>();
        health.HealthBar.TMP_Health = Add<TextMeshProUGUI>();
        health.HealthBarCanvasGroup = health.HealthBar.gameObject.AddComponent<CanvasGroup>();
        health.PriceUpTip = Hidden("PriceUpTip");
        health.FreeTip = Hidden("FreeTip");
        generator.Commodity_Health = health;
        shared.Commodities = shared.CardList1.Cast<Shop_Commodity>().Concat(shared.PendantsList1).Append(health).ToList();

        var refresh = Under<Btn_UpdateShop>(ui.Page, "Btn_UpdateShop");
        refresh.gameObject.AddComponent<Animator>();
        refresh.gameObject.AddComponent<MoreMountains.Feedbacks.MMPositionShaker>();
        refresh.SFX_Update = refresh.gameObject.AddComponent<FMODUnity.StudioEventEmitter>();
        refresh.TMP_Price = Under<TextMeshProUGUI>(refresh.gameObject, "Price");
        refresh.Explain = Hidden("Explain");
        shared.Btn_UpdateShop = refresh;
        generator.Btn_UpdateShop = refresh;

        shared.gameObject.SetActive(true);
        generator.gameObject.SetActive(true);
        ui.gameObject.SetActive(true);
        map.UI_Shop = ui;
        EngineLoop.Frame();
        return ui;
    }

    static FrogState Frog(string id, string lines, string animation) =>
        new FrogState { ID = id, ChatContent = lines, AnimationName = new List<string> { animation } };

    /// <summary>The lottery of the game scene with its scratch card page (a sure prize of 100).</summary>
    BingoAndScratch Lottery()
    {
        var scratch = Inactive<Scratch_Generate>("Scratch");
        scratch.Prize = new[] { 0, 100 };
        scratch.PrizePossibilities = new[] { 0f, 100f };
        scratch.Mask = Under<RawImage>(scratch.gameObject, "Mask");
        scratch.Erase = scratch.Mask.gameObject.AddComponent<EraseMask>();
        scratch.Erase.Mask = scratch.Mask;
        scratch.Page_HaveMoney = Hidden("Page_HaveMoney");
        scratch.Page_None = Hidden("Page_None");
        scratch.VFX_HaveMoney = Hidden("VFX_HaveMoney");
        scratch.Btn_Ok = Hidden("Btn_Ok");
        scratch.MMF_Shaker = Add<MoreMountains.Feedbacks.MMPositionShaker>();
        scratch.IconSprites = new[] { Pic("Pig"), Pic("Carrot"), Pic("Egg") };
        scratch.Icons = Enumerable.Range(0, 3).Select(i =>
        {
            var icon = Add<Scratch_Icon>("Icon" + i);
            icon.Icon = Add<Image>();
            icon.TMP_Coin = Add<TextMeshProUGUI>();
            icon.MMF = Add<MoreMountains.Feedbacks.MMF_Player>();
            return icon;
        }).ToArray();
        scratch.SumNumberPop = Add<Disp_Appear_Pop>();
        scratch.TMP_SumMoney = Add<TextMeshProUGUI>();
        var lottery = Inactive<BingoAndScratch>("BingoAndScratch");
        lottery.BlackBG = Hidden("BlackBG");
        lottery.Scratch = scratch;
        lottery.gameObject.SetActive(true);
        map.BingoAndScratchHandler = lottery;
        return lottery;
    }

    /// <summary>An award screen's pack, which the award screens set up at Start.</summary>
    static CardPack AwardPack()
    {
        var pack = new GameObject("CardPack", typeof(RectTransform)).AddComponent<CardPack>();
        pack.Display_ShineImage = Under<RectTransform>(pack.gameObject, "Shine");
        return pack;
    }

    /// <summary>What every shop item has: its price text and the swinging, hovered picture.</summary>
    static void Commodity(Shop_Commodity item)
    {
        item.TMP_Price = Under<TextMeshProUGUI>(item.gameObject, "Price");
        item.rectTransform = Under<RectTransform>(item.gameObject, "Picture");
        item.OnMouseTransform = item.rectTransform;
    }

    static Shop_Commodity_Card ShopCard(Transform parent, Shop_Generate generator)
    {
        var slot = Under<Shop_Commodity_Card>(parent.gameObject, "Card");
        Commodity(slot);
        slot.Generater = generator;
        slot.CardHanging = Under<Image>(slot.gameObject, "Hanging");
        slot.GO_FreeTip = Under<RectTransform>(slot.gameObject, "FreeTip").gameObject;
        slot.CardDisplay = CardView(Under<RectTransform>(slot.rectTransform.gameObject, "Disp_Card").gameObject);
        return slot;
    }

    static Shop_Commodity_Pendant ShopPendant(Transform parent, Shop_Generate generator)
    {
        var slot = Under<Shop_Commodity_Pendant>(parent.gameObject, "Pendant");
        Commodity(slot);
        slot.Generater = generator;
        slot.PendantPicture = Under<Image>(slot.rectTransform.gameObject, "Picture");
        slot.GO_FreeTip = Under<RectTransform>(slot.gameObject, "FreeTip").gameObject;
        return slot;
    }

    /// <summary>A card view (Disp_Card): frame, picture, name, type, category and time label.</summary>
    static Disp_Card CardView(GameObject go)
    {
        go.AddComponent<CanvasGroup>();
        var card = go.AddComponent<Disp_Card>();
        card.TMP_Effect = Under<TextMeshProUGUI>(go, "TMP_Effect");
        card.Growth = Under<RectTransform>(go, "Growth").gameObject;
        card.TMP_Growth = Under<TextMeshProUGUI>(card.Growth, "TMP_Growth");
        card.OutSide = Under<Image>(go, "OutSide");
        card.Out = Under<Image>(go, "Out");
        card.Middle = Under<Image>(go, "Middle");
        card.EffectBG = Under<Image>(go, "EffectBG");
        card.PictureBG = new[] { "Spell", "Item", "Derivative" }.Select(n => Under<RectTransform>(go, "PictureBG_" + n).gameObject).ToArray();
        card.Pictures = new[] { "Spell", "Item" }.Select(n => Under<RectTransform>(go, "Picture_" + n).gameObject).ToArray();
        card.Pic_Spell = Under<Image>(card.Pictures[0], "Pic_Spell");
        card.Pic_ItemBG = Under<Image>(card.Pictures[1], "Pic_ItemBG");
        card.Pic_Item = Under<Image>(card.Pictures[1], "Pic_Item");
        card.Shadow = Under<RectTransform>(card.Pictures[1], "Shadow");
        card.Name_ItemOrSpell = Under<Image>(go, "Name_ItemOrSpell");
        card.Name_Derivative = Under<Image>(go, "Name_Derivative");
        card.TMP_Name = Under<TextMeshProUGUI>(go, "TMP_Name");
        card.Image_TypeBG = Under<Image>(Under<RectTransform>(go, "Type").gameObject, "TypeBG");
        card.TMP_Type = Under<TextMeshProUGUI>(go, "TMP_Type");
        card.Image_CategoryBG = Under<Image>(go, "CategoryBG");
        card.TMP_Category = Under<TextMeshProUGUI>(go, "TMP_Category");
        card.TimeLabels = new[] { "Spell", "Item", "Derivative" }.Select(n => Under<Image>(go, "TimeLabel_" + n)).ToArray();
        card.TMP_TimeLabel = Under<TextMeshProUGUI>(go, "TMP_TimeLabel");
        return card;
    }

    /// <summary>The sell page (hidden until the shop opens it): its animator and the monitor of its exit clip, the
    /// price sum, the select-all button and the filter tabs, and the prefabs of its bag, land and pending rows.</summary>
    static SellManager SellPage()
    {
        var go = new GameObject("Page_Sell", typeof(RectTransform), typeof(Animator), typeof(CanvasGroup));
        go.SetActive(false);
        var monitor = go.AddComponent<AnimatorMonitor>();
        monitor.animator = go.GetComponent<Animator>();
        monitor.animationStateName = "Out";
        var sell = go.AddComponent<SellManager>();
        sell.Btn_Sell = Under<RectTransform>(go, "Btn_Sell");
        sell.SellBag_NameBG = Enumerable.Range(1, 5).Select(i => Pic("SellName" + i)).ToArray();
        sell.SellBag_TypeBG = new[] { Pic("SellSpell"), Pic("SellItem"), Pic("SellDerivative") };
        sell.WaitSell_NameBG = Enumerable.Range(1, 5).Select(i => Pic("WaitName" + i)).ToArray();
        sell.SFX_Enter = go.AddComponent<FMODUnity.StudioEventEmitter>();
        sell.SFX_Exit = go.AddComponent<FMODUnity.StudioEventEmitter>();
        sell.TMP_SumPrice = Under<TextMeshProUGUI>(go, "SumPrice");
        sell.Btn_AllChoose = Under<Sell_Btn_AllChoose>(go, "Btn_AllChoose");
        sell.Btn_AllChoose.AllChoose = Under<RectTransform>(sell.Btn_AllChoose.gameObject, "All").gameObject;
        sell.Btn_AllChoose.SomeChoose = Under<RectTransform>(sell.Btn_AllChoose.gameObject, "Some").gameObject;
        sell.FilterLabels = Enumerable.Range(0, 4).Select(i =>
        {
            var label = Under<Sell_BagFilterLabel>(go, "Filter" + i);
            label.FilterIndex = i;
            return label;
        }).ToArray();
        Transform prefabs = Prefabs();

        var wait = Under<Sell_WaitSell>(prefabs.gameObject, "WaitSell");
        wait.Image_NameBG = Under<Image>(wait.gameObject, "NameBG");
        wait.TMP_TimeLabel = Under<TextMeshProUGUI>(wait.gameObject, "TimeLabel");
        wait.TMP_Name = Under<TextMeshProUGUI>(wait.gameObject, "Name");
        wait.TMP_Price = Under<TextMeshProUGUI>(wait.gameObject, "Price");
        wait.GO_DerivativeCount = Under<RectTransform>(wait.gameObject, "DerivativeCount").gameObject;
        wait.TMP_DerivativeCount = Under<TextMeshProUGUI>(wait.GO_DerivativeCount, "Count");
        sell.Prefab_WaitSell = wait;
        sell.WaitSellParent = Under<RectTransform>(go, "WaitSell");
        sell.WaitSellCapacity = 10;

        var card = Under<Sell_Card>(prefabs.gameObject, "SellCard");
        card.Image_TypeBG = Under<Image>(card.gameObject, "TypeBG");
        card.Image_NameBG = Under<Image>(card.gameObject, "NameBG");
        card.TMP_Type = Under<TextMeshProUGUI>(card.gameObject, "Type");
        card.TMP_TimeLabel = Under<TextMeshProUGUI>(card.gameObject, "TimeLabel");
        card.TMP_Name = Under<TextMeshProUGUI>(card.gameObject, "Name");
        card.TMP_Price = Under<TextMeshProUGUI>(card.gameObject, "Price");
        card.ChosenBG = Under<RectTransform>(card.gameObject, "ChosenBG").gameObject;
        card.Toggle_Choose = Under<Toggle>(card.gameObject, "Toggle");
        card.GO_DerivativeCount = Under<RectTransform>(card.gameObject, "DerivativeCount").gameObject;
        card.TMP_DerivativeCount = Under<TextMeshProUGUI>(card.GO_DerivativeCount, "Count");
        card.TMP_WaitSellDerivativeCount = Under<TextMeshProUGUI>(card.GO_DerivativeCount, "WaitCount");
        card.Pivot_CardDisp = Under<RectTransform>(card.gameObject, "Pivot");
        sell.Prefab_BagCard = card;
        sell.BagCardParent = Under<RectTransform>(go, "Bag");
        sell.BagCardCapacity = 10;

        var landItem = Under<Sell_LandItem>(prefabs.gameObject, "SellLandItem");
        landItem.LandRenderer = landItem.gameObject.AddComponent<SpriteRenderer>();
        landItem.canvasGroup = landItem.gameObject.AddComponent<CanvasGroup>();
        landItem.Canvas = landItem.gameObject.AddComponent<Canvas>();
        landItem.Item = Under<RectTransform>(landItem.gameObject, "Item").gameObject;
        landItem.TMP_Price = Under<TextMeshProUGUI>(landItem.Item, "Price");
        landItem.GO_TextCannotSell = Under<RectTransform>(landItem.Item, "CannotSell").gameObject;
        landItem.Lable_WaitForSell = Under<RectTransform>(landItem.Item, "WaitForSell").gameObject;
        landItem.Picture = Under<Image>(landItem.Item, "Picture");
        landItem.Picture_Sprite = Under<SpriteRenderer>(landItem.Item, "Picture_Sprite");
        landItem.Shadow = Under<RectTransform>(landItem.Item, "Shadow");
        var detail = Under<Disp_LandItem_DetailPage>(landItem.gameObject, "DetailPage");
        detail.gameObject.AddComponent<CanvasGroup>();
        detail.TMP_Detail_Name = Under<TextMeshProUGUI>(detail.gameObject, "Name");
        detail.TMP_Detail_Effect = Under<TextMeshProUGUI>(detail.gameObject, "Effect");
        detail.TMP_Detail_Type = Under<TextMeshProUGUI>(detail.gameObject, "Type");
        detail.Image_NameBG = Under<Image>(detail.gameObject, "NameBG");
        detail.Image_TypeBG = Under<Image>(detail.gameObject, "TypeBG");
        detail.BG = Under<RectTransform>(detail.gameObject, "BG");
        landItem.DetailPage = detail;
        sell.Prefab_LandItem = landItem;
        sell.LandItemParent = Under<RectTransform>(go, "Lands");
        sell.LandItemCapacity = 10;
        return sell;
    }

    /// <summary>A holder for prefabs: inactive, so a prefab wakes only in its copies.</summary>
    static Transform Prefabs()
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        return holder.transform;
    }

    /// <summary>The land prefab that LandManager lays its grid with.</summary>
    static Land LandPrefab()
    {
        var land = Under<Land>(Prefabs().gameObject, "Land");
        land.gameObject.AddComponent<SpriteRenderer>();
        land.Collider = land.gameObject.AddComponent<BoxCollider2D>();
        land.DownLand = Under<SpriteRenderer>(land.gameObject, "DownLand");
        land.UnactiveSprite = Under<SpriteRenderer>(land.gameObject, "UnactiveSprite");
        land.LandDownSprite = Under<SpriteRenderer>(land.gameObject, "LandDownSprite");
        land.LandSprite = Under<SpriteRenderer>(land.gameObject, "LandSprite");
        return land;
    }

    /// <summary>A copy of the table's card put on a land as LandManager.PlaceItem and PlaceSetData do, the item's
    /// views aside.</summary>
    static CardInfo Place(Vector2Int coordinate, string id)
    {
        CardInfo card = DataManager.instance.GetCardByID(id);
        var go = new GameObject(id, typeof(Animator));
        go.SetActive(false);
        var item = go.AddComponent<Drag_LandItem>();
        item.VFX_Harvest = go.AddComponent<ParticleSystem>();
        item.CountBack = new GameObject("CountBack", typeof(RectTransform));
        item.Collider = go.AddComponent<BoxCollider2D>();
        go.SetActive(true);
        LandManager.instance.AddCardToList(card);
        item.thisCardInfo = card;
        item.ParentLand = LandManager.instance.GetLand(coordinate);
        item.ParentLand.SetItem(item);
        item.AddListeners();
        return card;
    }

    /// <summary>MapManager.GenerateMap, failed rather than waited on if it does not end.</summary>
    void Generate()
    {
        var run = System.Threading.Tasks.Task.Run(map.GenerateMap);
        Assert.True(run.Wait(20000), "GenerateMap did not end");
    }

    static void Seed(int seed)
    {
        GameFlowManager.instance.Seed = seed;
        CommonFunc.initialized = false; // a new run, as LoadGame starts it
    }

    /// <summary>The map's node prefab: its sprite, collider, scaled target, passed mark, animator and sounds, and the
    /// boss detail that a boss node makes.</summary>
    static Map_NodeDisplay NodePrefab()
    {
        Transform prefabs = Prefabs();
        var go = new GameObject("Node", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animator));
        go.transform.SetParent(prefabs, false);
        var node = go.AddComponent<Map_NodeDisplay>();
        node._renderer = go.GetComponent<SpriteRenderer>();
        node.Animator = go.GetComponent<Animator>();
        node.target = Under<Transform>(go, "Target");
        node.PassedSignal = Under<Transform>(go, "Passed").gameObject;
        node.PassedSignal.SetActive(false);
        node.SFX_Click = go.AddComponent<FMODUnity.StudioEventEmitter>();
        node.SFX_Enter = go.AddComponent<FMODUnity.StudioEventEmitter>();
        var detail = new GameObject("BossDetail", typeof(CanvasGroup)).AddComponent<Disp_BossDetail>();
        detail.transform.SetParent(prefabs, false);
        detail.CanvasGroup = detail.GetComponent<CanvasGroup>();
        detail.TMP_Name = Under<TextMeshProUGUI>(detail.gameObject, "Name");
        detail.TMP_Desc = Under<TextMeshProUGUI>(detail.gameObject, "Desc");
        detail.CardDisplay = new GameObject("Card", typeof(CanvasGroup)).AddComponent<Disp_Card>();
        detail.CardDisplay.transform.SetParent(detail.transform, false);
        node.Prefab_BossDetail = detail;
        return node;
    }

    /// <summary>An event choice slot: its button, greyed look, hover and text.</summary>
    static Map_EventChoice Choice()
    {
        var go = new GameObject("Choice", typeof(Button), typeof(Image), typeof(Display_UI_Hover));
        go.SetActive(false);
        var choice = go.AddComponent<Map_EventChoice>();
        choice.TMP_Choice = Under<TextMeshProUGUI>(go, "Text");
        choice.CannotInteractMask = Hidden("Mask");
        go.SetActive(true);
        return choice;
    }

    /// <summary>The displays of the generated map (not the hidden entry node).</summary>
    List<Map_NodeDisplay> Displays() =>
        Enumerable.Range(0, map.Parent_Node.childCount)
            .Select(i => map.Parent_Node.GetChild(i).GetComponent<Map_NodeDisplay>())
            .Where(d => d != null && d.CoordinateX > 0 && d.GetComponent<BoxCollider2D>().enabled)
            .ToList();

    string Layout() =>
        string.Join(";", map.Nodes.Select(n => $"{n.Pos}{n.NodeType}")) + "|" +
        string.Join(";", map.Map.OrderBy(kv => kv.Key.x).ThenBy(kv => kv.Key.y).Select(kv => kv.Key + ">" + string.Join(",", kv.Value)));

    static PendantInfo Disaster(string id, string combo, string character, int level) =>
        new PendantInfo(id, id, combo, character, level, id + " text", "", "");

    static Class_MapEvent Event(string id, string stages, params string[] effects) => new Class_MapEvent
    {
        ID = id, LimitStage = stages, Character = "Common",
        Choices = effects.Select(e => new MapEventChoice("", e)).ToList(),
    };

    /// <summary>The game scene's GameFlowManager with what its Awake, Start and the year's begin read: no new seed,
    /// the health bar, the KPI display and the disaster display.</summary>
    static GameFlowManager GameFlow()
    {
        var volume = Add<PostProcessVolume>("GameVolume");
        volume.profile.AddSettings<Vignette>();
        var gamePost = Inactive<Disp_PostProcess>("GamePostProcess");
        gamePost.postProcessVolume = volume;
        gamePost.gameObject.SetActive(true);
        var displayManager = Inactive<DisplayManager>("DisplayManager");
        displayManager.GamePostPorcess = gamePost;
        displayManager.MainCameraScanlines = Add<ScanlinesEffect>("Main Camera");
        displayManager.gameObject.SetActive(true);
        var health = Add<UI_Disp_HealthBar>("HealthBar");
        health.Bar = Add<MMProgressBar>();
        health.TMP_Health = Add<TextMeshProUGUI>();

        var kpi = Inactive<UI_ShowGlobalValue>("KPIDisplay");
        kpi.TMP_Money = Add<TextMeshProUGUI>();
        kpi.TMP_KPIGoal = Add<TextMeshProUGUI>();
        kpi.TMP_YearCount = Add<TextMeshProUGUI>();
        kpi.KPIGoalAni = Add<Animator>();
        kpi.KPIFloatText = FloatText();
        kpi.MoneyFloatText = FloatText();
        kpi.Tip_Exclaimination = Hidden("Tip_Exclaimination");
        kpi.DisplayBar_KPI = Add<MMProgressBar>();
        kpi.gameObject.SetActive(true);

        var disaster = Inactive<Display_Disaster>("Disaster");
        disaster.RoundDisplay = Hidden("RoundDisplay");
        disaster.Image_Pic = Add<Image>();
        disaster.TMP_Name = Add<TextMeshProUGUI>();
        disaster.TMP_Description = Add<TextMeshProUGUI>();
        disaster.GO_Boss = Hidden("GO_Boss");
        disaster.TMP_BossYear = Add<TextMeshProUGUI>();
        disaster.gameObject.SetActive(true);

        var timeScale = Inactive<UI_Disp_TimeScale>("TimeScale");
        timeScale.Material_TimeScale = new Material(Shader.Find("UI/Default"));
        timeScale.gameObject.SetActive(true);

        var flow = Inactive<GameFlowManager>("GameFlowManager");
        flow.NeedRandomSeed = false;
        flow.TimeScaleDisplay = timeScale;
        flow.HealthSlider = health;
        flow.UI_KPIDisplay = kpi;
        flow.Display_Disaster = disaster;
        flow.gameObject.SetActive(true);
        return flow;
    }

    static Display_FloatText FloatText()
    {
        var go = new GameObject("FloatText", typeof(RectTransform), typeof(CanvasGroup));
        go.SetActive(false);
        var text = go.AddComponent<Display_FloatText>();
        text.TMP_TextUGUI = Under<TextMeshProUGUI>(go, "Text");
        go.SetActive(true);
        return text;
    }

    /// <summary>A component on an inactive object: its fields are set before Awake, as a scene's are.</summary>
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
