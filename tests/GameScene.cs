using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using static GameTest;

/// <summary>
/// Scene_Game's objects as the tests build them: the managers with the inspector references their code reads, the data
/// handed to DataManager in memory (the data files are encrypted and no decoder exists), and the prefabs (templates under
/// an inactive holder, so they wake only as copies). Each builder sets a component's fields before its Awake, as the
/// scene's deserialization would; the optional set callback lets a test change what it needs, before Awake too.
/// </summary>
internal static class GameScene
{
    // ----- the boot singletons and the data -----

    /// <summary>SaveManager with slot 1 chosen and made (its Info saved), as the menu leaves it.</summary>
    public static SaveManager Save(bool needLoad = false)
    {
        SaveManager save = Make<SaveManager>(s =>
        {
            s.NowChosenArchiveIndex = 1;
            s.NeedLoad = needLoad;
        });
        ES3.Save("Info", new ArchiveInfo { Name = "farm" }, save.ArchiveSavePath);
        return save;
    }

    public static GameManager Game(Action<GameManager> set = null) => Make<GameManager>(g =>
    {
        g.versionText = Add<TextMeshProUGUI>("Version");
        set?.Invoke(g);
    });

    /// <summary>ImageManager with the pictures the views hand out: cursors, the card parts by category, type and level,
    /// the land item detail backgrounds, and the card, event, pack, boss and award node pictures.</summary>
    public static ImageManager Pictures(Action<ImageManager> set = null)
    {
        int types = Enum.GetNames(typeof(CardType)).Length, categories = Enum.GetNames(typeof(CardCategory)).Length;
        return Make<ImageManager>(m =>
        {
            m.Cursors = Enum.GetNames(typeof(CursorType)).Select(_ => new Texture2D(4, 4)).ToList();
            m.MouseDetect = Add<Disp_MouseCursorUpdate>();
            m.Card_Outside = Pics("Outside", 2); // a derivative's frame by its level
            m.Card_Out = Pics("Out", 2);
            m.Card_Middle = Pics("Middle", 2);
            m.Card_EffectBG = Pics("EffectBG", 2);
            m.Card_Item_BG = Pics("ItemBG", types);
            m.Card_NameBG = Pics("NameBG", 5);
            m.Card_NameDerivativeBG = Pics("NameDerivativeBG", 5);
            m.Card_Item_TypeColor = new Color[types];
            m.TypeDic = Enum.GetNames(typeof(CardType));
            m.LocalizedTypeDic = new LocalizedString[types];
            m.Card_CategoryColor = new Color[categories];
            m.CategoryDic = Enum.GetNames(typeof(CardCategory));
            m.LocalizedCategoryDic = new LocalizedString[categories];
            m.Card_Spell_TimeLabelBG = Pics("SpellTimeLabel", 5);
            m.Card_Item_TimeLabelBG = Pics("ItemTimeLabel", 5);
            m.Card_Derivative_TimeLabelBG = Pics("DerivativeTimeLabel", 5);
            m.LandItemDetail_NameBG = Pics("DetailName", 5);
            m.LandItemDetail_TypeBG = Pics("DetailType", types);
            m.CardPictures = new List<Sprite> { Pic("Card"), Pic("Spell") };
            m.MapEventPictures = new List<Sprite> { Pic("Event") };
            m.CardPack = Pics("CardPack", 5);
            m.Boss = new[] { Pic("Boss") };
            m.Conclusion_AwardNodeIcon = Pics("Award", 35).ToList();
            set?.Invoke(m);
        });
    }

    /// <summary>
    /// DataManager with its inspector tables (value types, ranges, sell prices, an empty origin deck) and, handed in as
    /// its loaders would leave them (no data file is there), the keyword entry every card text is read against and the
    /// cards, each initialized.
    /// </summary>
    public static DataManager Data(Action<DataManager> set, params CardInfo[] cards)
    {
        var values = ScriptableObject.CreateInstance<ValueTableData>();
        foreach (string name in new[] { "Name", "Type", "Category" })
            values.ValueTable.Add(new ValueTableData.ValueAndType { valName = name, type = ValType.String });
        foreach (string name in new[] { "Money", "TimeLabel", "TimeLabelLimit", "TimeExplodeShield", "HealthLimit", "SpecialVal", "HarvestIncome", "GrowPeriod" })
            values.ValueTable.Add(new ValueTableData.ValueAndType { valName = name, type = ValType.Num });
        DataManager data = Make<DataManager>(d =>
        {
            d.CharacterNames = new List<string> { "StrongGrow" };
            d.CommonName = "Common";
            d.ValueTypeTable = values;
            d.RangeTable = ScriptableObject.CreateInstance<RangeTableData>();
            d.RangeTable.RangeTable = new List<RangeTableData.RangeAttribute>
            {
                new RangeTableData.RangeAttribute { rangeName = "Land", CanFilter = true },
                new RangeTableData.RangeAttribute { rangeName = "CardCollection", CanFilter = true },
            };
            d.SellParameter = ScriptableObject.CreateInstance<SellParameterData>();
            d.SellParameter.BasePrices = new[] { 3, 6, 9, 12, 15 };
            d.SellParameter.BasePendantPrices = new[] { 4, 8, 12, 16, 20 };
            d.SellParameter.BaseDerivativePrices = new[] { 1, 2, 3, 4, 5 };
            d.OriginDeckData = ScriptableObject.CreateInstance<OriginDeckData>();
            set?.Invoke(d);
        });
        data._entries.Add(new Class_Entry("Entry-1", "Consume", ""));
        foreach (CardInfo card in cards)
        {
            data._cardCollection.Cards.Add(card);
            card.Init();
        }
        return data;
    }

