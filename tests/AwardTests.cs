/*
 * Tests of the award flow that drive the game's own managers through a scene built by hand.
 * Scene() registers the managers, with data of six level 1 cards and five level 1 pendants.
 * CardCollection() or PendantCollection() builds one award screen and hands it to a fresh
 * AwardManager. Each test then awards a pack, lets frames and seconds pass, clicks the pack and a
 * choice, and checks the bag, pendant bar, money and logs. The waits after opening a pack add up
 * the four timing constants that each screen is given; card waits include TurnTime and pendant
 * waits do not. Every test ends by asserting that no exception was caught.
 */
using System.Linq;
using System.Threading.Tasks;
using FMODUnity;
using Manager;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Awards and what they rest on: the year-end card pack opened and a card taken into the bag, a pendant pack taken,
/// skipped and sold, an achievement unlocked once through Steam, a pool handing back what it was given, and a
/// picture asked for before and after the pictures are loaded.
/// </summary>
public class AwardTests : GameTest
{
    // Times of the award screens (the scene's are longer; only their order matters here).
    const float WaitTime = 0.5f, UpTime = 0.3f, ExpandTime = 0.3f, TurnTime = 0.3f;

    [Fact]
    public void YearEndCardPack_OpenedAndOneCardChosen_PutsThatCardInTheBag()
    {
        // Only the card screen is built, so AwardManager.PendantCollection stays null in this
        // test.
        Scene();
        var collection = CardCollection();
        var bag = GameScene.Bag(b => b.LocalizedStr_ThisRoundExplode = new LocalizedString("UI", "ThisRoundExplode"));
        var conclusion = GameScene.Conclusion();
        // One frame lets the new components start before the conclusion generates its award.
        EngineLoop.Frame();

        conclusion.GenerateAward(ConclusionAwardType.CardPack, ConclusionAwardOrigin.YearBonus);
        // The conclusion holds exactly one award button after the year bonus; the clicks below go
        // through it.
        Btn_ConclusionAward award = Assert.Single(conclusion.Awards);
        EngineLoop.Frame();
        award.OnClick();
        Seconds(1.1f); // the pack slides in
        Assert.True(collection.Pack.canMouseInteract);

        collection.Pack.OnMouseDown();
        // 0.5 + 0.3 + 2 × 0.3 + 0.3 + 0.1 = 1.8 seconds: the card timings the screen was given,
        // plus a margin.
        Seconds(WaitTime + UpTime + 2 * ExpandTime + TurnTime + 0.1f); // cards rise, spread and turn face up
        Choice_Card[] choices = collection.Parent_Choice.GetComponentsInChildren<Choice_Card>();
        Assert.Equal(3, choices.Length);
        // Six level 1 cards exist in the data, so three distinct IDs can be drawn; a repeated card
        // would fail here.
        Assert.Equal(3, choices.Select(c => c.thisCardInfo.ID).Distinct().Count());
        Assert.All(choices, c => Assert.Equal(1, c.thisCardInfo.Level)); // the first year gives level 1 cards

        choices[1].OnMouseDown();
        // With one choice picked, the take label counts one of the one allowed, and the sell price
        // shows that card's price of 3.
        Assert.Equal("(1/1)", collection.TMP_Take.text);
        Assert.Equal("3<sprite=0>", collection.TMP_NowPrice.text);
        collection.Take();
        Seconds(0.5f);

        CardInfo taken = Assert.Single(bag.allCardsInBag);
        Assert.Equal(choices[1].thisCardInfo.ID, taken.ID);
        Assert.Equal(taken.Name, Assert.Single(bag.BagCards).TMP_Name.text);
        Assert.False(choices[1].gameObject.activeSelf);
        // The screen's first child is the Page built in CardCollection(); it is hidden once the
        // card is taken.
        Assert.False(collection.transform.GetChild(0).gameObject.activeSelf);
        Assert.Empty(conclusion.Awards);
        // Compared with == rather than Assert.Null so that Unity's object equality is used, under
        // which a destroyed component equals null.
        Assert.True(award == null);
        Assert.Contains("年终奖获得了1级卡包", MapManager.instance.GameNodeLog);
        // The node log names the card that went into the bag.
        Assert.Contains($"开包获取了卡牌[{taken.Name}]", MapManager.instance.GameNodeLog);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void CardPack_ChosenThenSkipped_TheNextPackStartsWithNoPick()
    {
        Scene();
        var collection = CardCollection();
        GameScene.Bag(b => b.LocalizedStr_ThisRoundExplode = new LocalizedString("UI", "ThisRoundExplode"));
        EngineLoop.Frame();
        // The pack is awarded straight through AwardManager, not through a conclusion button.
        AwardManager.instance.AwardCard(1);
        Seconds(1.1f);
        collection.Pack.OnMouseDown();
        Seconds(WaitTime + UpTime + 2 * ExpandTime + TurnTime + 0.1f);
        Choice_Card[] choices = collection.Parent_Choice.GetComponentsInChildren<Choice_Card>();
        choices[1].OnMouseDown();
        // Skipping after a pick is the case checked here: the pick must not carry over to the next
        // pack.
        collection.Skip();
        Seconds(0.5f);

        AwardManager.instance.AwardCard(1); // the same three choices are filled again
        // Read before the second pack lands: the count is already back to zero picks.
        Assert.Equal("(0/1)", collection.TMP_Take.text);
        Seconds(1.1f);
        collection.Pack.OnMouseDown();
        Seconds(WaitTime + UpTime + 2 * ExpandTime + TurnTime + 0.1f);
        // The old choice objects are reused; their array is not fetched again.
        choices[1].OnMouseDown();
        Assert.Equal("(1/1)", collection.TMP_Take.text);
        Assert.Equal("3<sprite=0>", collection.TMP_NowPrice.text);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void PendantPack_TakenGoesToThePendantBar_SkippedPaysTheSkipMoney_SoldPaysItsPrice()
    {
        GameFlowManager flow = Scene();
        var collection = PendantCollection();
        var pendants = GameScene.PendantBar();
        EngineLoop.Frame();
        // Money starts at zero so each later sum can be checked exactly.
        flow.Money = 0;

        PendantInfo taken = OpenPendantPackAndChoose(collection, 0);
        collection.Take();
        Seconds(0.6f);
        PendantInfo owned = Assert.Single(pendants.allPendant);
        Assert.Equal(taken.ID, owned.ID);
        Assert.True(DataManager.instance.GetPendantInfoByID(taken.ID).HaveGain);
        Assert.Equal(taken.ID, Assert.Single(pendants.PendantsObjectList).Image_Pic.sprite.name);
        Assert.False(collection.transform.GetChild(0).gameObject.activeSelf);
        // Taking a pendant neither pays nor costs money.
        Assert.Equal(0, flow.Money);

        AwardManager.instance.AwardPendant(1);
        Seconds(1.1f);
        collection.Skip();
        Seconds(0.6f);
        // Skipping pays SkipMoney, set to 10 in PendantCollection().
        Assert.Equal(10, flow.Money);
        Assert.False(collection.transform.GetChild(0).gameObject.activeSelf);

        PendantInfo sold = OpenPendantPackAndChoose(collection, 2);
        Assert.NotEqual(taken.ID, sold.ID); // a pendant owned is not offered again
        collection.Sell();
        Seconds(0.6f);
        // 10 from the skip plus 4, the sale price that OpenPendantPackAndChoose checks on the
        // price label.
        Assert.Equal(10 + 4, flow.Money);
        Assert.Single(pendants.allPendant);
        // A sold pendant is not marked as gained, and the bar still holds only the one taken
        // before.
        Assert.False(DataManager.instance.GetPendantInfoByID(sold.ID).HaveGain);
        Assert.Contains("开挂件包出售了" + sold.Name, MapManager.instance.GameNodeLog);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void PendantPack_ChosenThenSkipped_TheNextPackStartsWithNoPick()
    {
        Scene();
        var collection = PendantCollection();
        GameScene.PendantBar();
        EngineLoop.Frame();
        OpenPendantPackAndChoose(collection, 0);
        collection.Skip();
        Seconds(0.6f);

        // The second pack picks a different index from the skipped one, so a leftover pick would
        // show as two.
        OpenPendantPackAndChoose(collection, 1); // the price shown is that pendant's alone
        Assert.Equal("(1/1)", collection.TMP_Take.text);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void BigLevel5PendantPack_OneTaken_ThenRerolled_RerollsTheRest()
    {
        Scene();
        // Ten level 5 pendants are added so a pack of level 5 has enough distinct pendants to
        // show.
        for (int i = 1; i <= 10; i++) DataManager.instance._pendantCollection.Pendant.Add(GameScene.Pendant("P5-" + i, level: 5));
        var collection = PendantCollection();
        GameScene.PendantBar();
        EngineLoop.Frame();
        collection.AwardPendant(5, 2, 5); // a big pack of guarantee level 5: five shown, two taken
        Seconds(1.1f);
        collection.Pack.OnMouseDown();
        // Pendants do not turn face up, so TurnTime is left out: 0.5 + 0.3 + 0.6 + 0.1 = 1.5
        // seconds.
        Seconds(WaitTime + UpTime + 2 * ExpandTime + 0.1f);
        Choice_Pendant[] choices = collection.Parent_Choice.GetComponentsInChildren<Choice_Pendant>();
        // The reroll button is shown for this pack.
        Assert.True(collection.Btn_Update.activeSelf);
        choices[0].OnMouseDown();
        collection.Take();
        collection.Refresh(); // the reroll button
        Seconds(1f);

        // Five shown less the one taken leaves four after the reroll.
        Assert.Equal(4, collection.Parent_Choice.GetComponentsInChildren<Choice_Pendant>().Length);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void Achievement_UnlockedOnceThroughSteam_AndReportedAsUnlocked_NothingBeforeSteamStarts()
    {
        GameScene.Game();
        Add<SaveManager>();
        // No Scene() here: only the game, save, achievement and game flow managers are present.
        Add<AchivementManager>();
        GameFlowManager flow = GameScene.GameFlow();
        EngineLoop.Frame();

        flow.Money = -150;
        EventManager.Broadcast(new MoneyChangeEvent { ChangeValue = -100, Source = "test" });
        // Before Steam runs, the change does not unlock the achievement.
        Assert.False(AchivementManager.instance.IsAchUnlock("ACH_Owe200"));

        // The boot scene's SteamIntegration, told to run Steam, starts it on its first frame.
        Add<SteamIntegration>("SteamIntegration").NeedSteam = true;
        EngineLoop.Frame();
        EventManager.Broadcast(new MoneyChangeEvent { ChangeValue = -10, Source = "test" });
        // Two broadcasts after Steam starts; the Assert.Single below checks that the unlock is
        // logged once and not once per event.
        EventManager.Broadcast(new MoneyChangeEvent { ChangeValue = -10, Source = "test" });

        Assert.True(AchivementManager.instance.IsAchUnlock("ACH_Owe200"));
        // Only the achievement that was reached is unlocked; another stays locked.
        Assert.False(AchivementManager.instance.IsAchUnlock("ACH_Pass"));
        Assert.Single(Logged, l => l.Text == "【成就】ACH_Owe200 解锁");
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void CardPool_GivesBackTheCardItWasHanded()
    {
        // Built inactive so the prefab and parent are set before the pool wakes, then activated.
        var pool = Inactive<DisplayCardPool>("DisplayCardPool");
        pool.Prefab_Card = GameScene.CardFace(Prefab("Disp_Card"));
        pool.Parent_Card = new GameObject("Cards", typeof(RectTransform)).transform;
        pool.gameObject.SetActive(true);

        Disp_Card shown = pool.GetFromPool();
        Assert.True(shown.gameObject.activeInHierarchy);
        shown.Disappear(); // the preview's pointer left: the card goes back to the pool
        Assert.False(shown.gameObject.activeSelf);
        Assert.Equal(0f, shown.canvasGroup.alpha);

        // The card handed back is the one given out next, and no second card object is made under
        // the parent.
        Assert.Same(shown, pool.GetFromPool());
        Assert.True(shown.gameObject.activeSelf);
        Assert.Equal(1, pool.Parent_Card.childCount);
        // Asked again while the first card is out, the pool gives a different card.
        Assert.NotSame(shown, pool.GetFromPool());
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void CardPicture_AskedBeforeAndAfterTheLabelsLoad_IsTheSamePlaceholderNamedForTheCard()
    {
        Add<AddressableAssetManager>();
        ImageManager images = GameScene.Pictures();
        // No labels are loaded yet, yet a sprite named for the ID is returned.
        Sprite before = images.GetPictureByID("C-7");
        Assert.Equal("C-7", before.name);

        // The scene loader loads the run's pictures by the character's labels.
        Task load = AddressableAssetManager.instance.LoadSpritesByLabels(new[] { "Character-StrongGrow", "Character-All" }, true);
        // The load has finished by the time the call returns; no frame is run for it.
        Assert.True(load.IsCompletedSuccessfully);
        // The log line ends with a count of zero pictures for the two labels.
        Assert.Contains(Logged, l => l.Text == "[Addressables] 加载完成：Character-StrongGrow,Character-All  共0张");

        // The same placeholder object is returned after the load; a second ID gets a placeholder
        // of its own.
        Assert.Same(before, images.GetPictureByID("C-7"));
        Sprite other = images.GetPictureByID("P-7");
        Assert.NotSame(before, other);
        Assert.Equal("P-7", other.name);
        Assert.Empty(Exceptions);
    }

    // ----- the pendant pack as the player opens it -----

    /// <summary>Awards a pendant pack, opens it when it has landed, waits for the pendants to spread and picks one.</summary>
    private static PendantInfo OpenPendantPackAndChoose(Award_PendantCollection collection, int index)
    {
        // Each call awards a fresh level 1 pack, so calling it twice in a test opens two packs.
        AwardManager.instance.AwardPendant(1);
        Seconds(1.1f);
        collection.Pack.OnMouseDown();
        Seconds(WaitTime + UpTime + 2 * ExpandTime + 0.1f);
        Choice_Pendant[] choices = collection.Parent_Choice.GetComponentsInChildren<Choice_Pendant>();
        Assert.Equal(3, choices.Length);
        // Three distinct pendants must be offered; with five pendants and one owned, four remain
        // to choose from.
        Assert.Equal(3, choices.Select(c => c.Info.ID).Distinct().Count());
        choices[index].OnMouseDown();
        // The price label of a level 1 pendant pick: 4.
        Assert.Equal("4<sprite=0>", collection.TMP_NowPrice.text);
        return choices[index].Info;
    }

    // ----- the game scene's objects, references set as the scene holds them -----

    /// <summary>
    /// The managers the awards read: game, save, pictures, data (six level 1 cards and five level 1 pendants, as
    /// the loaders leave them), game flow in its first year, map, the card piles, the deck page and records.
    /// </summary>
    private static GameFlowManager Scene()
    {
        // The genre matches the character given to the odd-numbered cards below.
        GameScene.Game(g => g.GenreStr = new[] { "StrongGrow" });
        GameScene.Save();
        Add<AddressableAssetManager>();
        GameScene.Pictures();
        Add<AchivementManager>();
        DataManager data = GameScene.Data(Enumerable.Range(1, 6)
            .Select(i => GameScene.Card("C-" + i, type: "Mineral", character: i % 2 == 0 ? "Common" : "StrongGrow")).ToArray());
        for (int i = 1; i <= 5; i++) data._pendantCollection.Pendant.Add(GameScene.Pendant("P-" + i));

        GameFlowManager flow = GameScene.GameFlow();
        // The first year; with HighLevelCardBeginYear and HighLevelPendantBeginYear at 3, the
        // packs hold level 1 choices.
        flow.PassedYears = 1;
        GameScene.Map();
        Add<CardManager>();
        Add<Disp_DeckPage>();
        GameScene.Records();
        return flow;
    }

    /// <summary>The award manager of the game scene with both award screens.</summary>
    private static AwardManager Awards(Award_CardCollection cards, Award_PendantCollection pendants)
    {
        // References are set while the object is inactive and it is activated last, so whatever
        // runs when it wakes already finds both screens; the screens are built the same way.
        var manager = Inactive<AwardManager>("AwardManager");
        manager.CardCollection = cards;
        manager.PendantCollection = pendants;
        manager.gameObject.SetActive(true);
        return manager;
    }

    /// <summary>The card award screen: its page (first child) with the pack, the choice row and the buttons.</summary>
    private static Award_CardCollection CardCollection()
    {
        var collection = Inactive<Award_CardCollection>("Award_CardCollection");
        collection.gameObject.AddComponent<CanvasGroup>();
        // The first child of the screen, checked by the tests when a pack closes.
        GameObject page = Under<RectTransform>(collection.gameObject, "Page").gameObject;
        collection.Pack = Pack(page);
        collection.AwardPage = Under<RectTransform>(page, "AwardPage").gameObject;
        collection.Parent_Choice = Under<RectTransform>(collection.AwardPage, "Choices");
        collection.Btns = Under<RectTransform>(page, "Btns").gameObject;
        collection.Btn_Skip = Under<RectTransform>(collection.Btns, "Btn_Skip");
        collection.Btn_Take = Under<RectTransform>(collection.Btns, "Btn_Take");
        collection.Btn_Sell = Under<RectTransform>(collection.Btns, "Btn_Sell");
        collection.TMP_Take = Under<TextMeshProUGUI>(collection.Btn_Take.gameObject, "TMP_Take");
        collection.TMP_Sell = Under<TextMeshProUGUI>(collection.Btn_Sell.gameObject, "TMP_Sell");
        collection.TMP_NowPrice = Under<TextMeshProUGUI>(collection.Btn_Sell.gameObject, "TMP_NowPrice");
        collection.SFX_CardOut = collection.gameObject.AddComponent<StudioEventEmitter>();
        collection.SFX_Take = collection.gameObject.AddComponent<StudioEventEmitter>();
        collection.Interval = 300;
        collection.WaitTime = WaitTime;
        collection.UpTime = UpTime;
        collection.ExpandTime = ExpandTime;
        collection.HighLevelCardBeginYear = 3;
        collection.StageMultiplier = 0.5f;
        // Four weights adding up to 100.
        collection.OriginCardPossibility = new[] { 70f, 22f, 7f, 1f };
        collection.Prefab_Choice = ChoicePrefab();
        collection.gameObject.SetActive(true);
        // A screen-specific AwardManager is made with the other screen left null.
        Awards(collection, null);
        return collection;
    }

    /// <summary>The pendant award screen, laid out as the card one, with the pendant bar it fills.</summary>
    private static Award_PendantCollection PendantCollection()
    {
        var collection = Inactive<Award_PendantCollection>("Award_PendantCollection");
        collection.gameObject.AddComponent<CanvasGroup>();
        GameObject page = Under<RectTransform>(collection.gameObject, "Page").gameObject;
        collection.Pack = Pack(page);
        collection.AwardPage = Under<RectTransform>(page, "AwardPage").gameObject;
        collection.Parent_Choice = Under<RectTransform>(collection.AwardPage, "Choices");
        collection.Btns = Under<RectTransform>(page, "Btns").gameObject;
        collection.Btn_Update = Under<RectTransform>(collection.Btns, "Btn_Update").gameObject;
        collection.Btn_Skip = Under<RectTransform>(collection.Btns, "Btn_Skip");
        collection.Btn_Take = Under<RectTransform>(collection.Btns, "Btn_Take");
        collection.Btn_Sell = Under<RectTransform>(collection.Btns, "Btn_Sell");
        collection.TMP_Take = Under<TextMeshProUGUI>(collection.Btn_Take.gameObject, "TMP_Take");
        collection.TMP_Sell = Under<TextMeshProUGUI>(collection.Btn_Sell.gameObject, "TMP_Sell");
        collection.TMP_NowPrice = Under<TextMeshProUGUI>(collection.Btn_Sell.gameObject, "TMP_NowPrice");
        collection.SFX_CardOut = collection.gameObject.AddComponent<StudioEventEmitter>();
        collection.SFX_Take = collection.gameObject.AddComponent<StudioEventEmitter>();
        collection.SkipMoney = 10;
        // A horizontal range of −700 to 700 is given for the pendant choices, beside the 300
        // interval.
        collection.MaxPosX = 700;
        collection.MinPosX = -700;
        collection.Interval = 300;
        collection.WaitTime = WaitTime;
        collection.UpTime = UpTime;
        collection.ExpandTime = ExpandTime;
        collection.HighLevelPendantBeginYear = 3;
        collection.StageMultiplier = 0.5f;
        collection.OriginPendantPossibility = new[] { 70f, 22f, 7f, 1f };
        collection.Prefab_Choice = PendantChoicePrefab();
        collection.gameObject.SetActive(true);
        Awards(null, collection);
        return collection;
    }

    /// <summary>A pack on the award page: its skeleton (whose data holds the pack slot's attachment), shine and
    /// the sprites of each guarantee level.</summary>
    private static CardPack Pack(GameObject page)
    {
        var go = Under<RectTransform>(page, "CardPack").gameObject;
        var pack = go.AddComponent<CardPack>();
        pack.Animator_CardPack = go.AddComponent<Animator>();
        pack.skeletonGraphic = go.AddComponent<SkeletonGraphic>();
        pack.VFX_Keep = Under<RectTransform>(go, "VFX_Keep").gameObject;
        pack.Display_ShineImage = Under<RectTransform>(go, "Shine");
        pack.SFX_PackOpen = go.AddComponent<StudioEventEmitter>();
        pack.SFX_PackPlace = go.AddComponent<StudioEventEmitter>();
        pack.SFX_MouseEnter = go.AddComponent<StudioEventEmitter>();
        // Five sprites each for the normal and big packs.
        pack.PackSprites = Pics("Pack", 5);
        pack.BigPackSprites = Pics("BigPack", 5);
        pack.SlotChanger = go.AddComponent<Award_ChangeSpineSlot>();
        pack.SlotChanger.Slot = "Pack";
        pack.SlotChanger.Key = "Pack";
        Spine.SkeletonData skeleton = pack.skeletonGraphic.Skeleton.Data;
        // The base skin of the pack's skeleton gets an attachment on the Pack slot under the Pack
        // key, the slot and key given to the slot changer above.
        skeleton.FindSkin(pack.SlotChanger.baseSkinName).SetAttachment(skeleton.FindSlot("Pack").Index, "Pack", new Spine.Attachment("Pack"));
        return pack;
    }

    /// <summary>A card choice of the award page: the card view with its back, glow, shine and mask.</summary>
    private static Choice_Card ChoicePrefab()
    {
        // A BoxCollider2D is added to each choice prefab, as to the card choices, which the tests
        // click with OnMouseDown.
        var go = Prefab("Choice_Card", typeof(BoxCollider2D));
        var choice = go.AddComponent<Choice_Card>();
        choice.Disp_Card = GameScene.CardFace(Under(go, "Card"));
        choice.Back = Under<RectTransform>(go, "Back").gameObject;
        choice.Display_GlowOut = Under<RectTransform>(go, "GlowOut").gameObject;
        choice.Display_Shine = Under<RectTransform>(go, "Shine").gameObject;
        choice.Display_ShineImage = Under<RectTransform>(go, "ShineImage");
        choice.Mask = Under<RectTransform>(go, "Mask").gameObject;
        choice.EntryParent = Under<RectTransform>(go, "Entries");
        choice.EntryCanvasGroup = choice.EntryParent.gameObject.AddComponent<CanvasGroup>();
        choice.SFX_Turn = go.AddComponent<StudioEventEmitter>();
        choice.SFX_MouseEnter = go.AddComponent<StudioEventEmitter>();
        choice.MaxScale = Vector3.one;
        choice.NormalScale = Vector3.one;
        return choice;
    }

    /// <summary>A pendant choice: its picture, glow and detail page.</summary>
    private static Choice_Pendant PendantChoicePrefab()
    {
        var go = Prefab("Choice_Pendant", typeof(BoxCollider2D));
        var choice = go.AddComponent<Choice_Pendant>();
        choice.Image_Pic = Under<Image>(go, "Pic");
        choice.Display_GlowOut = Under<RectTransform>(go, "GlowOut").gameObject;
        choice.DetailPage = GameScene.PendantDetailPage(go);
        return choice;
    }
}
