using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FMODUnity;
using Manager;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The run's card jobs through CardManager and BagManager as the game scene joins them: drawing from the bag into the
/// hand, playing a spell (dragged, or with the play-all button to each pile it goes to), placing an item on a land, the
/// round's end and the year's start moving the piles, deleting an origin card, saving and loading the piles, and the
/// empty bag.
/// </summary>
public class CardTests : GameTest
{
    // The origin deck most tests start with (a new run's bag), in this order.
    private static readonly string[] Deck = { "Spell-Gold", "Spell-Rain", "Item-Cow", "Spell-Sun" };

    private readonly List<string> scriptExceptions = new List<string>();

    public CardTests()
    {
        Debug.MessageLogged += OnLog;
    }

    public override void Dispose()
    {
        Debug.MessageLogged -= OnLog;
        base.Dispose();
    }

    private void OnLog(LogType type, string text)
    {
        if (type == LogType.Exception) scriptExceptions.Add(text);
    }

    [Fact]
    public void BagClick_DrawsIntoTheHandUntilATimeExplosionCouldFollow_InTheSameOrderOnTheSameSeed()
    {
        int draws = 0;
        string[] first = ClickTheBag(seed: 3, () => EventManager.AddListener<DrawCard>(e => draws++));

        // Each card costs one time label against the limit of 3: after three the next could explode, so the run stops.
        Assert.Equal(3, first.Length);
        Assert.Equal(3, draws);
        Assert.Equal(3, GameFlowManager.instance.NowRoundTimeLabel);
        Assert.Equal(Deck.OrderBy(id => id), first.Concat(Bag()).OrderBy(id => id));
        Assert.All(CardManager.Instance.HandCards, card =>
        {
            Assert.True(card.gameObject.activeInHierarchy);
            Assert.Equal(CardPos.Hand, card.thisCardInfo.Pos);
            Assert.Equal(card.thisCardInfo.Name, card.Disp_Card.TMP_Name.text);
        });
        Assert.Empty(scriptExceptions);

        NewRun();
        Assert.Equal(first, ClickTheBag(seed: 3));
        NewRun();
        Assert.NotEqual(first, ClickTheBag(seed: 4));
    }

    [Fact]
    public void Spell_DraggedOverThePlayLine_PaysItsEffectReachesThePlayCardListenersAndGoesToTheDiscardPile()
    {
        Scene("Spell-Gold");
        Make<BuffManager>(b => b.BuffDisplayHandler = Make<BuffDisplayHandler>());
        Make<RecordManager>();
        Make<LandManager>();
        var played = new List<CardInfo>();
        EventManager.AddListener<PlayCard>(e => played.Add(e.Card));
        EngineLoop.Frame();
        BagManager.Instance.OnPointerClick(null);
        Seconds(0.5f);
        Drag_HandCard spell = CardManager.Instance.HandCards.Single();
        CardInfo gold = spell.thisCardInfo;

        // The player presses on the card, drags it above the play line and lets go.
        Input.SetMousePosition(Vector3.zero);
        Input.SetMouseButton(0, true);
        spell.OnMouseDown();
        Input.SetMousePosition(new Vector3(0, 6, 0));
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
        Seconds(1f);

        Assert.Equal(5, GameFlowManager.instance.Money);
        Assert.Equal(new[] { gold }, played);
        Assert.Equal(1, GameFlowManager.instance.ThisRoundSpellNum);
        Assert.Empty(CardManager.Instance.HandCards);
        Assert.Equal(new[] { gold }, CardManager.Instance.DiscardCards);
        Assert.False(spell.gameObject.activeSelf); // flown to the discard pile and back in the pool
        Assert.Empty(scriptExceptions);
    }