    public static DataManager Data(params CardInfo[] cards) => Data(d => { }, cards);

    /// <summary>A card as the table holds it (JsonUtility fills the lists of a loaded one); Data initializes it.</summary>
    public static CardInfo Card(string id, string category = "Spell", string type = "Plant", int timeLabel = 1, int level = 1,
        int growPeriod = 0, int income = 0, string effect = "", int specialVal = 0, string character = "Common",
        string description = "", int pack = 1) =>
        new CardInfo(id, id, category, timeLabel, level, type, "", growPeriod, income, description, "", pack, effect, specialVal)
        {
            Character = character,
            EffectParameters = new List<int>(),
            OriginEffectParameters = new List<int>(),
        };

    /// <summary>A pendant (or disaster) of the table, initialized as DataManager leaves it.</summary>
    public static PendantInfo Pendant(string id, string effect = "", string combo = "", string character = "Common", int level = 1)
    {
        var pendant = new PendantInfo(id, id, combo, character, level, "", "", effect) { CanGainByPack = 1 };
        pendant.Init();
        return pendant;
    }

    /// <summary>The settings page (closed) with its controls, the upload toggle wired to it as in the scenes.</summary>
    public static SettingPage SettingPage() => Make<SettingPage>("Page_Setting", page =>
    {
        page.DropDown_Language = Add<TMP_Dropdown>("DropDown_Language");
        page.DropDown_ViewMode = Add<TMP_Dropdown>("DropDown_ViewMode");
        page.DropDown_Resolution = Add<TMP_Dropdown>("DropDown_Resolution");
        page.DropDown_MaxFPS = Add<TMP_Dropdown>("DropDown_MaxFPS");
        page.AllResolutions = new[] { new Vector2Int(1280, 720), new Vector2Int(1920, 1080) };
        page.Disp_dropDown_Resolution = Make<UI_InteractableChange>("Resolution", r =>
        {
            r.Type = UIInteractType.Dropdown;
            r.dropdown = page.DropDown_Resolution;
            r.canvasGroup = r.gameObject.AddComponent<CanvasGroup>();
        });
        page.Toggle_UploadData = Add<Toggle>("Toggle_UploadData");
        page.Toggle_UploadData.onValueChanged.AddListener(page.OnUploadDataChange);
        page.Toggle_DrawDependOnSeed = Add<Toggle>("Toggle_DrawDependOnSeed");
        page.Toggle_FreeDragScreen = Add<Toggle>("Toggle_FreeDragScreen");
        page.Toggle_ExplosionChance = Add<Toggle>("Toggle_ExplosionChance");
        page.Toggle_NeedShortcut = Add<Toggle>("Toggle_NeedShortcut");
        page.Toggle_ShowShortcut = Add<Toggle>("Toggle_ShowShortcut");
        page.Toggle_CloseMoneyVFX = Add<Toggle>("Toggle_CloseMoneyVFX");
        page.Toggle_CloseDerivativeBagVFX = Add<Toggle>("Toggle_CloseDerivativeBagVFX");
        page.Slider_MainVolume = Add<Slider>("Slider_MainVolume");
        page.Slider_MusicVolume = Add<Slider>("Slider_MusicVolume");
        page.Slider_SoundVolume = Add<Slider>("Slider_SoundVolume");
        page.Slider_DerivativeMax = Add<Slider>("Slider_DerivativeMax");
    }, active: false);

    // ----- the game flow -----

