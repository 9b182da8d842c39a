using System;
using System.Collections.Generic;
using System.Linq;
using Manager;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The run's card jobs through CardManager and BagManager as the game scene joins them: drawing from the bag into the
/// hand, playing a spell (dragged, or with the play-all button to each pile it goes to), placing an item on a land, the
/// round's end and the year's start moving the piles, deleting an origin card, saving and loading the piles, the
/// empty bag, the deck page with its discard and consumed piles and a pick of cards for an effect, the details shown
/// on hover, and the in-run log of a round.
/// </summary>
public class CardTests : GameTest
{
    // The origin deck most tests start with (a new run's bag), in this order.
    private static readonly string[] Deck = { "Spell-Gold", "Spell-Rain", "Item-Cow", "Spell-Sun" };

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
        Assert.Empty(Exceptions);

        Restart();
        Assert.Equal(first, ClickTheBag(seed: 3));
        Restart();
        Assert.NotEqual(first, ClickTheBag(seed: 4));
    }

    [Fact]
    public void Spell_DraggedOverThePlayLine_PaysItsEffectReachesThePlayCardListenersAndGoesToTheDiscardPile()
    {
        Scene("Spell-Gold");
        GameScene.Buffs();
        GameScene.Records();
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
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void AllPlayButton_PlaysEachSpell_ToTheDiscardPileBackToTheBagOrConsumed()
    {
        Scene("Spell-Gold", "Spell-Back", "Spell-Burn");
        GameScene.Buffs();
        GameScene.Records();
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
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void ItemCard_UsedOnAnEmptyLand_IsPlacedThereAndLeavesTheHand()
    {
        Scene("Item-Cow");
        GameScene.Records();
        GameScene.Lands();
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
        Assert.Empty(Exceptions);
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
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void InRunLog_AfterARoundWithACardPlayed_ShowsItsLinesInOrder_EachWithItsTime()
    {
        LocalizationSettings.SetEntry("zh-CN", "Card", "Spell-Gold-Name", "Gold coin");
        LocalizationSettings.SetEntry("zh-CN", "Log", "LocalStr_CardPlay", "Played {cardName}");
        LocalizationSettings.SetEntry("zh-CN", "Log", "LocalStr_MoneyAdd", "{reason} +{num}");
        LocalizationSettings.SetEntry("zh-CN", "Log", "LocalStr_RoundEnd", "Round ends");
        LocalizationSettings.SetEntry("zh-CN", "Log", "LocalStr_RoundBegin", "Round begins");
        Scene("Spell-Gold");
        GameScene.Buffs();
        RecordManager record = GameScene.Records();
        UI_Btn_EndThisRound endRound = EndRoundButton();
        var allPlay = Make<UI_Bag_AllPlay>(a => a.animator = Add<Animator>());
        EngineLoop.Frame();
        BagManager.Instance.OnPointerClick(null);
        Seconds(0.5f);

        allPlay.OnClick();
        Seconds(2f);
        endRound.OnClick(); // the round ends and the next begins
        Seconds(1f);

        string log = record.TMP_Log.text;
        Assert.Matches(@"^(\[\d\d:\d\d:\d\d\] .+\r?\n){4}$", log);
        Assert.Equal(new[] { "Played Gold coin", "Gold coin +5", "Round ends", "Round begins" },
            log.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Substring(11)));
        Assert.Empty(Exceptions);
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
        Assert.Empty(Exceptions);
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
        Assert.Empty(Exceptions);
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

        Restart();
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
        Assert.Empty(Exceptions);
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
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void DeckPage_ShowsThePiles_AndAnEffectsPickTakesTheClickedHandAndDiscardCards_UntilCancelled()
    {
        Scene(Deck);
        var page = DeckPage();
        var shown = new List<bool>();
        page.OnActiveChange += shown.Add;
        EngineLoop.Frame();
        BagManager.Instance.OnPointerClick(null);
        Seconds(0.5f);
        CardManager.Instance.HandCards[0].DiscardThis();
        Seconds(1f);
        Drag_HandCard[] hand = CardManager.Instance.HandCards.ToArray();

        page.gameObject.SetActive(true); // the deck button
        Disp_DiscardCard discarded = page.DiscardCards.Single();
        Assert.Equal(new[] { true }, shown);
        Assert.Equal(BagManager.Instance.allCardsInBag.Select(c => c.Name),
            BagManager.Instance.BagCards.Where(c => c.gameObject.activeSelf).Select(c => c.TMP_Name.text));
        Assert.Equal(discarded.thisCardInfo.Name, discarded.Disp_Card.TMP_Name.text);

        // An effect asks for a card of the hand and one of the discard pile (no effect in src begins a pick: set as one
        // would).
        CardManager.Instance.IsChoosingHandCard = CardManager.Instance.IsChoosingDiscardCard = true;
        CardManager.Instance.NeedChooseNum = 1;
        hand[0].OnMouseDown();
        hand[1].OnMouseDown(); // one is enough
        discarded.OnPointerClick(null);
        Assert.Equal(new[] { hand[0] }, CardManager.Instance.ChosenHandCards);
        Assert.Equal((true, false, false), (hand[0].IsChosen, hand[1].IsChosen, CardManager.Instance.IsDragCard));
        Assert.Equal(new[] { discarded }, CardManager.Instance.ChosenDiscardCards);
        Assert.True(discarded.Chosen_Outline.activeSelf);
        hand[0].OnMouseDown(); // clicked again: put back
        hand[1].OnMouseDown();
        Assert.Equal(new[] { hand[1] }, CardManager.Instance.ChosenHandCards);

        CardManager.Instance.CancelChooseCard();
        page.gameObject.SetActive(false);
        Assert.False(CardManager.Instance.isChoosingCard);
        Assert.Empty(CardManager.Instance.ChosenHandCards.Concat<Component>(CardManager.Instance.ChosenDiscardCards));
        Assert.False(hand[1].IsChosen || discarded.Chosen_Outline.activeSelf);
        Assert.Equal(new[] { true, false }, shown);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void DeckPage_WhenOpened_ShowsTheDiscardPileAndEachConsumedKindWithItsCount()
    {
        Scene("Spell-Rain", "Spell-Burn", "Spell-Burn");
        var page = DeckPage();
        EngineLoop.Frame();
        BagManager.Instance.OnPointerClick(null);
        Seconds(0.5f);
        foreach (Drag_HandCard card in CardManager.Instance.HandCards.ToList()) card.UseCard();
        Seconds(1f);

        page.gameObject.SetActive(true); // the deck button
        page.gameObject.SetActive(false);
        page.gameObject.SetActive(true); // opened again: built again, not added to
        // Each face shows its card's name: the name's key, as no string table is filled here.
        Assert.Equal("Spell-Rain-Name", Assert.Single(page.DiscardCards).Disp_Card.TMP_Name.text);
        Disp_Discard_ConsumeCard burnt = Assert.Single(page.ConsumeCards);
        Assert.Equal(("Spell-Burn-Name", "x 2"), (burnt.Disp_Card.TMP_Name.text, burnt.TMP_ConsumeNum.text));
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void Hover_OnAHandCardALandItemAndAPendant_ShowsTheirDetailsWithTheKeywordEntries()
    {
        LocalizationSettings.SetEntry("zh-CN", "Entry", "Entry-1", "Thorn");
        LocalizationSettings.SetEntry("zh-CN", "Entry", "Entry-1Explain", "Pricks whoever touches it.");
        LocalizationSettings.SetEntry("zh-CN", "Card", "Item-Cow-EffectDescription", "Grazes by the Thorn hedge.");
        LocalizationSettings.SetEntry("zh-CN", "Pendant", "P-Rose-EffectDescription", "A Thorn for the bar.");
        Scene("Item-Cow");
        GameScene.Records();
        GameScene.Lands();
        PendantManager pendants = GameScene.PendantBar();
        Disp_Pendant_DetailPage detail = pendants.DetailPage;
        detail.needResetEntryPos = true; // its entries placed by their Disp_EntryParent, here for a pendant without a card
        detail.Disp_EntryParent = detail.EntryParent.gameObject.AddComponent<Disp_EntryParent>();
        detail.EntryNoCardPos = new Vector2(0, -40);
        DataManager.instance._pendantCollection.Pendant.Add(GameScene.Pendant("P-Rose"));
        EngineLoop.Frame();
        LandManager.instance.InitLands();
        BagManager.Instance.OnPointerClick(null);
        Seconds(0.5f);
        Drag_HandCard cow = CardManager.Instance.HandCards.Single();
        Assert.Equal(0f, cow.EntryParent.GetComponent<CanvasGroup>().alpha);

        cow.OnMouseEnter();
        Assert.Equal(1f, cow.EntryParent.GetComponent<CanvasGroup>().alpha);
        Assert.Equal("Grazes by the <b>Thorn</b> hedge.", cow.Disp_Card.TMP_Effect.text); // the keyword marked
        Assert.Equal(EntryTip, Assert.Single(cow.EntryParent.GetComponentsInChildren<Disp_Entry>()).TMP_Text.text);

        cow.UseCard(LandManager.instance.GetLand(1, 1));
        Seconds(1f);
        Drag_LandItem item = LandManager.instance.GetLand(1, 1).thisItem;
        Assert.Equal(0f, item.DetailPage.GetComponent<CanvasGroup>().alpha);
        item.OnMouseEnter();
        Seconds(0.3f);
        Assert.Equal(1f, item.DetailPage.GetComponent<CanvasGroup>().alpha);
        Assert.Equal((cow.thisCardInfo.Name, "Grazes by the <b>Thorn</b> hedge."), (item.DetailPage.TMP_Detail_Name.text, item.DetailPage.TMP_Detail_Effect.text));
        Assert.Equal(EntryTip, Assert.Single(item.DetailPage.EntryParent.GetComponentsInChildren<Disp_Entry>()).TMP_Text.text);

        pendants.AddPendant(DataManager.instance.GetPendantByID("P-Rose"));
        EngineLoop.Frame();
        pendants.PendantsObjectList.Single().OnPointerEnter(null);
        Seconds(0.7f);
        Assert.True(detail.gameObject.activeInHierarchy);
        Assert.Equal(("P-Rose-Name", "A <b>Thorn</b> for the bar."), (detail.TMP_Name.text, detail.TMP_Description.text));
        Assert.Equal(EntryTip, Assert.Single(detail.EntryParent.GetComponentsInChildren<Disp_Entry>()).TMP_Text.text);
        Assert.Equal(1f, detail.EntryCanvasGroup.alpha);
        Assert.Equal(new Vector2(0, -40), detail.Disp_EntryParent.rectTransform.anchoredPosition);
        pendants.PendantsObjectList.Single().OnPointerExit(null);
        Assert.False(detail.gameObject.activeInHierarchy);
        Assert.Empty(Exceptions);
    }

    // ----- helpers -----

    /// <summary>The keyword entry's tooltip as Disp_Entry writes it.</summary>
    private const string EntryTip = "<b><size=23><color=#290D01>Thorn</color></size></b>\nPricks whoever touches it.";

    /// <summary>The deck page, closed, with the prefabs of its discard and consumed piles (a card face, a chosen outline
    /// and, for a consumed kind, its count) and their parents.</summary>
    private static Disp_DeckPage DeckPage() => Make<Disp_DeckPage>("DeckPage", d =>
    {
        d.ExpandLand = Hidden("ExpandLand");
        d.Prefab_DiscardCard = PileCard<Disp_DiscardCard>("DiscardCard");
        d.Parent_DiscardCard = Under(d, "DiscardCards").transform;
        d.Prefab_ConsumeCard = PileCard<Disp_Discard_ConsumeCard>("ConsumeCard");
        d.Prefab_ConsumeCard.TMP_ConsumeNum = Under<TextMeshProUGUI>(d.Prefab_ConsumeCard, "ConsumeNum");
        d.Parent_ConsumeCard = Under(d, "ConsumeCards").transform;
    }, active: false);

    private static T PileCard<T>(string name) where T : Disp_DiscardCard
    {
        var view = Prefab(name).AddComponent<T>();
        view.Disp_Card = GameScene.CardFace(Under(view, "Disp_Card"));
        view.Chosen_Outline = Under(view, "Chosen_Outline");
        view.Chosen_Outline.SetActive(false);
        return view;
    }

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

    /// <summary>
    /// The table of cards: a spell paying 5 money when played, two spells without effect, an item, a spell going back
    /// to the bag when played and one consumed; each costs one time label.
    /// </summary>
    private static CardInfo[] Cards() => new[]
    {
        GameScene.Card("Spell-Gold", type: "Animal", effect: "Play<Global,Money,5>"),
        GameScene.Card("Spell-Rain", type: "Animal"),
        GameScene.Card("Item-Cow", "Item", "Animal"),
        GameScene.Card("Spell-Sun", type: "Animal"),
        GameScene.Card("Spell-Back", type: "Animal", effect: "(BackBag)"),
        GameScene.Card("Spell-Burn", type: "Animal", effect: "(Consume)"),
    };

    /// <summary>
    /// The game scene's objects that the card jobs run on: the boot singletons (save, settings with draws on the seed,
    /// pictures, the card data), GameFlowManager, CardManager with its hand card prefab and BagManager. A new run
    /// (needLoad false) starts with the origin deck in the bag and re-seeds the game's generator from the seed, as
    /// LoadGame does; a null seed is a random one.
    /// </summary>
    private static void Scene(params string[] originDeck) => Scene(originDeck, 11);

    private static void Scene(string[] originDeck, int? seed, bool needLoad = false)
    {
        GameScene.Save(needLoad);
        GameScene.Game(g => g.isDrawDependOnSeed = true);
        Add<AddressableAssetManager>();
        GameScene.Pictures();
        GameScene.Data(d => d.OriginDeckData.OriginCardNames = originDeck.ToList(), Cards());
        GameScene.GameFlow(seed);
        Common.CommonFunc.initialized = false;
        GameScene.Hand();
        GameScene.Bag();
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
        return GameScene.EndRoundButton();
    }

    /// <summary>MapManager and its hidden delete-origin-card page, whose confirm button calls Confirm.</summary>
    private static DeleteOriginCard DeleteOriginCardPage()
    {
        var page = Inactive<DeleteOriginCard>("Page_DeleteOriginCard", typeof(RectTransform));
        page.OriginCardParent = Under<RectTransform>(page, "OriginCards");
        var origin = Prefab("OriginCard").AddComponent<Disp_OriginCard>();
        origin.Disp_Card = GameScene.CardFace(Under(origin, "Disp_Card"));
        origin.Chosen_Outline = Under(origin, "Chosen_Outline");
        page.Prefab_OriginCard = origin;
        page.Btn_Confirm = Under<Button>(page, "Btn_Confirm");
        page.Btn_Confirm.interactable = false;
        page.Btn_Confirm.onClick.AddListener(page.Confirm);
        GameScene.Map(m => m.GO_DeleteOriginCard = page.gameObject);
        return page;
    }
}