    [Fact]
    public void AllPlayButton_PlaysEachSpell_ToTheDiscardPileBackToTheBagOrConsumed()
    {
        Scene("Spell-Gold", "Spell-Back", "Spell-Burn");
        Make<BuffManager>(b => b.BuffDisplayHandler = Make<BuffDisplayHandler>());
        Make<RecordManager>();
        Make<InputManager>(i => i.BlackBG = Hidden("BlackBG"));
        var allPlay = Make<UI_Bag_AllPlay>(a => a.animator = Add<Animator>());
        EngineLoop.Frame();
        BagManager.Instance.OnPointerClick(null);
        Seconds(0.5f);
        Assert.Equal(3, Hand().Length);
        List<Drag_HandCard> handCards = CardManager.Instance.HandCards.ToList();

        allPlay.OnClick();
        Seconds(2f);

        Assert.Empty(CardManager.Instance.HandCards);
        Assert.Equal(new[] { "Spell-Gold" }, Discard());
        Assert.Equal(new[] { "Spell-Back" }, Bag());
        Assert.Equal(1, CardManager.Instance.BackBagNum);
        Assert.Equal(1, GameFlowManager.instance.ThisRoundConsumeNum);
        Assert.Equal(5, GameFlowManager.instance.Money);
        Assert.All(handCards, card => Assert.False(card.gameObject.activeSelf));
        Assert.Empty(scriptExceptions);
    }

    [Fact]
    public void ItemCard_UsedOnAnEmptyLand_IsPlacedThereAndLeavesTheHand()
    {
        Scene("Item-Cow");
        Make<RecordManager>();
        Lands();
        var placedAt = new List<Vector2Int>();
        EventManager.AddListener<PlaceItem>(e => placedAt.Add(e.Coordinate));
        EngineLoop.Frame();
        LandManager.instance.InitLands(); // a new run's LoadGame: the origin plot (1,1) is unlocked
        BagManager.Instance.OnPointerClick(null);
        Seconds(0.5f);
        Drag_HandCard handCard = CardManager.Instance.HandCards.Single();
        CardInfo cow = handCard.thisCardInfo;
        Land land = LandManager.instance.GetLand(1, 1);

        // Released over an empty land: the hand card's MouseUp hands it the land its raycast hit.
        handCard.UseCard(land);
        EngineLoop.Frame();

        Assert.Same(cow, land.thisItem.thisCardInfo);
        Assert.Equal((CardPos.Land, 1, 1), (cow.Pos, cow.Index1, cow.Index2));
        Assert.Contains(cow, LandManager.instance.Items);
        Assert.Equal(new[] { new Vector2Int(1, 1) }, placedAt);
        Assert.Equal(1, GameFlowManager.instance.ThisRoundPlacedItemNum);
        Assert.Empty(CardManager.Instance.HandCards);
        Assert.Empty(CardManager.Instance.DiscardCards);
        Assert.True(handCard == null);
        Assert.Empty(scriptExceptions);
    }

    [Fact]
    public void EndRoundButton_OnTheYearsLastRound_SendsTheHandToTheDiscardPileWhereItStays()
    {
        Scene(Deck);
        UI_Btn_EndThisRound endRound = EndRoundButton();
        bool yearEnded = false;
        EventManager.AddListener<YearEnd>(e => yearEnded = true);
        EngineLoop.Frame();
        BagManager.Instance.OnPointerClick(null);
        Seconds(0.5f);
        string[] drawn = Hand();
        List<Drag_HandCard> handCards = CardManager.Instance.HandCards.ToList();
        GameFlowManager.instance.PassedRounds = 3; // three rounds of the year played

        endRound.OnClick();
        Seconds(1f);

        Assert.Empty(CardManager.Instance.HandCards);
        Assert.Equal(drawn, Discard());
        Assert.Single(Bag());
        Assert.True(yearEnded);
        Assert.Equal(4, GameFlowManager.instance.PassedRounds);
        Assert.All(handCards, card => Assert.False(card.gameObject.activeSelf));
        Assert.Empty(scriptExceptions);
    }