    /// <summary>
    /// GameFlowManager on the seed (a random one for null) with what its Awake, Start, years and rounds read: the
    /// post-processing it sets, the health bar with its shield look, the time gauge, the money and KPI display, the
    /// disaster display, the pages of a year's end and endless mode, and the KPI multipliers of an easy run.
    /// </summary>
    public static GameFlowManager GameFlow(int? seed = 11, Action<GameFlowManager> set = null)
    {
        var volume = Add<PostProcessVolume>("GameVolume");
        volume.profile.AddSettings<Vignette>();
        Disp_PostProcess Post(string name) => Make<Disp_PostProcess>(name, p =>
        {
            p.Name = name;
            p.postProcessVolume = volume;
        });
        Make<DisplayManager>(d =>
        {
            d.GamePostPorcess = Post("GamePostProcess");
            d.MainCameraScanlines = Add<ScanlinesEffect>("Main Camera");
            d.PostProcessList = new List<Disp_PostProcess> { Post("ThisRoundExplodeDie"), Post("HealthDown30") };
        });
        var health = Make<UI_Disp_HealthBar>("HealthBar", h =>
        {
            h.Bar = Add<MMProgressBar>();
            h.TMP_Health = Add<TextMeshProUGUI>();
            h.Green = Add<UI_Disp_KPI_SliderColor>("Green");
            h.Green.Image_Fill = h.Green.gameObject.AddComponent<Image>();
            h.BarBG = Add<Image>("BarBG");
            h.Ani_HealthShield = Add<Animator>("HealthShield");
            h.isMainDisplay = true;
        });
        var kpi = Make<UI_ShowGlobalValue>("KPIDisplay", k =>
        {
            k.TMP_Money = Add<TextMeshProUGUI>();
            k.TMP_KPIGoal = Add<TextMeshProUGUI>();
            k.TMP_YearCount = Add<TextMeshProUGUI>();
            k.KPIGoalAni = Add<Animator>();
            k.KPIFloatText = FloatText();
            k.MoneyFloatText = FloatText();
            k.Tip_Exclaimination = Hidden("Tip_Exclaimination");
            k.DisplayBar_KPI = Add<MMProgressBar>();
        });
        var disaster = Make<Display_Disaster>("Disaster", d =>
        {
            d.RoundDisplay = Hidden("RoundDisplay");
            d.Image_Pic = Add<Image>();
            d.TMP_Name = Add<TextMeshProUGUI>();
            d.TMP_Description = Add<TextMeshProUGUI>();
            d.GO_Boss = Hidden("GO_Boss");
            d.TMP_BossYear = Add<TextMeshProUGUI>();
        });
        var timeScale = Make<UI_Disp_TimeScale>("TimeScale", t => t.Material_TimeScale = new Material(Shader.Find("UI/Default")));
        return Make<GameFlowManager>(f =>
        {
            f.NeedRandomSeed = seed == null;
            f.Seed = seed ?? 0;
            f.HealthSlider = health;
            f.UI_KPIDisplay = kpi;
            f.Display_Disaster = disaster;
            f.TimeScaleDisplay = timeScale;
            f.HealKPI = Hidden("HealKPI");
            f.GO_IsEnterEndlessMode = Hidden("GO_IsEnterEndlessMode");
            f.GO_IsEndEndlessMode = Hidden("GO_IsEndEndlessMode");
            f.WholeGameKPIMultiplier = 1f;
            f.WholeGameKPIDisasterMultiplier = 1f;
            f.KPIVerStageMultiplier = new List<float> { 0f, 0f, 0f };
            f.KPIDisasterMultiplier = new List<float> { 0f, 0f, 0f };
            set?.Invoke(f);
        });
    }

    /// <summary>The game flow as a new run's LoadGame leaves it on slot 1: the seed saved in the archive before anything
    /// else writes there, and the managers started.</summary>
    public static GameFlowManager StartedGameFlow(int seed)
    {
        Save();
        GameFlowManager flow = GameFlow(seed);
        ES3.Save("Seed", IntObfuscator.Encode(seed), SaveManager._instance.ArchiveSavePath);
        EngineLoop.Frame();
        return flow;
    }

    /// <summary>RecordManager with the in-run log's text and its log lines, as the scene holds them.</summary>
    public static RecordManager Records() => Make<RecordManager>(r =>
    {
        r.TMP_Log = Add<TextMeshProUGUI>("TMP_Log");
        foreach (var field in typeof(RecordManager).GetFields().Where(f => f.FieldType == typeof(LocalizedString)))
            field.SetValue(r, new LocalizedString("Log", field.Name));
    });

    public static Display_FloatText FloatText() => Make<Display_FloatText>("FloatText", t =>
    {
        t.gameObject.AddComponent<RectTransform>();
        t.gameObject.AddComponent<CanvasGroup>();
        t.TMP_TextUGUI = Under<TextMeshProUGUI>(t, "Text");
    });

    /// <summary>The end-round button: its light, texts, tip, the round and year looks and their strings.</summary>
    public static UI_Btn_EndThisRound EndRoundButton() => Make<UI_Btn_EndThisRound>("Btn_EndRound", b =>
    {
        b.gameObject.AddComponent<StudioEventEmitter>();
        b.LightImage = Add<Image>("Light");
        b.TMP_Text = Add<TextMeshProUGUI>();
        b.Tip = Add<UI_Disp_Explain>("Tip");
        b.TMP_TipText = Add<TextMeshProUGUI>();
        b.Btn = Add<Image>("Btn");
        b.Btn_Light = Add<Image>("Btn_Light");
        b.Sprite_EndRound = Pic("EndRound");
        b.Sprite_EndRoundLight = Pic("EndRoundLight");
        b.Sprite_EndYear = Pic("EndYear");
        b.Sprite_EndYearLight = Pic("EndYearLight");
        b.TMP = Add<TextMeshProUGUI>();
        b.Localstr_EndRound = new LocalizedString("UI", "EndRound");
        b.LocalStr_EndYear = new LocalizedString("UI", "EndYear");
    });

    // ----- cards: hand, bag, buffs, pendants -----

    /// <summary>CardManager with its hand card prefab, the hand's parent, the pick arrow and the right-click tip.</summary>
    public static CardManager Hand() => Make<CardManager>(c =>
    {
        c.Prefab_HandCard = HandCardPrefab();
        c.Parent_HandCard = new GameObject("HandCards").transform;
        c.BezierArrow = Add<LineRenderer>();
        c.Tip_RightClickToHand = new GameObject("Tip_RightClickToHand").transform;
    });

