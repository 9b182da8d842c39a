/*
 * Tests of the game scene's map and shop, where each one builds the scene and calls a single entry
 * point. Scene() makes the managers the map reads and stores flow, data and map in fields; Shop()
 * needs map, so it has to come after Scene(). Seed writes the run's seed and clears
 * CommonFunc.initialized, so the next draw begins again from that seed; because of this,
 * generating twice on one seed gives one layout. The checks read node positions, shop stock and
 * prices, money, the bag, the land and the GameNodeLog text.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Manager;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The map and the shop of the game scene, each job from its entry point: the map generated on a seed, a map event
/// resolved, the shop opened, bought from (a card, and a scratch card that opens the lottery) and refreshed, the frog
/// poked to chat, and cards and land items sold. (A node entered and a disaster or boss year begun from the map are
/// in RunFlowTests, whose new run reaches the autosave and the year's start.)
/// </summary>
public class MapShopTests : GameTest
{
    /// <summary>
    /// Set by Scene(), which every test calls first.
    /// </summary>
    GameFlowManager flow;
    DataManager data;
    MapManager map;
    [Fact]
    public void Map_GeneratedOnASeed_IsTheSameForTheSeed_WithItsFixedColumnsAndTheStageBosses()
    {
        Scene();
        Seed(20240611);
        // Generate runs GenerateMap on a worker thread and fails after 20 seconds, so a generation
        // that never ends fails the test instead of hanging it.
        Generate();
        // The layout is taken before the frame so that it can be compared with later generations
        // on the same seed and on another seed.
        string layout = Layout();
        EngineLoop.Frame();

        // All of the columns from 1 to 24 hold at least one node.
        Assert.Equal(Enumerable.Range(1, 24), map.Nodes.Select(n => n.Pos.x).Distinct());
        Assert.All(map.Nodes.Where(n => n.Pos.x == 1 || n.Pos.x == 9), n => Assert.Equal(MapNodeType.Normal, n.NodeType));
        // One boss in each stage, at columns 8, 16 and 24, and always on row 3.
        Assert.Equal(new[] { new Vector2Int(8, 3), new Vector2Int(16, 3), new Vector2Int(24, 3) },
            map.Nodes.Where(n => n.NodeType == MapNodeType.Boss).Select(n => n.Pos));
        Assert.Equal(new[] { 1, 2, 3 }, map.BossData.Select(b => b.Level)); // a boss of each stage's pool
        // Every node shown, with a dashed line to each of its next nodes; only the first column can be entered.
        var shown = GameScene.NodeDisplays(map);
        Assert.Equal(map.Nodes.Count, shown.Count);
        Assert.All(shown, d => Assert.Equal(d.NextNodes.Count, d.GetComponentsInChildren<HandDrawnDashedLine>().Length));
        Assert.Equal(shown.Where(d => d.CoordinateX == 1), shown.Where(d => d.CanInteract));

        // The same seed again gives the same layout string, because Seed clears
        // CommonFunc.initialized before the draw.
        Seed(20240611);
        Generate();
        Assert.Equal(layout, Layout());
        // This seed draws a chest just before the third stage's middle chest, a column whose type is fixed.
        Seed(4);
        Generate();
        Assert.NotEqual(layout, Layout());
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void Map_PutsItsNodesOnlyOnItsRows()
    {
        Scene();
        Seed(777);
        Generate();

        // Rows run from 1 to YearMaxNum inclusive.
        Assert.All(map.Nodes, n => Assert.InRange(n.Pos.y, 1, map.YearMaxNum));
    }

    [Fact]
    public void MapEvent_OfTheStage_TurnsToItsNextPageByChoice_AndItsExitChoiceClosesThePageForTheMap()
    {
        Scene();
        Seed(3);
        // Called directly here, without the time limit of Generate.
        map.GenerateMap();
        map.OpenMap(false);
        EngineLoop.Frame();

        GameScene.NodeDisplays(map).First(d => d.CoordinateX == 1).MapNodeClickHandler(MapNodeType.Event); // an unknown node's draw
        Seconds(0.5f);

        // The one first-stage event (not the sub-page, the box or the second stage's), choices from the last slot back.
        Assert.Equal("Well", map.NowEventID);
        Assert.Equal("Well-Name", map.TMP_EventTitle.text);
        Assert.True(map.EventPage.activeSelf);
        // The slots are filled from the last one back: slot 0 shows Well's second choice (Exit)
        // and slot 1 its first (Turn).
        Assert.Equal(new[] { "Well-Choice2-Description", "Well-Choice1-Description" }, map.Choices.Select(c => c.TMP_Choice.text));
        Assert.False(map.MapCanInteract);
        // Entering a column-1 node counts one year passed.
        Assert.Equal(1, flow.PassedYears);

        map.Choices[1].GetComponent<Button>().onClick.Invoke(); // "Turn": the event's first branch
        Seconds(0.5f);
        // The Turn choice leads to Well-1, whose content text is then shown.
        Assert.Equal("Well-1", map.NowEventID);
        Assert.Equal("Well-1-Content", map.TMP_EventContent.text);
        // Well-1 has only one choice, so the second slot is hidden.
        Assert.False(map.Choices[1].gameObject.activeSelf);

        map.Choices[0].GetComponent<Button>().onClick.Invoke(); // "Exit"
        Seconds(1f);
        Assert.False(map.EventPage.activeSelf);
        Assert.True(map.MapCanInteract);
        Assert.Empty(data.GetMapEventsByStage(0)); // used: not drawn again
        // The log records each event's choice under its own ID, both the Well step and the Well-1
        // step.
        Assert.Contains("Well选择了选项[1]", map.GameNodeLog);
        Assert.Contains("Well-1选择了选项[1]", map.GameNodeLog);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void Shop_OpenedFromTheMap_IsStockedFromTheDataWithOneItemFree_AndClosingGoesBackToTheMap()
    {
        Scene();
        // Shop() comes after Scene() because it reads map.Animator_UI and map.Page.
        UI_Shop shop = Shop();
        Seed(5);
        var states = new List<int>();
        // Collects the index of each MoneyStateChange: opening the shop posts 1 and closing it
        // posts 2.
        EventManager.AddListener<MoneyStateChange>(e => states.Add(e.index));

        map.OpenAllShop(true);
        EngineLoop.Frame();

        Assert.True(shop.Page.activeSelf);
        Assert.True(map.Btn_BackShop.activeSelf);
        Assert.Equal(new[] { 1 }, states);
        var cards = shop.Generater.Commodity_Cards;
        var pendants = shop.Generater.Commodity_Pendants;
        // Two card slots and two pendant slots, each pair with two different IDs.
        // Stage1CardPossibility puts all of its weight on the first level, whose pack price
        // CardPackPrice[0] is the 5 asserted below.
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
        // The first refresh costs RefreshPriceInterval, which is 2.
        Assert.Equal("-2", Shop_SharedItem.instance.Btn_UpdateShop.TMP_Price.text);
        Assert.Equal("Welcome", Shop_SharedItem.instance.Frog.Chat.TMP_Text.text);

        // On closing, the map page shows at once but takes clicks only after the shop's exit,
        // within 1.5 seconds.
        shop.Btn_CloseShop();
        Assert.True(map.Page.activeSelf);
        Assert.False(map.MapCanInteract);
        Seconds(1.5f);
        Assert.True(map.MapCanInteract);
        Assert.False(shop.Page.activeSelf);
        Assert.Equal(new[] { 1, 2 }, states);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void ShopCard_Bought_GoesToTheBagForItsPrice_ASecondClickAndAPendantTooDearBuyNothing()
    {
        Scene();
        UI_Shop shop = Shop();
        OpenShop();
        // With 12 coins: the card costs 5 and leaves 7; the second click on the sold-out card buys
        // nothing; the cheapest priced pendant is 8, which is more than 7, so the frog says its
        // CannotAfford line.
        flow.Money = 12;
        var card = shop.Generater.Commodity_Cards.First(c => c.Price > 0);
        var pendant = shop.Generater.Commodity_Pendants.First(c => c.Price > 0);

        card.OnPointerClick(null);
        card.OnPointerClick(null);
        pendant.OnPointerClick(null);

        Assert.Equal(new[] { card.Card.ID }, BagManager.Instance.allCardsInBag.Select(c => c.ID));
        Assert.Equal(7, flow.Money);
        // The shop's turnover and the record of money spent both grow by the card's price of 5.
        Assert.Equal(5, Shop_SharedItem.instance.NowTurnOver);
        Assert.Equal(5, RecordManager.instance.TotalShopConsumeMoney);
        Assert.False(card.rectTransform.gameObject.activeSelf); // sold out
        Assert.Empty(PendantManager.instance.allPendant);
        Assert.True(pendant.rectTransform.gameObject.activeSelf);
        Assert.Equal("Not enough", Shop_SharedItem.instance.Frog.Chat.TMP_Text.text);
        Assert.Contains("商店花费5购买了", map.GameNodeLog);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void ShopRefresh_RestocksTheShopWhileTheOldStockSlidesOut_ForARisingPrice()
    {
        Scene();
        UI_Shop shop = Shop();
        OpenShop();
        // With 20 coins, the refresh costs 2 and leaves 18. The next refresh price is
        // round(3^(2×1.3)) = round(17.4) = 17, shown as "-17".
        flow.Money = 20;
        var shared = Shop_SharedItem.instance;
        string[] before = shared.CardList1.Select(c => c.Card.ID).ToArray();

        shared.Btn_UpdateShop.Purchase();

        Assert.Equal(18, flow.Money);
        // During a refresh, the second set of slots takes the old stock and slides it out while
        // the first set is restocked.
        Assert.Equal(before, shared.CardList2.Select(c => c.Card.ID)); // the old stock, sliding out
        Assert.False(shared.CanInteract);
        Assert.Equal("-" + Mathf.RoundToInt(Mathf.Pow(3, 2 * 1.3f)), shared.Btn_UpdateShop.TMP_Price.text);
        // While CanInteract is false, Purchase takes no money.
        shared.Btn_UpdateShop.Purchase(); // not while the stock moves
        Assert.Equal(18, flow.Money);
        Seconds(1f);
        Assert.True(shared.CanInteract);
        // After one second, the pendants are back at their origin and every new card costs the
        // level-one pack price of 5.
        Assert.Equal(shared.PendantsOriginPos, shared.Pendants.anchoredPosition);
        Assert.All(shared.CardList1, c => Assert.Equal(5, c.Price));
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void ShopScratchCard_Bought_OpensTheScratchLotteryItsPurchaseIsWiredTo()
    {
        Scene();
        UI_Shop shop = Shop();
        BingoAndScratch lottery = Lottery();
        // A scratch-card good placed among the shop's goods; Commodity gives it the price text and
        // the picture that every good has.
        var ticket = Under<Shop_Commodity_ScratchCard>(shop.Generater.AllCommodity, "ScratchCard");
        Commodity(ticket);
        ticket.Price = 4;
        ticket.OnPurchase.AddListener(lottery.OpenScratch); // wired in the scene
        OpenShop();
        flow.Money = 10;

        // With 10 coins, the ticket at 4 leaves 6 and opens the scratch page.
        ticket.OnPointerClick(null);

        Assert.Equal(6, flow.Money);
        Assert.True(lottery.BlackBG.activeSelf);
        Assert.True(lottery.Scratch.gameObject.activeSelf);
        Assert.Equal(100, lottery.Scratch.Icons.Sum(i => i.Money)); // a prize drawn and laid under the mask
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void Frog_PokedOnItsLeft_SaysALineOfThatStateAndPlaysItsAnimationThenIdles()
    {
        Scene();
        Shop();
        OpenShop();
        Frog_InteractHandler frog = Shop_SharedItem.instance.Frog;
        // With the frog at x = 5 and the pointer at x = 1, the poke lands on its left, so the
        // PokeLeft state applies.
        frog.transform.position = new Vector3(5, 0, 0);
        Input.SetMousePosition(new Vector3(1, 0, 0));

        frog.OnPointerDown(null);

        Assert.True(frog.Chat.ChatBubble.activeSelf);
        // PokeLeft's content "Ouch$Hey" holds two lines split on "$", and one of them is shown.
        Assert.Contains(frog.Chat.TMP_Text.text, new[] { "Ouch", "Hey" });
        var skeleton = frog.GetComponent<Spine.Unity.SkeletonGraphic>();
        Assert.Equal("Poke_L", skeleton.AnimationState.GetCurrent(0).Animation.Name);
        // After 1.2 seconds the poke animation has given way to idle.
        Seconds(1.2f);
        Assert.Equal("idle", skeleton.AnimationState.GetCurrent(0).Animation.Name);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void SellPage_ListsTheBagAndTheLand_AndSellsTheChosenCardAndLandItemForTheirPrices()
    {
        // One row of land holds two plots, (0, 0) and (0, 1); placing Item-1 on (0, 1) makes it
        // the only LandItem that has an item.
        Scene(landRows: 1);
        UI_Shop shop = Shop();
        var bag = BagManager.Instance;
        bag.AddCard(data.GetCardByID("Spell-1"));
        bag.AddCard(data.GetCardByID("Spell-2"));
        CardInfo crop = GameScene.Place(new Vector2Int(0, 1), "Item-1");
        OpenShop();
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

        // 10 coins plus the 9 from the sale make 19, and both the card and the plot's item are
        // gone.
        Assert.Equal(19, flow.Money);
        Assert.Equal(new[] { "Spell-2" }, bag.allCardsInBag.Select(c => c.ID));
        Assert.True(LandManager.instance.GetLand(0, 1).IsEmpty);
        Assert.DoesNotContain(crop, LandManager.instance.Items);
        // The chosen total goes back to 0 once the goods are sold.
        Assert.Equal("0", sell.TMP_SumPrice.text);
        Assert.Contains("出售获得了9金币", map.GameNodeLog);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void SellPage_ShowsADerivativesCopiesAsOneRow_AndSellsADiscardedCardFromTheDiscardPile()
    {
        Scene();
        UI_Shop shop = Shop();
        OpenShop();
        flow.Money = 10;
        // The derivative card is added to the card collection and initialized before the bag takes
        // three copies of it.
        CardInfo seedling = GameScene.Card("Derivative-1", "Derivative");
        data._cardCollection.Cards.Add(seedling);
        seedling.Init();
        BagManager.Instance.AddCard(seedling, 3);
        // The discard pile holds one copy of the derivative card and one Spell-2.
        CardManager.Instance.DiscardCards.AddRange(new[] { seedling, data.GetCardByID("Spell-2") });

        shop.OpenSellPage();
        Seconds(0.5f);
        SellManager sell = SellManager.instance;
        // Three rows: one for the bag's three derivative copies, one for the derivative copy in
        // the discard pile, and one for the discarded Spell-2.
        Assert.Equal(new[] { "Derivative-1", "Derivative-1", "Spell-2" }, sell.BagCards.Select(c => c.Card.ID));
        sell.BagCards[2].OnPointerClick(null);
        // Spell-2 sells for 3 (a level-1 card), so 10 becomes 13. It leaves the discard pile,
        // while the derivative count stays at 3.
        sell.SellCard();

        Assert.Equal(13, flow.Money);
        Assert.Equal(new[] { seedling }, CardManager.Instance.DiscardCards);
        Assert.Equal(3, BagManager.Instance.DerivativeNum);
        Assert.Empty(Exceptions);
    }

    // ----- the game scene's objects, references set as the scene holds them -----

    /// <summary>The game scene with the managers the map and shop read: the chosen archive, the game settings, the
    /// data (handed in memory, as the loaders would fill it), the game flow, the land, cards, bag and pendants, and the
    /// map with its node prefab.</summary>
    void Scene(int landRows = 0)
    {
        // Order matters: the save, game, records, pictures and data managers exist before
        // GameFlow, the land, the bag and the map that read them.
        GameScene.Save();
        GameScene.Game();
        Add<AddressableAssetManager>();
        GameScene.Records();
        GameScene.Pictures();
        // The data: bosses from stage 0, KPI targets per year for three stages, four Mineral cards
        // Spell-1 to Spell-4, and Item-1 (level 2, grows in 3, income 5, pack 0), which the sell
        // test places on the land.
        data = GameScene.Data(d =>
            {
                d.BossStageStart = 0;
                d.KPI = new KPIData { YearDatas = new List<List<int>> { new List<int> { 100, 200 }, new List<int> { 300 }, new List<int> { 400 } } };
            },
            Enumerable.Range(1, 4).Select(i => GameScene.Card("Spell-" + i, type: "Mineral"))
                .Append(GameScene.Card("Item-1", "Item", level: 2, growPeriod: 3, income: 5, pack: 0)).ToArray());
        // Three pendants for the shop to stock.
        for (int i = 1; i <= 3; i++) data._pendantCollection.Pendant.Add(GameScene.Pendant("P-" + i));
        // Two boss pendants for each of stages 1 to 3, each at the level of its stage; the map
        // draws one per stage, which gives BossData levels 1, 2 and 3.
        for (int stage = 1; stage <= 3; stage++)
            foreach (string v in new[] { "a", "b" })
                data._disasterCollection.Pendant.Add(GameScene.Pendant($"Boss-{stage}{v}", combo: "Boss", level: stage));
        // Events limited by stage: Well and its follow-up Well-1 in stage 1, Tower in stage 2, Box
        // in stage 0. The choices come from the effect names.
        data._MapEvents.AddRange(new[]
        {
            Event("Well", "1", "Turn", "Exit"),
            Event("Well-1", "1", "Exit"),
            Event("Tower", "2", "Exit"),
            Event("Box", "0", "Exit"),
        });

        // One KPI multiplier for each of the three stages.
        flow = GameScene.GameFlow(set: f => f.KPIVerStageMultiplier = new List<float> { 0.2f, 0.4f, 0.6f });
        // The plots are activated so that the land holds usable plots for the sell page.
        foreach (Land plot in GameScene.Lands(landRows, 2).lands.Values) plot.Active();
        Add<CardManager>();
        GameScene.Bag();
        Add<PendantManager>();
        map = GameScene.Map();
        EngineLoop.Frame(); // the managers' Start, before LoadGame starts the run
    }

    /// <summary>The shop of the game scene: its page (hidden behind the map) with the stock, the refresh button and
    /// the frog, the shared shop state with its prices, the stock generator with the award screens it draws from, and
    /// the frog's states.</summary>
    UI_Shop Shop()
    {
        // The frog's states by ID: Enter is shown on opening, CannotAfford when a purchase fails,
        // and PokeLeft and PokeRight on a poke, with "$" splitting the lines to choose from.
        data._frogStates.AddRange(new[]
        {
            Frog("Enter", "Welcome", "Wave"),
            Frog("CannotAfford", "Not enough", "Shake"),
            Frog("PokeLeft", "Ouch$Hey", "Poke_L"),
            Frog("PokeRight", "Ouch$Hey", "Poke_R"),
        });
        Add<Disp_DeckPage>();
        // The award manager and its two screens are made inactive so that their packs are set
        // before Awake, then they wake in order: the manager first, then each screen.
        var awards = Inactive<AwardManager>("AwardManager");
        awards.CardCollection = Inactive<Award_CardCollection>("Award_CardCollection");
        awards.CardCollection.Pack = AwardPack();
        awards.PendantCollection = Inactive<Award_PendantCollection>("Award_PendantCollection");
        awards.PendantCollection.Pack = AwardPack();
        awards.gameObject.SetActive(true);
        awards.CardCollection.gameObject.SetActive(true);
        awards.PendantCollection.gameObject.SetActive(true);

        // UI_Shop stays inactive until the shared state and the generator are built, then it is
        // activated after them.
        var ui = Inactive<UI_Shop>("UI_Shop");
        ui.Page = Hidden("ShopPage");
        ui.Page.AddComponent<Canvas>();
        // The shop shares the map's UI animator.
        ui.Animator_UI = map.Animator_UI;
        ui.Animator_Shop = Add<Animator>("ShopAnimator");
        ui.Map = map.Page;
        ui.Page_Sell = SellPage().gameObject;

        var frog = Under<Frog_InteractHandler>(ui.Page, "Frog");
        frog.gameObject.AddComponent<Spine.Unity.SkeletonGraphic>();
        frog.IsNeedChat = true;
        // The poke test expects the poke animation to play on its one poke.
        frog.TriggerAniProbability = 100;
        frog.IdleIntervalTime = 30;
        frog.Chat = Under<Frog_Chat>(ui.Page, "Chat");
        frog.Chat.TMP_Text = Under<TextMeshProUGUI>(frog.Chat.gameObject, "Text");
        frog.Chat.ChatBubble = Under<RectTransform>(frog.Chat.gameObject, "Bubble").gameObject;
        // The bubble starts hidden, so a poke that shows it can be seen.
        frog.Chat.ChatBubble.SetActive(false);
        ui.FrogSkeleton = frog.GetComponent<Spine.Unity.SkeletonGraphic>();

        var shared = Inactive<Shop_SharedItem>("Shop_SharedItem");
        shared.Frog = frog;
        shared.needFrog = true;
        shared.BlackBG = Hidden("BlackBG");
        shared.TMP_Turnover = Add<TextMeshProUGUI>();
        // Prices are indexed by level: card packs and pendants at 5/10/20/40 and 8/16/32/64,
        // health at 6. The first refresh costs 2, and one good is free.
        shared.CardPackPrice = new[] { 5, 10, 20, 40 };
        shared.PendantPrice = new[] { 8, 16, 32, 64 };
        shared.RefreshPriceInterval = 2;
        shared.HealthPrice = 6;
        shared.HealthPricePlusInterval = 3;
        shared.BuyFree = 1;
        // Start and end positions of the stock's slide during a refresh.
        shared.PendantsOriginPos = new Vector2(0, 0);
        shared.PendantsNewPos = new Vector2(0, 300);
        shared.PendantsMoveY = -300;
        shared.CardsOriginPos = new Vector2(0, -200);
        shared.CardsNewPos = new Vector2(0, 100);
        shared.CardsMoveY = -500;

        var generator = Inactive<Shop_Generate>("Shop_Generate");
        generator.AllCommodity = Under<RectTransform>(ui.Page, "AllCommodity").gameObject;
        // All of the stage-1 weight is on the first level, for both cards and pendants.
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
        // Two pairs of slots for cards and two for pendants: the first set is the stock on show,
        // the second set carries the old stock out during a refresh. The generator stocks the
        // first set.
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
        // The five goods shown at opening: two cards, two pendants and health; BuyFree makes one
        // of them free.
        shared.Commodities = shared.CardList1.Cast<Shop_Commodity>().Concat(shared.PendantsList1).Append(health).ToList();

        var refresh = Under<Btn_UpdateShop>(ui.Page, "Btn_UpdateShop");
        refresh.gameObject.AddComponent<Animator>();
        refresh.gameObject.AddComponent<MoreMountains.Feedbacks.MMPositionShaker>();
        refresh.SFX_Update = refresh.gameObject.AddComponent<FMODUnity.StudioEventEmitter>();
        refresh.TMP_Price = Under<TextMeshProUGUI>(refresh.gameObject, "Price");
        refresh.Explain = Hidden("Explain");
        shared.Btn_UpdateShop = refresh;
        generator.Btn_UpdateShop = refresh;

        // Shared state, generator and page wake in this order, then the map is given the shop, and
        // one frame runs their Start.
        shared.gameObject.SetActive(true);
        generator.gameObject.SetActive(true);
        ui.gameObject.SetActive(true);
        map.UI_Shop = ui;
        EngineLoop.Frame();
        return ui;
    }

    /// <summary>The shop opened from the map on a run of seed 5.</summary>
    void OpenShop()
    {
        // The same seed each time gives every test the same stock.
        Seed(5);
        map.OpenAllShop(true);
        EngineLoop.Frame();
    }

    static FrogState Frog(string id, string lines, string animation) =>
        new FrogState { ID = id, ChatContent = lines, AnimationName = new List<string> { animation } };

    /// <summary>The lottery of the game scene with its scratch card page (a sure prize of 100).</summary>
    BingoAndScratch Lottery() => map.BingoAndScratchHandler = GameScene.Lottery();

    /// <summary>An award screen's pack, which the award screens set up at Start.</summary>
    static CardPack AwardPack()
    {
        // A pack with its shine image, set before the award screens wake.
        var pack = new GameObject("CardPack", typeof(RectTransform)).AddComponent<CardPack>();
        pack.Display_ShineImage = Under<RectTransform>(pack.gameObject, "Shine");
        return pack;
    }

    /// <summary>What every shop item has: its price text and the swinging, hovered picture.</summary>
    static void Commodity(Shop_Commodity item)
    {
        item.TMP_Price = Under<TextMeshProUGUI>(item.gameObject, "Price");
        item.rectTransform = Under<RectTransform>(item.gameObject, "Picture");
        // The hovered transform is the swinging picture itself.
        item.OnMouseTransform = item.rectTransform;
    }

    static Shop_Commodity_Card ShopCard(Transform parent, Shop_Generate generator)
    {
        var slot = Under<Shop_Commodity_Card>(parent.gameObject, "Card");
        Commodity(slot);
        slot.Generater = generator;
        slot.CardHanging = Under<Image>(slot.gameObject, "Hanging");
        slot.GO_FreeTip = Under<RectTransform>(slot.gameObject, "FreeTip").gameObject;
        slot.CardDisplay = GameScene.CardFace(Under(slot.rectTransform, "Disp_Card"));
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

    /// <summary>The sell page (hidden until the shop opens it): its animator and the monitor of its exit clip, the
    /// price sum, the select-all button and the filter tabs, and the prefabs of its bag, land and pending rows.</summary>
    static SellManager SellPage()
    {
        // The sell page is inactive until the shop opens it; its monitor watches the "Out" state
        // of its animator.
        var go = new GameObject("Page_Sell", typeof(RectTransform), typeof(Animator), typeof(CanvasGroup));
        go.SetActive(false);
        var monitor = go.AddComponent<AnimatorMonitor>();
        monitor.animator = go.GetComponent<Animator>();
        monitor.animationStateName = "Out";
        var sell = go.AddComponent<SellManager>();
        sell.Btn_Sell = Under<RectTransform>(go, "Btn_Sell");
        // Five name backgrounds and three type backgrounds (spell, item, derivative) for the bag
        // rows.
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
        // Row prefabs sit under an inactive holder, so only the copies the page makes of them wake
        // up.
        var wait = Prefab("WaitSell").AddComponent<Sell_WaitSell>();
        wait.Image_NameBG = Under<Image>(wait.gameObject, "NameBG");
        wait.TMP_TimeLabel = Under<TextMeshProUGUI>(wait.gameObject, "TimeLabel");
        wait.TMP_Name = Under<TextMeshProUGUI>(wait.gameObject, "Name");
        wait.TMP_Price = Under<TextMeshProUGUI>(wait.gameObject, "Price");
        wait.GO_DerivativeCount = Under<RectTransform>(wait.gameObject, "DerivativeCount").gameObject;
        wait.TMP_DerivativeCount = Under<TextMeshProUGUI>(wait.GO_DerivativeCount, "Count");
        sell.Prefab_WaitSell = wait;
        sell.WaitSellParent = Under<RectTransform>(go, "WaitSell");
        // Room for ten pending rows, ten bag rows and ten land rows.
        sell.WaitSellCapacity = 10;

        var card = Prefab("SellCard").AddComponent<Sell_Card>();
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

        var landItem = Prefab("SellLandItem").AddComponent<Sell_LandItem>();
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
        landItem.DetailPage = GameScene.DetailPage(landItem.gameObject);
        sell.Prefab_LandItem = landItem;
        sell.LandItemParent = Under<RectTransform>(go, "Lands");
        sell.LandItemCapacity = 10;
        return sell;
    }

    /// <summary>MapManager.GenerateMap, failed rather than waited on if it does not end.</summary>
    void Generate()
    {
        // Runs on a worker thread so that Wait can give up after 20000 ms.
        var run = System.Threading.Tasks.Task.Run(map.GenerateMap);
        Assert.True(run.Wait(20000), "GenerateMap did not end");
    }

    static void Seed(int seed)
    {
        GameFlowManager.instance.Seed = seed;
        CommonFunc.initialized = false; // a new run, as LoadGame starts it
    }

    /// <summary>
    /// Nodes with their position and type, then each map entry's key and next nodes, sorted by x
    /// and then y, so that two layouts compare equal whatever order the dictionary keeps.
    /// </summary>
    string Layout() =>
        string.Join(";", map.Nodes.Select(n => $"{n.Pos}{n.NodeType}")) + "|" +
        string.Join(";", map.Map.OrderBy(kv => kv.Key.x).ThenBy(kv => kv.Key.y).Select(kv => kv.Key + ">" + string.Join(",", kv.Value)));

    /// <summary>
    /// One event: its stage limit as text, the Common character, and a choice for each effect name,
    /// with an empty first argument.
    /// </summary>
    static Class_MapEvent Event(string id, string stages, params string[] effects) => new Class_MapEvent
    {
        ID = id, LimitStage = stages, Character = "Common",
        Choices = effects.Select(e => new MapEventChoice("", e)).ToList(),
    };
}