    [Fact]
    public void YearStart_ReturnsTheDiscardPileAndTheHandToTheBag()
    {
        Scene(Deck);
        EngineLoop.Frame();
        BagManager.Instance.OnPointerClick(null);
        Seconds(0.5f);
        List<Drag_HandCard> handCards = CardManager.Instance.HandCards.ToList();
        handCards[0].DiscardThis(); // its fast-discard button
        Seconds(1f);
        Assert.Single(Discard());
        Assert.Equal(2, Hand().Length);

        // MapManager.CloseMap at a year's start.
        GameFlowManager.instance.TriggerRoundBegin(true);
        EngineLoop.Frame();

        Assert.Empty(CardManager.Instance.HandCards);
        Assert.Empty(CardManager.Instance.DiscardCards);
        Assert.Equal(Deck.OrderBy(id => id), Bag().OrderBy(id => id));
        Assert.All(BagManager.Instance.allCardsInBag, card => Assert.Equal(CardPos.Bag, card.Pos));
        Assert.All(handCards, card => Assert.False(card.gameObject.activeSelf));
        Assert.Equal(0, GameFlowManager.instance.NowRoundTimeLabel);
        Assert.True(BagManager.Instance.CanDraw);
        Assert.Empty(scriptExceptions);
    }

    [Fact]
    public void DeleteOriginCard_TheChosenCardConfirmedLeavesTheBag()
    {
        Scene(Deck);
        DeleteOriginCard page = DeleteOriginCardPage();
        EngineLoop.Frame();

        MapManager.instance.DeleteOriginCard(); // the event choice "DeleteOriginCard"
        Assert.Equal(Deck, page.OriginCards.Select(c => c.thisCardInfo.ID));
        Assert.False(page.Btn_Confirm.interactable);
        page.OriginCards.Single(c => c.thisCardInfo.ID == "Spell-Rain").OnPointerClick(null);
        Assert.True(page.Btn_Confirm.interactable);
        page.Btn_Confirm.onClick.Invoke();
        EngineLoop.Frame();

        Assert.Equal(Deck.Where(id => id != "Spell-Rain"), Bag());
        Assert.False(page.gameObject.activeSelf);
        Assert.Empty(page.OriginCards);
        Assert.Equal(0, page.OriginCardParent.childCount);
        Assert.Empty(scriptExceptions);
    }

    [Fact]
    public void GameSaveAndGameLoad_BringBackTheHandTheDiscardPileAndTheBag()
    {
        Scene(Deck, seed: null); // a random seed: GameFlowManager's Awake writes it, so the run's archive exists
        EngineLoop.Frame();
        BagManager.Instance.OnPointerClick(null);
        Seconds(0.5f);
        CardManager.Instance.HandCards[0].DiscardThis();
        Seconds(1f);
        string[] hand = Hand(), discard = Discard(), bag = Bag();
        string path = SaveManager._instance.ArchiveSavePath;

        // A map node's save: the broadcast, then the node's own keys.
        GameSave save = Events.GameSave;
        save.path = path;
        EventManager.Broadcast(save);
        ES3.Save("LastNodeType", MapNodeType.Normal, path);
        ES3.Save("IsConclusion", false, path);
        ES3.Save("CharacterIndex", 0, path);

        NewRun();
        Scene(Deck, seed: null, needLoad: true);
        EngineLoop.Frame();
        Assert.Empty(Bag());
        GameLoad load = Events.GameLoad; // LoadGame.HandleLoad
        load.path = path;
        load.isConclusion = false;
        EventManager.Broadcast(load);
        EngineLoop.Frame();

        Assert.Equal(hand, Hand());
        Assert.Equal(discard, Discard());
        Assert.Equal(bag, Bag());
        Assert.All(CardManager.Instance.HandCards, card =>
        {
            Assert.True(card.gameObject.activeInHierarchy);
            Assert.Equal(card.thisCardInfo.Name, card.Disp_Card.TMP_Name.text);
        });
        Assert.Empty(scriptExceptions);
    }