    /// <summary>BagManager with its bag card prefab, the bag's skeleton, the explosion odds and the click sound.</summary>
    public static BagManager Bag(Action<BagManager> set = null) => Make<BagManager>(b =>
    {
        b.Prefab_BagCard = CardFace(Prefab("BagCard"));
        b.Parent_BagCard = new GameObject("BagCards", typeof(RectTransform)).transform;
        b.TMP_ExplodePercent = Add<TextMeshProUGUI>("ExplodePercent");
        b.skeletonGraphic = Add<SkeletonGraphic>("Bag");
        b.SFX_Click = Add<StudioEventEmitter>();
        set?.Invoke(b);
    });

    /// <summary>BuffManager with its strings and the display of two buff lines.</summary>
    public static BuffManager Buffs() => Make<BuffManager>(b =>
    {
        b.LocalizedStr_This = new LocalizedString("UI", "This");
        b.LocalizedStr_Next = new LocalizedString("UI", "Next");
        b.LocalizedStr_Round = new LocalizedString("UI", "Round");
        b.BuffDisplayHandler = Make<BuffDisplayHandler>(h => h.TMP_Lines = new List<TextMeshProUGUI> { Add<TextMeshProUGUI>(), Add<TextMeshProUGUI>() });
    });

    /// <summary>The pendant bar with its pendant prefab (hover shows a pendant's detail page at its pivot) and the detail
    /// pages of the bar and of the deck page.</summary>
    public static PendantManager PendantBar()
    {
        var prefab = Prefab("Pendant").AddComponent<Pendant>();
        prefab.Image_Pic = prefab.gameObject.AddComponent<Image>();
        prefab.GO_StackCount = Under(prefab, "StackCount");
        prefab.TMP_StackCount = Under<TextMeshProUGUI>(prefab.GO_StackCount, "TMP_StackCount");
        prefab.Transform_DetailPivot = Under<RectTransform>(prefab, "DetailPivot");
        Disp_Pendant_DetailPage Page(string name)
        {
            Disp_Pendant_DetailPage page = PendantDetailPage(new GameObject(name));
            page.gameObject.SetActive(false);
            return page;
        }
        return Make<PendantManager>(m =>
        {
            m.Prefab_Pendant = prefab;
            m.Parent_Pendant = new GameObject("Pendants", typeof(RectTransform)).transform;
            m.DetailPage = Page("PendantDetail");
            m.DeckPage_DetailPage = Page("DeckPage_PendantDetail");
        });
    }

    /// <summary>A pendant's detail page: name, description over their backgrounds and the keyword entries, which fade in
    /// through their canvas group.</summary>
    public static Disp_Pendant_DetailPage PendantDetailPage(GameObject parent)
    {
        var page = Under<CanvasGroup>(parent, "DetailPage").gameObject.AddComponent<Disp_Pendant_DetailPage>();
        page.TMP_Name = Under<TextMeshProUGUI>(page, "TMP_Name");
        page.TMP_Description = Under<TextMeshProUGUI>(page, "TMP_Description");
        page.Image_NameBG = Under<Image>(page, "NameBG");
        page.BG = Under<RectTransform>(page, "BG");
        page.EntryParent = Under<VerticalLayoutGroup>(page, "Entries").transform;
        page.EntryCanvasGroup = page.EntryParent.gameObject.AddComponent<CanvasGroup>();
        page.EntryCanvasGroup.alpha = 0;
        page.Prefab_Entry = EntryPrefab();
        return page;
    }

    /// <summary>A keyword entry's tooltip: its name and explanation.</summary>
    public static Disp_Entry EntryPrefab()
    {
        var entry = Prefab("Disp_Entry").AddComponent<Disp_Entry>();
        entry.TMP_Text = entry.gameObject.AddComponent<TextMeshProUGUI>();
        return entry;
    }

    /// <summary>The hand card: collider, sorting canvas, the sprite faded when consumed (its first child, holding the
    /// card face), entries, item picture, outline, trail and its fast discard and sell page.</summary>
    public static Drag_HandCard HandCardPrefab()
    {
        var card = Prefab("HandCard", typeof(BoxCollider2D)).AddComponent<Drag_HandCard>();
        card.Canvas = card.gameObject.AddComponent<Canvas>();
        var sprite = Under<SpriteRenderer>(card, "Sprite");
        sprite.gameObject.AddComponent<AllIn1SpriteShader.AllIn1Shader>();
        card.FadeMaterial = new Material(Shader.Find("AllIn1SpriteShaders/AllIn1SpriteShader"));
        card.VFX_FadeSmoke = Under<ParticleSystem>(card, "VFX_FadeSmoke");
        card.Card = Under<RectTransform>(sprite, "Card");
        card.Disp_Card = CardFace(Under(card.Card, "Disp_Card"));
        card.EntryParent = Under<CanvasGroup>(card, "EntryParent").transform;
        card.Prefab_Entry = EntryPrefab();
        card.CardPage = Under(card, "CardPage");
        card.Item = Under<Image>(card, "Item").gameObject;
        card.Card_Outline = Under<Image>(card, "Card_Outline").gameObject;
        card.Trail = Under(card, "Trail");
        card.MoneyPos = Under<RectTransform>(card, "MoneyPos");
        var page = Under<FastDiscardAndSell>(card, "FastDiscard");
        Under<Image>(page, "BG");
        page.Btn_FastDiscard = Under<Button>(page, "Btn_FastDiscard");
        page.Btn_FastSell = Under<Button>(page, "Sell");
        page.Sell = page.Btn_FastSell.gameObject;
        page.TMP_SellPrice = Under<TextMeshProUGUI>(page.Btn_FastSell, "SellPrice");
        page.CannotSell = Under(page, "CannotSell");
        page.TMP_CannotSell = Under<TextMeshProUGUI>(page, "CannotSellText");
        page.CannotMove = Under(page, "CannotMove");
        page.Discard = Under(page, "Discard");
        card.Script_FastDiscardAndSell = page;
        card.Page_FastDiscard = page.gameObject;
        card.MinPos = new Vector3(-10, -10);
        card.MaxPos = new Vector3(10, 10);
        return card;
    }

