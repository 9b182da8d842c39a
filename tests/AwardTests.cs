using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FMODUnity;
using Manager;
using MoreMountains.Tools;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Rendering.PostProcessing;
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

    // What the scripts log; exceptions thrown by a script are logged too, and the frame goes on, as in Unity.
    readonly List<string> logs = new List<string>();
    readonly List<string> exceptions = new List<string>();

    public AwardTests()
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
        logs.Add(text);
        if (type == LogType.Exception) exceptions.Add(text);
    }

    [Fact]
    public void YearEndCardPack_OpenedAndOneCardChosen_PutsThatCardInTheBag()
    {
        Scene();
        var collection = CardCollection();
        var bag = Bag();
        var conclusion = Conclusion();
        EngineLoop.Frame();

        conclusion.GenerateAward(ConclusionAwardType.CardPack, ConclusionAwardOrigin.YearBonus);
        Btn_ConclusionAward award = Assert.Single(conclusion.Awards);
        EngineLoop.Frame();
        award.OnClick();
        Seconds(1.1f); // the pack slides in
        Assert.True(collection.Pack.canMouseInteract);

        collection.Pack.OnMouseDown();
        Seconds(WaitTime + UpTime + 2 * ExpandTime + TurnTime + 0.1f); // cards rise, spread and turn face up
        Choice_Card[] choices = collection.Parent_Choice.GetComponentsInChildren<Choice_Card>();
        Assert.Equal(3, choices.Length);
        Assert.Equal(3, choices.Select(c => c.thisCardInfo.ID).Distinct().Count());
        Assert.All(choices, c => Assert.Equal(1, c.thisCardInfo.Level)); // the first year gives level 1 cards

        choices[1].OnMouseDown();
        Assert.Equal("(1/1)", collection.TMP_Take.text);
        Assert.Equal("3<sprite=0>", collection.TMP_NowPrice.text);
        collection.Take();
        Seconds(0.5f);

        CardInfo taken = Assert.Single(bag.allCardsInBag);
        Assert.Equal(choices[1].thisCardInfo.ID, taken.ID);
        Assert.Equal(taken.Name, Assert.Single(bag.BagCards).TMP_Name.text);
        Assert.False(choices[1].gameObject.activeSelf);
        Assert.False(collection.transform.GetChild(0).gameObject.activeSelf);
        Assert.Empty(conclusion.Awards);
        Assert.True(award == null);
        Assert.Contains("年终奖获得了1级卡包", MapManager.instance.GameNodeLog);
        Assert.Contains($"开包获取了卡牌[{taken.Name}]", MapManager.instance.GameNodeLog);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void PendantPack_TakenGoesToThePendantBar_SkippedPaysTheSkipMoney_SoldPaysItsPrice()
    {
        GameFlowManager flow = Scene();
        var collection = PendantCollection();
        var pendants = Pendants();
        EngineLoop.Frame();
        flow.Money = 0;

        PendantInfo taken = OpenPendantPackAndChoose(collection, 0);
        collection.Take();
        Seconds(0.6f);
        PendantInfo owned = Assert.Single(pendants.allPendant);
        Assert.Equal(taken.ID, owned.ID);
        Assert.True(DataManager.instance.GetPendantInfoByID(taken.ID).HaveGain);
        Assert.Equal(taken.ID, Assert.Single(pendants.PendantsObjectList).Image_Pic.sprite.name);
        Assert.False(collection.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(0, flow.Money);

        AwardManager.instance.AwardPendant(1);
        Seconds(1.1f);
        collection.Skip();
        Seconds(0.6f);
        Assert.Equal(10, flow.Money);
        Assert.False(collection.transform.GetChild(0).gameObject.activeSelf);

        PendantInfo sold = OpenPendantPackAndChoose(collection, 2);
        Assert.NotEqual(taken.ID, sold.ID); // a pendant owned is not offered again
        collection.Sell();
        Seconds(0.6f);
        Assert.Equal(10 + 4, flow.Money);
        Assert.Single(pendants.allPendant);
        Assert.False(DataManager.instance.GetPendantInfoByID(sold.ID).HaveGain);
        Assert.Contains("开挂件包出售了" + sold.Name, MapManager.instance.GameNodeLog);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void Achievement_UnlockedOnceThroughSteam_AndReportedAsUnlocked_NothingBeforeSteamStarts()
    {
        var gameManager = Inactive<GameManager>("GameManager");
        gameManager.versionText = Add<TextMeshProUGUI>();
        gameManager.gameObject.SetActive(true);
        Add<SaveManager>();
        Add<AchivementManager>();
        GameFlowManager flow = GameFlow();
        EngineLoop.Frame();

        flow.Money = -150;
        EventManager.Broadcast(new MoneyChangeEvent { ChangeValue = -100, Source = "test" });
        Assert.False(AchivementManager.instance.IsAchUnlock("ACH_Owe200"));

        // The boot scene's SteamIntegration, told to run Steam, starts it on its first frame.
        Add<SteamIntegration>("SteamIntegration").NeedSteam = true;
        EngineLoop.Frame();
        EventManager.Broadcast(new MoneyChangeEvent { ChangeValue = -10, Source = "test" });
        EventManager.Broadcast(new MoneyChangeEvent { ChangeValue = -10, Source = "test" });

        Assert.True(AchivementManager.instance.IsAchUnlock("ACH_Owe200"));
        Assert.False(AchivementManager.instance.IsAchUnlock("ACH_Pass"));
        Assert.Single(logs, l => l == "【成就】ACH_Owe200 解锁");
        Assert.Empty(exceptions);
    }

    [Fact]
    public void CardPool_GivesBackTheCardItWasHanded()
    {
        var pool = Inactive<DisplayCardPool>("DisplayCardPool");
        pool.Prefab_Card = CardPrefab();
        pool.Parent_Card = new GameObject("Cards", typeof(RectTransform)).transform;
        pool.gameObject.SetActive(true);

        Disp_Card shown = pool.GetFromPool();
        Assert.True(shown.gameObject.activeInHierarchy);
        shown.Disappear(); // the preview's pointer left: the card goes back to the pool
        Assert.False(shown.gameObject.activeSelf);
        Assert.Equal(0f, shown.canvasGroup.alpha);

        Assert.Same(shown, pool.GetFromPool());
        Assert.True(shown.gameObject.activeSelf);
        Assert.Equal(1, pool.Parent_Card.childCount);
        Assert.NotSame(shown, pool.GetFromPool());
        Assert.Empty(exceptions);
    }

    [Fact]
    public void CardPicture_AskedBeforeAndAfterTheLabelsLoad_IsTheSamePlaceholderNamedForTheCard()
    {
        Add<AddressableAssetManager>();
        ImageManager images = Images();
        Sprite before = images.GetPictureByID("C-7");
        Assert.Equal("C-7", before.name);

        // The scene loader loads the run's pictures by the character's labels.
        Task load = AddressableAssetManager.instance.LoadSpritesByLabels(new[] { "Character-StrongGrow", "Character-All" }, true);
        Assert.True(load.IsCompletedSuccessfully);
        Assert.Contains("[Addressables] 加载完成：Character-StrongGrow,Character-All  共0张", logs);

        Assert.Same(before, images.GetPictureByID("C-7"));
        Sprite other = images.GetPictureByID("P-7");
        Assert.NotSame(before, other);
        Assert.Equal("P-7", other.name);
        Assert.Empty(exceptions);
    }

    // ----- the pendant pack as the player opens it -----

    /// <summary>Awards a pendant pack, opens it when it has landed, waits for the pendants to spread and picks one.</summary>
    private static PendantInfo OpenPendantPackAndChoose(Award_PendantCollection collection, int index)
    {
        AwardManager.instance.AwardPendant(1);
        Seconds(1.1f);
        collection.Pack.OnMouseDown();
        Seconds(WaitTime + UpTime + 2 * ExpandTime + 0.1f);
        Choice_Pendant[] choices = collection.Parent_Choice.GetComponentsInChildren<Choice_Pendant>();
        Assert.Equal(3, choices.Length);
        Assert.Equal(3, choices.Select(c => c.Info.ID).Distinct().Count());
        choices[index].OnMouseDown();
        Assert.Equal("4<sprite=0>", collection.TMP_NowPrice.text);
        return choices[index].Info;
    }

    // ----- the game scene's objects, references set as the scene holds them -----

    /// <summary>
    /// The managers the awards read: game, save, pictures, data (six level 1 cards and five level 1 pendants, as
    /// the loaders leave them), game flow in its first year, map, deck page and records.
    /// </summary>
    private static GameFlowManager Scene()
    {
        var gameManager = Inactive<GameManager>("GameManager");
        gameManager.versionText = Add<TextMeshProUGUI>();
        gameManager.GenreStr = new[] { "StrongGrow" };
        gameManager.gameObject.SetActive(true);
        Add<SaveManager>();
        Add<AddressableAssetManager>();
        Images();
        Add<AchivementManager>();

        var data = Inactive<DataManager>("DataManager");
        data.CharacterNames = new List<string> { "StrongGrow" };
        data.CommonName = "Common";
        data.ValueTypeTable = ScriptableObject.CreateInstance<ValueTableData>();
        data.ValueTypeTable.ValueTable.Add(new ValueTableData.ValueAndType { valName = "Name", type = ValType.String });
        data.ValueTypeTable.ValueTable.Add(new ValueTableData.ValueAndType { valName = "Type", type = ValType.String });
        data.SellParameter = ScriptableObject.CreateInstance<SellParameterData>();
        data.SellParameter.BasePrices = new[] { 3, 6, 9, 12, 15 };
        data.SellParameter.BasePendantPrices = new[] { 4, 8, 12, 16, 20 };
        data.OriginDeckData = ScriptableObject.CreateInstance<OriginDeckData>();
        data.gameObject.SetActive(true);
        data._entries.Add(new Class_Entry("Entry-1", "Consume", ""));
        for (int i = 1; i <= 6; i++)
        {
            var card = new CardInfo("", "C-" + i, "Spell", 1, 1, "Mineral", "", 0, 0, "", "", 1) { Character = i % 2 == 0 ? "Common" : "StrongGrow" };
            card.EffectParameters = new List<int>();
            card.OriginEffectParameters = new List<int>();
            data._cardCollection.Cards.Add(card);
            card.Init();
        }
        for (int i = 1; i <= 5; i++)
        {
            var pendant = new PendantInfo("", "P-" + i, "", "Common", 1, "", "", "") { CanGainByPack = 1 };
            data._pendantCollection.Pendant.Add(pendant);
            pendant.Init();
        }

        GameFlowManager flow = GameFlow();
        flow.PassedYears = 1;
        var map = Inactive<MapManager>("MapManager");
        map.TMP_Year = Add<TextMeshProUGUI>();
        map.gameObject.SetActive(true);
        Add<Disp_DeckPage>();
        Add<RecordManager>();
        return flow;
    }

    /// <summary>The sprites and names the award buttons, cards and pendant pages show.</summary>
    private static ImageManager Images()
    {
        var images = Inactive<ImageManager>("ImageManager");
        images.Conclusion_AwardNodeIcon = Pics("AwardNode", 35);
        images.Card_Outside = Pics("Outside", 1).ToArray();
        images.Card_Out = Pics("Out", 1).ToArray();
        images.Card_Middle = Pics("Middle", 1).ToArray();
        images.Card_EffectBG = Pics("EffectBG", 1).ToArray();
        images.Card_NameBG = Pics("NameBG", 5).ToArray();
        images.Card_Spell_TimeLabelBG = Pics("SpellTimeLabel", 5).ToArray();
        images.Card_CategoryColor = new[] { Color.cyan, Color.green, Color.gray };
        images.CategoryDic = new[] { "Spell", "Item", "Derivative" };
        images.LocalizedCategoryDic = new LocalizedString[3];
        images.LandItemDetail_NameBG = Pics("PendantNameBG", 5).ToArray();
        images.gameObject.SetActive(true);
        return images;
    }

    /// <summary>The game scene's GameFlowManager with what its Awake and Start read: no new seed, the health bar and
    /// the post-processing it sets at start.</summary>
    private static GameFlowManager GameFlow()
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

        var flow = Inactive<GameFlowManager>("GameFlowManager");
        flow.NeedRandomSeed = false;
        flow.HealthSlider = health;
        flow.gameObject.SetActive(true);
        return flow;
    }

    /// <summary>The year-end panel with its award button prefab.</summary>
    private static Disp_Conclusion Conclusion()
    {
        var conclusion = Inactive<Disp_Conclusion>("Conclusion");
        conclusion.Str_Origins = new[] { "", "Cataclysm", "Disaster", "Year bonus" };
        conclusion.LocalStr_Origins = new LocalizedString[4];
        conclusion.Str_PackLevels = new[] { "I", "II", "III", "IV", "V" };
        conclusion.LocalStr_PackLevels = new LocalizedString[5];
        conclusion.Parent_Award = new GameObject("Awards", typeof(RectTransform)).transform;

        var go = Prefab("Btn_ConclusionAward", typeof(Animator), typeof(Display_UI_Hover), typeof(Button));
        var award = go.AddComponent<Btn_ConclusionAward>();
        award.GO_Origin = Under<RectTransform>(go, "Origin").gameObject;
        award.TMP_Origin = Under<TextMeshProUGUI>(award.GO_Origin, "TMP_Origin");
        award.Mat_Pack = new Material(Shader.Find("UI/Default"));
        award.Icon = Under<Image>(go, "Icon");
        award.Icon.gameObject.AddComponent<Shadow>();
        award.Icon.gameObject.AddComponent<Outline>();
        award.TMP_Name = Under<TextMeshProUGUI>(go, "TMP_Name");
        award.Names = Enumerable.Repeat("", 7).ToList();
        award.SFX_Enter = go.AddComponent<StudioEventEmitter>();
        award.SFX_Click = go.AddComponent<StudioEventEmitter>();
        award.SFX_Appear = go.AddComponent<StudioEventEmitter>();
        conclusion.Prefab_Award = award;
        conclusion.gameObject.SetActive(true);
        return conclusion;
    }

    /// <summary>The award manager of the game scene with both award screens.</summary>
    private static AwardManager Awards(Award_CardCollection cards, Award_PendantCollection pendants)
    {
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
        collection.OriginCardPossibility = new[] { 70f, 22f, 7f, 1f };
        collection.Prefab_Choice = ChoicePrefab();
        collection.gameObject.SetActive(true);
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

    /// <summary>The pendant bar with its pendant prefab.</summary>
    private static PendantManager Pendants()
    {
        var manager = Inactive<PendantManager>("PendantManager");
        var go = Prefab("Pendant");
        var pendant = go.AddComponent<Pendant>();
        pendant.Image_Pic = go.AddComponent<Image>();
        pendant.GO_StackCount = Under<RectTransform>(go, "StackCount").gameObject;
        pendant.TMP_StackCount = Under<TextMeshProUGUI>(pendant.GO_StackCount, "TMP_StackCount");
        manager.Prefab_Pendant = pendant;
        manager.Parent_Pendant = new GameObject("Pendants", typeof(RectTransform)).transform;
        manager.gameObject.SetActive(true);
        return manager;
    }

    /// <summary>The bag with its card view prefab.</summary>
    private static BagManager Bag()
    {
        var bag = Inactive<BagManager>("BagManager");
        bag.skeletonGraphic = bag.gameObject.AddComponent<SkeletonGraphic>();
        bag.LocalizedStr_ThisRoundExplode = new LocalizedString("UI", "ThisRoundExplode");
        bag.Prefab_BagCard = CardPrefab();
        bag.Parent_BagCard = new GameObject("BagCards", typeof(RectTransform)).transform;
        bag.TMP_ExplodePercent = Add<TextMeshProUGUI>();
        bag.gameObject.SetActive(true);
        return bag;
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
        pack.PackSprites = Pics("Pack", 5).ToArray();
        pack.BigPackSprites = Pics("BigPack", 5).ToArray();
        pack.SlotChanger = go.AddComponent<Award_ChangeSpineSlot>();
        pack.SlotChanger.Slot = "Pack";
        pack.SlotChanger.Key = "Pack";
        Spine.SkeletonData skeleton = pack.skeletonGraphic.Skeleton.Data;
        skeleton.FindSkin(pack.SlotChanger.baseSkinName).SetAttachment(skeleton.FindSlot("Pack").Index, "Pack", new Spine.Attachment("Pack"));
        return pack;
    }

    /// <summary>A card choice of the award page: the card view with its back, glow, shine and mask.</summary>
    private static Choice_Card ChoicePrefab()
    {
        var go = Prefab("Choice_Card", typeof(BoxCollider2D));
        var choice = go.AddComponent<Choice_Card>();
        choice.Disp_Card = CardView(Under<RectTransform>(go, "Card").gameObject);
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
        var page = Under<RectTransform>(go, "DetailPage").gameObject;
        page.AddComponent<CanvasGroup>();
        choice.DetailPage = page.AddComponent<Disp_Pendant_DetailPage>();
        choice.DetailPage.TMP_Name = Under<TextMeshProUGUI>(page, "TMP_Name");
        choice.DetailPage.TMP_Description = Under<TextMeshProUGUI>(page, "TMP_Description");
        choice.DetailPage.Image_NameBG = Under<Image>(page, "NameBG");
        choice.DetailPage.BG = Under<RectTransform>(page, "BG");
        choice.DetailPage.EntryParent = Under<RectTransform>(page, "Entries");
        choice.DetailPage.EntryCanvasGroup = choice.DetailPage.EntryParent.gameObject.AddComponent<CanvasGroup>();
        return choice;
    }

    /// <summary>The card view prefab (a spell's frame, picture, name, category and time label).</summary>
    private static Disp_Card CardPrefab() => CardView(Prefab("Disp_Card"));

    private static Disp_Card CardView(GameObject go)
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

    // ----- plain scene helpers -----

    /// <summary>A component on an inactive object: its fields are set before Awake, as a scene's are.</summary>
    private static T Inactive<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>A prefab: active itself, kept under a hidden holder so it never runs.</summary>
    private static GameObject Prefab(string name, params Type[] components)
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        go.transform.SetParent(holder.transform, false);
        return go;
    }

    private static T Under<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    private static List<Sprite> Pics(string name, int count) =>
        Enumerable.Range(0, count).Select(i =>
        {
            var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            sprite.name = name + i;
            return sprite;
        }).ToList();
}