    [Fact]
    public void EmptyBag_NeitherTheClickNorTheAutomaticDrawTakesACard()
    {
        Scene();
        int draws = 0;
        EventManager.AddListener<DrawCard>(e => draws++);
        EngineLoop.Frame();

        BagManager.Instance.OnPointerClick(null);
        bool autoDrawn = BagManager.Instance.DrawCard(true, "");
        Seconds(0.5f);

        Assert.False(BagManager.Instance.CanDraw);
        Assert.False(autoDrawn);
        Assert.Equal(0, draws);
        Assert.Empty(CardManager.Instance.HandCards);
        Assert.Equal(0, BagManager.Instance.GetTimeExplodePercent(false));
        Assert.Empty(scriptExceptions);
    }

    // ----- helpers -----

    private static string[] Hand() => CardManager.Instance.HandCards.Select(c => c.thisCardInfo.ID).ToArray();
    private static string[] Discard() => CardManager.Instance.DiscardCards.Select(c => c.ID).ToArray();
    private static string[] Bag() => BagManager.Instance.allCardsInBag.Select(c => c.ID).ToArray();

    /// <summary>A new run's scene on the seed, one click on the bag; the hand's card IDs in the order drawn.</summary>
    private static string[] ClickTheBag(int seed, Action listen = null)
    {
        Scene(Deck, seed);
        listen?.Invoke();
        EngineLoop.Frame();
        BagManager.Instance.OnPointerClick(null);
        Seconds(0.5f);
        return Hand();
    }

    private static void NewRun()
    {
        EngineLoop.Reset();
        EventManager.Clear();
    }

    /// <summary>
    /// The table of cards as DataManager's loader leaves them (JsonUtility's empty lists, then Init): a spell paying
    /// 5 money when played, two spells without effect, an item, a spell going back to the bag when played and one
    /// consumed; each costs one time label.
    /// </summary>
    private static IEnumerable<CardInfo> Cards()
    {
        yield return Card("Spell-Gold", CardCategory.Spell, "Play<Global,Money,5>");
        yield return Card("Spell-Rain", CardCategory.Spell, "");
        yield return Card("Item-Cow", CardCategory.Item, "");
        yield return Card("Spell-Sun", CardCategory.Spell, "");
        yield return Card("Spell-Back", CardCategory.Spell, "(BackBag)");
        yield return Card("Spell-Burn", CardCategory.Spell, "(Consume)");
    }

    private static CardInfo Card(string id, CardCategory category, string effect) => new CardInfo
    {
        Name = id, ID = id, Category = category.ToString(), TimeLabel = 1, Level = 1, Type = CardType.Animal.ToString(),
        Combo = "", Character = "", EffectDescription = "", Introduction = "", EffectString = effect,
        EffectParameters = new List<int>(), OriginEffectParameters = new List<int>(),
    };

    /// <summary>
    /// The game scene's objects that the card jobs run on, with what their code reads: the boot singletons (save,
    /// settings with draws on the seed, pictures, the card data), GameFlowManager, CardManager with its hand card
    /// prefab and BagManager with its bag card prefab and skeleton. A new run (needLoad false) starts with the origin
    /// deck in the bag and re-seeds the game's generator from the seed, as LoadGame does; a null seed is a random one.
    /// </summary>
    private static void Scene(params string[] originDeck) => Scene(originDeck, 11);