    /// <summary>The card face Disp_Card draws on go: frame, pictures by category, name, type and category badges, time
    /// labels, growth and effect text, faded through its canvas group.</summary>
    public static Disp_Card CardFace(GameObject go)
    {
        if (go.GetComponent<CanvasGroup>() == null) go.AddComponent<CanvasGroup>();
        var card = go.AddComponent<Disp_Card>();
        card.TMP_Effect = Under<TextMeshProUGUI>(go, "TMP_Effect");
        card.Growth = Under(go, "Growth");
        card.TMP_Growth = Under<TextMeshProUGUI>(card.Growth, "TMP_Growth");
        card.OutSide = Under<Image>(go, "OutSide");
        card.Out = Under<Image>(go, "Out");
        card.Middle = Under<Image>(go, "Middle");
        card.EffectBG = Under<Image>(go, "EffectBG");
        card.PictureBG = new[] { "Spell", "Item", "Derivative" }.Select(n => Under(go, "PictureBG_" + n)).ToArray();
        card.Pictures = new[] { "Spell", "Item" }.Select(n => Under(go, "Picture_" + n)).ToArray();
        card.Pic_Spell = Under<Image>(card.Pictures[0], "Pic_Spell");
        card.Pic_ItemBG = Under<Image>(card.Pictures[1], "Pic_ItemBG");
        card.Pic_Item = Under<Image>(card.Pictures[1], "Pic_Item");
        card.Shadow = Under<RectTransform>(card.Pictures[1], "Shadow");
        card.Name_ItemOrSpell = Under<Image>(go, "Name_ItemOrSpell");
        card.Name_Derivative = Under<Image>(go, "Name_Derivative");
        card.TMP_Name = Under<TextMeshProUGUI>(go, "TMP_Name");
        card.Image_TypeBG = Under<Image>(Under(go, "Type"), "TypeBG");
        card.TMP_Type = Under<TextMeshProUGUI>(go, "TMP_Type");
        card.Image_CategoryBG = Under<Image>(go, "CategoryBG");
        card.TMP_Category = Under<TextMeshProUGUI>(go, "TMP_Category");
        card.TimeLabels = new[] { "Spell", "Item", "Derivative" }.Select(n => Under<Image>(go, "TimeLabel_" + n)).ToArray();
        card.TMP_TimeLabel = Under<TextMeshProUGUI>(go, "TMP_TimeLabel");
        return card;
    }

    // ----- the land -----

    /// <summary>LandManager laying its rows x columns of lands from the land prefab at Awake (unless a save is to be
    /// loaded), with the land item prefab, the drag's discard tip and the effects. LoadGame's InitLands opens the origin
    /// lands (the centre of 3 x 3 by default).</summary>
    public static LandManager Lands(int rows = 3, int columns = 3, Action<LandManager> set = null) => Make<LandManager>(l =>
    {
        l.rows = rows;
        l.columes = columns;
        l.OriginLandIndex = new[] { 5 };
        l.StartPlants = new List<string> { "" };
        l.RoundMaxHarvestCount = 10;
        l.AllGrowMultiplier = 1;
        l.Prefab_Land = LandPrefab();
        l.Parent_Land = new GameObject("Lands").transform;
        l.Prefab_LandItem = LandItemPrefab();
        l.DiscardTip = Hidden("DiscardTip");
        l.DiscardIcon = Add<Animator>("DiscardIcon").transform;
        l.VFX_AllGrow = Add<ParticleSystem>("VFX_AllGrow");
        set?.Invoke(l);
    });

    /// <summary>The land tile prefab: its sprites, collider, shaker and season sprites.</summary>
    public static Land LandPrefab()
    {
        var land = Prefab("Prefab_Land", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(MMPositionShaker)).AddComponent<Land>();
        land.Collider = land.GetComponent<BoxCollider2D>();
        land.Shaker = land.GetComponent<MMPositionShaker>();
        land.DownLand = Under<SpriteRenderer>(land, "DownLand");
        land.UnactiveSprite = Under<SpriteRenderer>(land, "Unactive");
        land.LandDownSprite = Under<SpriteRenderer>(land, "LandDown");
        land.LandExpandSprite = Under<SpriteRenderer>(land, "LandExpand");
        land.LandSprite = Under<SpriteRenderer>(land, "LandSprite");
        land.SeasonSprites = Pics("Season", 12);
        return land;
    }

    /// <summary>The land item prefab: its picture and shadow, growth bar, plant info, count-back badge, quick
    /// sell/discard page, detail page with its keyword entries, float text and effects.</summary>
    public static Drag_LandItem LandItemPrefab()
    {
        var go = Prefab("Prefab_LandItem", typeof(Animator), typeof(BoxCollider2D));
        var item = go.AddComponent<Drag_LandItem>();
        item.Collider = go.GetComponent<BoxCollider2D>();
        item.Canvas = Under<Canvas>(go, "Canvas");
        item.MoneyPos = Under<RectTransform>(go, "MoneyPos");
        item.Picture = Under<Image>(go, "Picture");
        item.Shadow = Under<RectTransform>(go, "Shadow");
        item.Picture_Sprite = Under<SpriteRenderer>(go, "PictureSprite");
        item.CountBack = Under(go, "CountBack");
        item.TMPPop_CountBack = Under<Disp_TMP_Pop>(go, "CountBackPop");
        item.TMPPop_CountBack._tmp = item.TMPPop_CountBack.gameObject.AddComponent<TextMeshProUGUI>();
        item.Slider_Growth = Under<Slider>(go, "Slider_Growth");
        item.TMP_GrowthSlider = Under<TextMeshProUGUI>(go, "TMP_GrowthSlider");
        item.DisplayBar_Growth = Under<MMProgressBar>(go, "DisplayBar_Growth");
        item.Slider_Growth_Marks = Enumerable.Range(0, 5).Select(i => Under<RectTransform>(go, "Mark" + i)).ToList();
        item.PlantInfo = Under(go, "PlantInfo");
        item.TMP_PlantInfo_Growth = Under<TextMeshProUGUI>(go, "TMP_PlantInfo_Growth");
        item.TMP_PlantInfo_HarvestIncome = Under<TextMeshProUGUI>(go, "TMP_PlantInfo_HarvestIncome");
        item.GO_HarvestNumMax = Under(go, "HarvestNumMax");
        item.TMP_HarvestNumMax = Under<TextMeshProUGUI>(go, "TMP_HarvestNumMax");
        item.TMP_HarvestRemain = Under<TextMeshProUGUI>(go, "TMP_HarvestRemain");
        item.PlantLock = Under(go, "PlantLock");
        item.PlantGrowthUp = Under(go, "PlantGrowthUp");
        item.Lock = Under(go, "Lock");
        item.Trail = Under(go, "Trail");
        item.Page_FastDiscard = Under(go, "Page_FastDiscard");
        var fast = Under<FastDiscardAndSell>(go, "FastDiscardAndSell");
        fast.TMP_SellPrice = Under<TextMeshProUGUI>(fast, "TMP_SellPrice");
        fast.TMP_CannotSell = Under<TextMeshProUGUI>(fast, "TMP_CannotSell");
        fast.CannotSell = Under(fast, "CannotSell");
        fast.Sell = Under(fast, "Sell");
        fast.CannotMove = Under(fast, "CannotMove");
        fast.Discard = Under(fast, "Discard");
        item.Script_FastDiscardAndSell = fast;
        item.DetailPage = DetailPage(go);
        item.DetailPage.EntryParent = Under<RectTransform>(item.DetailPage, "Entries");
        item.DetailPage.Prefab_Entry = EntryPrefab();
        item.Disp_FloatText = FloatText();
        item.Disp_FloatText.transform.SetParent(go.transform, false);
        item.VFX_Place = Under<ParticleSystem>(go, "VFX_Place");
        item.VFX_Grow = Under<ParticleSystem>(go, "VFX_Grow");
        item.VFX_Harvest = Under<ParticleSystem>(go, "VFX_Harvest");
        item.VFX_PickUp = Under<ParticleSystem>(go, "VFX_PickUp");
        item.VFX_Smoke = Under<ParticleSystem>(go, "VFX_Smoke");
        return item;
    }

    /// <summary>A land item's detail page, unseen until hovered: name, effect and type texts over their backgrounds.</summary>
    public static Disp_LandItem_DetailPage DetailPage(GameObject parent)
    {
        var detail = Under<Disp_LandItem_DetailPage>(parent, "DetailPage");
        detail.gameObject.AddComponent<CanvasGroup>().alpha = 0;
        detail.TMP_Detail_Name = Under<TextMeshProUGUI>(detail, "Name");
        detail.TMP_Detail_Effect = Under<TextMeshProUGUI>(detail, "Effect");
        detail.TMP_Detail_Type = Under<TextMeshProUGUI>(detail, "Type");
        detail.Image_NameBG = Under<Image>(detail, "NameBG");
        detail.Image_TypeBG = Under<Image>(detail, "TypeBG");
        detail.BG = Under<RectTransform>(detail, "BG");
        return detail;
    }

    /// <summary>A copy of the table's card put on a land as LandManager.PlaceItem and PlaceSetData do, the item's views
    /// aside.</summary>
    public static CardInfo Place(Vector2Int coordinate, string id)
    {
        CardInfo card = DataManager.instance.GetCardByID(id);
        var item = Inactive<Drag_LandItem>(id, typeof(Animator));
        item.VFX_Harvest = item.gameObject.AddComponent<ParticleSystem>();
        item.CountBack = new GameObject("CountBack", typeof(RectTransform));
        item.Collider = item.gameObject.AddComponent<BoxCollider2D>();
        item.gameObject.SetActive(true);
        LandManager.instance.AddCardToList(card);
        item.thisCardInfo = card;
        item.ParentLand = LandManager.instance.GetLand(coordinate);
        item.ParentLand.SetItem(item);
        item.AddListeners();
        return card;
    }