    private static void Scene(string[] originDeck, int? seed, bool needLoad = false)
    {
        Transform prefabs = Prefabs();
        Make<SaveManager>(s => s.NeedLoad = needLoad);
        Make<GameManager>(g =>
        {
            g.versionText = Add<TextMeshProUGUI>();
            g.isDrawDependOnSeed = true;
        });
        Make<AddressableAssetManager>();
        Pictures();
        CardData(originDeck);
        GameFlow(seed);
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
            b.skeletonGraphic = Add<Spine.Unity.SkeletonGraphic>();
            b.SFX_Click = Add<StudioEventEmitter>();
        });
    }

    private static void Pictures()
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
        });
    }

    /// <summary>DataManager with its inspector tables, then the card table and an entry handed in as its loaders would.</summary>
    private static void CardData(string[] originDeck)
    {
        var values = ScriptableObject.CreateInstance<ValueTableData>();
        values.ValueTable.Add(new ValueTableData.ValueAndType { valName = "Money", type = ValType.Num });
        values.ValueTable.Add(new ValueTableData.ValueAndType { valName = "Name", type = ValType.String });
        values.ValueTable.Add(new ValueTableData.ValueAndType { valName = "Type", type = ValType.String });
        var prices = ScriptableObject.CreateInstance<SellParameterData>();
        prices.BasePrices = new[] { 2, 4, 6, 8, 10 };
        var origin = ScriptableObject.CreateInstance<OriginDeckData>();
        origin.OriginCardNames = originDeck.ToList();

        DataManager data = Make<DataManager>(d =>
        {
            d.ValueTypeTable = values;
            d.SellParameter = prices;
            d.OriginDeckData = origin;
        });
        data._entries.Add(new Class_Entry("Entry-1", "Entry-1", ""));
        foreach (CardInfo card in Cards())
        {
            data._cardCollection.Cards.Add(card);
            card.Init();
        }
    }

    /// <summary>GameFlowManager with what its Awake, Start, Save and Load read: the seed, the health bar (with its
    /// year shield look) and the post-processing it sets at start, the time scale's awards, the KPI display and the disaster display.</summary>
    private static void GameFlow(int? seed)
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

        Make<GameFlowManager>(f =>
        {
            f.NeedRandomSeed = seed == null;
            f.Seed = seed ?? 0;
            f.HealthSlider = health;
            f.TimeScaleDisplay = Hidden<UI_Disp_TimeScale>("TimeScale");
            f.UI_KPIDisplay = Hidden<UI_ShowGlobalValue>("KPI");
            f.UI_KPIDisplay.TMP_Money = Add<TextMeshProUGUI>();
            f.Display_Disaster = Make<Display_Disaster>();
        });
    }

    /// <summary>LandManager building a 3 x 3 grid of lands at Awake, with its land item prefab.</summary>
    private static void Lands()
    {
        Transform prefabs = Prefabs();
        Make<LandManager>(l =>
        {
            l.rows = 3;
            l.columes = 3;
            l.OriginLandIndex = new[] { 5 };
            l.StartPlants = new List<string> { "" };
            l.Prefab_Land = LandPrefab(prefabs);
            l.Parent_Land = new GameObject("Lands").transform;
            l.Prefab_LandItem = LandItemPrefab(prefabs);
        });
    }

    /// <summary>The end-round button with the input, achievements and land queues its press goes through.</summary>
    private static UI_Btn_EndThisRound EndRoundButton()
    {
        Make<InputManager>(i =>
        {
            i.BlackBG = Hidden("BlackBG");
            i.NeedShortcut = true;
        });
        Make<AchivementManager>();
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

    /// <summary>MapManager and its hidden delete-origin-card page, whose confirm button calls Confirm.</summary>
    private static DeleteOriginCard DeleteOriginCardPage()
    {
        Transform prefabs = Prefabs();
        var page = Hidden<DeleteOriginCard>("Page_DeleteOriginCard");
        page.OriginCardParent = Under<RectTransform>(page, "OriginCards");
        var origin = Under<Disp_OriginCard>(prefabs, "OriginCard");
        origin.Disp_Card = CardFace(origin, "Disp_Card");
        origin.Chosen_Outline = Under(origin, "Chosen_Outline");
        page.Prefab_OriginCard = origin;
        page.Btn_Confirm = Under<Button>(page, "Btn_Confirm");
        page.Btn_Confirm.interactable = false;
        page.Btn_Confirm.onClick.AddListener(page.Confirm);
        Make<MapManager>(m =>
        {
            m.TMP_Year = Add<TextMeshProUGUI>();
            m.GO_DeleteOriginCard = page.gameObject;
        });
        return page;
    }

    // ----- prefabs: templates under an inactive holder, so they wake only as clones -----

    private static Transform Prefabs()
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        return holder.transform;
    }

    /// <summary>The hand card: collider, sorting canvas, the sprite faded when consumed (its first child), card face,
    /// entries, item picture, outline, trail and its fast-discard page.</summary>
    private static Drag_HandCard HandCardPrefab(Transform prefabs)
    {
        var root = Under<BoxCollider2D>(prefabs, "HandCard");
        var card = Deserialized(root.gameObject.AddComponent<Drag_HandCard>());
        card.Canvas = root.gameObject.AddComponent<Canvas>();
        Under<SpriteRenderer>(card, "Sprite").gameObject.AddComponent<AllIn1SpriteShader.AllIn1Shader>();
        card.FadeMaterial = new Material(Shader.Find("AllIn1SpriteShaders/AllIn1SpriteShader"));
        card.VFX_FadeSmoke = Under<ParticleSystem>(card, "VFX_FadeSmoke");
        card.Card = Under<RectTransform>(card, "Card");
        card.Disp_Card = CardFace(card.Card, "Disp_Card");
        card.EntryParent = Under<CanvasGroup>(card, "EntryParent").transform;
        card.CardPage = Under(card, "CardPage");
        card.Item = Under<Image>(card, "Item").gameObject;
        card.Card_Outline = Under<Image>(card, "Card_Outline").gameObject;
        card.Trail = Under(card, "Trail");
        card.MoneyPos = Under<RectTransform>(card, "MoneyPos");
        card.Script_FastDiscardAndSell = FastDiscard(card);
        card.Page_FastDiscard = card.Script_FastDiscardAndSell.gameObject;
        card.MinPos = new Vector3(-10, -10);
        card.MaxPos = new Vector3(10, 10);
        card.PosY_TransformToItem = 0;
        return card;
    }

    /// <summary>The card face Disp_Card draws: frame, pictures by category, name, type and category badges, time
    /// labels, growth and effect text.</summary>
    private static Disp_Card CardFace(Component parent, string name)
    {
        var face = Under<Disp_Card>(parent, name);
        face.OutSide = Under<Image>(face, "OutSide");
        face.Out = Under<Image>(face, "Out");
        face.Middle = Under<Image>(face, "Middle");
        face.EffectBG = Under<Image>(face, "EffectBG");
        face.PictureBG = Enumerable.Range(0, 3).Select(i => Under(face, "PictureBG" + i)).ToArray();
        face.Pictures = Enumerable.Range(0, 2).Select(i => Under(face, "Picture" + i)).ToArray();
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
        face.Growth = Under(face, "Growth");
        face.TMP_Growth = Under<TextMeshProUGUI>(face, "GrowthText");
        face.TMP_Effect = Under<TextMeshProUGUI>(face, "Effect");
        return face;
    }

    private static FastDiscardAndSell FastDiscard(Component parent)
    {
        var page = Under<FastDiscardAndSell>(parent, "Page_FastDiscard");
        page.Sell = Under(page, "Sell");
        page.CannotSell = Under(page, "CannotSell");
        page.TMP_SellPrice = Under<TextMeshProUGUI>(page, "SellPrice");
        page.TMP_CannotSell = Under<TextMeshProUGUI>(page, "CannotSellText");
        page.CannotMove = Under(page, "CannotMove");
        page.Discard = Under(page, "Discard");
        return page;
    }

    private static Land LandPrefab(Transform prefabs)
    {
        var land = Under<Land>(prefabs, "Land");
        land.gameObject.AddComponent<SpriteRenderer>();
        land.Collider = land.gameObject.AddComponent<BoxCollider2D>();
        land.DownLand = Under<SpriteRenderer>(land, "DownLand");
        land.UnactiveSprite = Under<SpriteRenderer>(land, "UnactiveSprite");
        land.LandDownSprite = Under<SpriteRenderer>(land, "LandDownSprite");
        land.LandSprite = Under<SpriteRenderer>(land, "LandSprite");
        return land;
    }

    /// <summary>The item on a land: animator, collider, picture and shadow, effects, growth bar, lock, count-back,
    /// fast-discard page and detail page.</summary>
    private static Drag_LandItem LandItemPrefab(Transform prefabs)
    {
        var root = Under<BoxCollider2D>(prefabs, "LandItem");
        root.gameObject.AddComponent<Animator>();
        var item = Deserialized(root.gameObject.AddComponent<Drag_LandItem>());
        item.Collider = root;
        item.Picture = Under<Image>(item, "Picture");
        item.Shadow = Under<RectTransform>(item, "Shadow");
        item.Picture_Sprite = Under<SpriteRenderer>(item, "Picture_Sprite");
        item.VFX_Place = Under<ParticleSystem>(item, "VFX_Place");
        item.VFX_Harvest = Under<ParticleSystem>(item, "VFX_Harvest");
        item.CountBack = Under(item, "CountBack");
        item.Slider_Growth = Under<Slider>(item, "Slider_Growth");
        item.PlantInfo = Under(item, "PlantInfo");
        item.Lock = Under(item, "Lock");
        item.GO_HarvestNumMax = Under(item, "GO_HarvestNumMax");
        item.Script_FastDiscardAndSell = FastDiscard(item);
        item.Page_FastDiscard = item.Script_FastDiscardAndSell.gameObject;
        var detail = Under<Disp_LandItem_DetailPage>(item, "DetailPage");
        detail.TMP_Detail_Name = Under<TextMeshProUGUI>(detail, "Name");
        detail.TMP_Detail_Effect = Under<TextMeshProUGUI>(detail, "Effect");
        detail.TMP_Detail_Type = Under<TextMeshProUGUI>(detail, "Type");
        detail.Image_NameBG = Under<Image>(detail, "NameBG");
        detail.Image_TypeBG = Under<Image>(detail, "TypeBG");
        detail.BG = Under<RectTransform>(detail, "BG");
        detail.EntryParent = Under<RectTransform>(detail, "EntryParent");
        item.DetailPage = detail;
        return item;
    }

    // ----- scene objects -----

    /// <summary>A scene object: its fields are set before Awake, as a scene's are, then it wakes.</summary>
    private static T Make<T>(Action<T> set = null) where T : Component
    {
        T component = Hidden<T>(typeof(T).Name);
        set?.Invoke(component);
        component.gameObject.SetActive(true);
        return component;
    }

    /// <summary>A component on an inactive object.</summary>
    private static T Hidden<T>(string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        return Deserialized(go.AddComponent<T>());
    }

    private static GameObject Hidden(string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        return go;
    }

    private static T Under<T>(Component parent, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return Deserialized(go.GetComponent<T>() ?? go.AddComponent<T>());
    }

    private static GameObject Under(Component parent, string name) => Under<RectTransform>(parent, name).gameObject;

    /// <summary>
    /// What Unity's serializer gives a scene object's serialized fields that the scene leaves empty: strings "", arrays
    /// and lists empty, a LocalizedString made (it reads ""). The stand-in's AddComponent is a plain constructor call,
    /// so the game's own components get that here.
    /// </summary>
    private static T Deserialized<T>(T component) where T : Component
    {
        if (component.GetType().Assembly != typeof(CardManager).Assembly) return component;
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