    // ----- the map and the year's end -----

    /// <summary>
    /// MapManager with its page and node prefab, the scrolling slider, the endless map (inactive), and the event page:
    /// its screen, title, content, picture and two choice slots, with the box and the lottery an event can open.
    /// </summary>
    public static MapManager Map(Action<MapManager> set = null)
    {
        var content = new GameObject("Content").transform;
        var slider = Make<Map_Slider>("MapSlider", s =>
        {
            s.MapSlider = Add<Slider>();
            s.ScrollContent = content;
            s.Map1Limit = new[] { 0f, 20000f };
            s.Btn_BackToCurrentNode = Hidden("Btn_BackToCurrentNode");
        });
        return Make<MapManager>(m =>
        {
            m.gameObject.AddComponent<Animator>();
            m.NodeNum = new List<int> { 8, 8, 8 };
            m.BossData = new List<PendantInfo> { null, null, null };
            m.UnknownPossibility = new[] { 30, 10, 20, 10 };
            m.UnknownPossibilityIncrease = new[] { 5, 5, 5, 5 };
            m.MapNodeSprites = Enumerable.Range(0, 7).Select(i => Pic(((MapNodeType)i).ToString())).ToArray();
            m.Prefab_Node = NodePrefab();
            m.Parent_Node = new GameObject("Nodes").transform;
            m.Content = content;
            m.TMP_Year = Add<TextMeshProUGUI>();
            m.Page = Hidden("MapPage");
            m.Animator_UI = Add<Animator>("UI");
            m.Btn_Back = Hidden("Btn_Back");
            m.Btn_BackShop = Hidden("Btn_BackShop");
            m.Slider = slider;
            m.EndlessModeHandler = Inactive<Map_EndlessMode>("EndlessMode");
            m.EventPage = Hidden("EventPage");
            m.EventScreen = Hidden("EventScreen");
            m.EventScreenTime = 0.4f;
            m.EventCamera = new GameObject("EventCamera", typeof(Camera)).AddComponent<CameraManualRender>();
            m.TMP_EventTitle = Add<TextMeshProUGUI>();
            m.TMP_EventContent = Add<TextMeshProUGUI>();
            m.Image_EventPic = Add<Image>();
            m.Choices = new List<Map_EventChoice> { Choice(), Choice() };
            m.BingoAndScratchHandler = Make<BingoAndScratch>("BingoAndScratch", b => b.BlackBG = Hidden("BlackBG"), active: false);
            m.display_Box = Inactive<Display_Box>("Box");
            set?.Invoke(m);
        });
    }

    /// <summary>The node displays of the generated map (not the hidden entry node, nor the prefab).</summary>
    public static List<Map_NodeDisplay> NodeDisplays(MapManager map) =>
        Enumerable.Range(0, map.Parent_Node.childCount)
            .Select(i => map.Parent_Node.GetChild(i).GetComponent<Map_NodeDisplay>())
            .Where(d => d != null && d.CoordinateX > 0 && d.GetComponent<BoxCollider2D>().enabled)
            .ToList();

    /// <summary>An event choice slot: its button, greyed look, hover and text.</summary>
    public static Map_EventChoice Choice()
    {
        var choice = Inactive<Map_EventChoice>("Choice", typeof(RectTransform), typeof(Button), typeof(Image), typeof(Display_UI_Hover));
        choice.TMP_Choice = Under<TextMeshProUGUI>(choice, "Text");
        choice.CannotInteractMask = Hidden("Mask");
        choice.gameObject.SetActive(true);
        return choice;
    }

    /// <summary>The map's node prefab: its sprite, collider, scaled target, passed mark, animator and sounds, and the
    /// boss detail that a boss node makes.</summary>
    public static Map_NodeDisplay NodePrefab()
    {
        var go = Prefab("Node", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animator));
        var node = go.AddComponent<Map_NodeDisplay>();
        node._renderer = go.GetComponent<SpriteRenderer>();
        node.Animator = go.GetComponent<Animator>();
        node.target = Under<Transform>(go, "Target");
        node.PassedSignal = Under(go, "Passed");
        node.PassedSignal.SetActive(false);
        node.SFX_Click = go.AddComponent<StudioEventEmitter>();
        node.SFX_Enter = go.AddComponent<StudioEventEmitter>();
        node.Prefab_BossDetail = BossDetail(go.transform.parent.gameObject);
        return node;
    }

    /// <summary>A boss's detail: its name, description and card view, faded through a canvas group.</summary>
    public static Disp_BossDetail BossDetail(GameObject parent)
    {
        var detail = Under<CanvasGroup>(parent, "BossDetail").gameObject.AddComponent<Disp_BossDetail>();
        detail.CanvasGroup = detail.GetComponent<CanvasGroup>();
        detail.TMP_Name = Under<TextMeshProUGUI>(detail, "Name");
        detail.TMP_Desc = Under<TextMeshProUGUI>(detail, "Desc");
        detail.CardDisplay = Under<CanvasGroup>(detail, "Card").gameObject.AddComponent<Disp_Card>();
        return detail;
    }

    /// <summary>The lottery with its scratch card page: a sure prize of 100, laid under a 100 x 100 mask.</summary>
    public static BingoAndScratch Lottery()
    {
        var scratch = Inactive<Scratch_Generate>("Scratch");
        scratch.Prize = new[] { 0, 100 };
        scratch.PrizePossibilities = new[] { 0f, 100f }; // the no-win tier never drawn
        scratch.Mask = Under<RawImage>(scratch, "Mask");
        scratch.Erase = scratch.Mask.gameObject.AddComponent<EraseMask>();
        scratch.Erase.Mask = scratch.Mask;
        scratch.Page_HaveMoney = Hidden("Page_HaveMoney");
        scratch.Page_None = Hidden("Page_None");
        scratch.VFX_HaveMoney = Hidden("VFX_HaveMoney");
        scratch.Btn_Ok = Hidden("Btn_Ok");
        scratch.MMF_Shaker = Add<MMPositionShaker>();
        scratch.IconSprites = new[] { Pic("Pig"), Pic("Carrot"), Pic("Egg") };
        scratch.Icons = Enumerable.Range(0, 3).Select(i =>
        {
            var icon = Add<Scratch_Icon>("Icon" + i);
            icon.Icon = Add<Image>();
            icon.TMP_Coin = Add<TextMeshProUGUI>();
            icon.MMF = Add<MMF_Player>();
            return icon;
        }).ToArray();
        scratch.SumNumberPop = Add<Disp_Appear_Pop>();
        scratch.TMP_SumMoney = Add<TextMeshProUGUI>();
        return Make<BingoAndScratch>(l =>
        {
            l.BlackBG = Hidden("BlackBG");
            l.Scratch = scratch;
        });
    }

    /// <summary>The year-end page: its numbers, income list, award row with the award prefab, confirm button and the
    /// page for awards left behind.</summary>
    public static Disp_Conclusion Conclusion() => Make<Disp_Conclusion>("Conclusion", c =>
    {
        c.ConclusionPage = Add<Animator>("ConclusionPage");
        c.BlurBG = Add<RawImage>("BlurBG");
        c.SFX_ConclusionAppear = Add<StudioEventEmitter>();
        c.TMP_KPI = Add<TextMeshProUGUI>("TMP_KPI");
        c.TMP_Income = Add<TextMeshProUGUI>("TMP_Income");
        c.TMP_Profit = Add<TextMeshProUGUI>("TMP_Profit");
        c.NormalAwardMoney = new[] { 40, 60, 80 };
        c.DisasterAwardMoney = new[] { 50, 70, 90 };
        c.BossAwardMoney = new[] { 100, 200, 300 };
        c.Str_Origins = new[] { "", "Cataclysm", "Disaster", "Year bonus" };
        c.LocalStr_Origins = new LocalizedString[4];
        c.Str_PackLevels = new[] { "I", "II", "III", "IV", "V" };
        c.LocalStr_PackLevels = new LocalizedString[5];
        c.Page_Reamin = Hidden("Page_Remain");
        c.ConsumeLog = Add<ConsumeLog>();
        c.IncomeLog = Make<Disp_IncomeLog>("IncomeLog", log =>
        {
            log.scrollRect = Add<ScrollRect>();
            log.canvasGroup = log.gameObject.AddComponent<CanvasGroup>();
            log.Prefab_Log = Hidden("Prefab_Log").AddComponent<TextMeshProUGUI>();
            log.Parent_Log = new GameObject("Logs", typeof(RectTransform)).transform;
        });
        c.Prefab_Award = ConclusionAwardPrefab();
        c.Parent_Award = new GameObject("Awards", typeof(RectTransform)).transform;
        var confirm = new GameObject("Btn_Confirm", typeof(RectTransform), typeof(Button));
        confirm.SetActive(false);
        c.Btn_Confirm = confirm.AddComponent<Btn_ConfirmToShop>();
        c.Btn_Confirm.Conclusion = c;
        c.Btn_Confirm.BG = Add<Image>("ConfirmBG");
        c.Btn_Confirm.SFX_Click = confirm.AddComponent<StudioEventEmitter>();
        confirm.SetActive(true);
    });

    /// <summary>A year-end award button: its icon, name, origin and sounds.</summary>
    public static Btn_ConclusionAward ConclusionAwardPrefab()
    {
        var go = Prefab("Btn_ConclusionAward", typeof(Animator), typeof(Button), typeof(Display_UI_Hover));
        var award = go.AddComponent<Btn_ConclusionAward>();
        award.Icon = Under<Image>(go, "Icon");
        award.Icon.gameObject.AddComponent<Shadow>();
        award.Icon.gameObject.AddComponent<Outline>();
        award.Mat_Pack = new Material(Shader.Find("UI/Default"));
        award.TMP_Name = Under<TextMeshProUGUI>(go, "TMP_Name");
        award.GO_Origin = Under(go, "Origin");
        award.TMP_Origin = Under<TextMeshProUGUI>(award.GO_Origin, "TMP_Origin");
        award.Names = Enumerable.Repeat("", 7).ToList();
        award.SFX_Appear = go.AddComponent<StudioEventEmitter>();
        award.SFX_Click = go.AddComponent<StudioEventEmitter>();
        award.SFX_Enter = go.AddComponent<StudioEventEmitter>();
        return award;
    }
}
