using System;
using System.Collections.Generic;
using System.Reflection;
using Manager;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The effect language (EffectHandle) through the game's own callers: DataManager's GetCollection query, a land item's
/// condition and value changes on the land with the money they pay to GameFlowManager, a map-event choice and a round
/// buff running functions, and the developer panel meeting an unknown function.
/// </summary>
public class EffectTests : GameTest
{
    [Fact]
    public void DataManagerStart_CollectsTheMushroomPlants_WithAGetCollectionQuery()
    {
        // The string tables name the cards, as DataManager.Start localizes them before it builds its lists.
        LocalizationSettings.SetEntry("zh-CN", "Card", "Plant-1-Name", "红蘑菇");
        LocalizationSettings.SetEntry("zh-CN", "Card", "Plant-2-Name", "蘑菇sprite");
        LocalizationSettings.SetEntry("zh-CN", "Card", "Item-1-Name", "蘑菇灯");
        LocalizationSettings.SetEntry("zh-CN", "Card", "Plant-3-Name", "玉米");
        DataManager data = Data(Card("Plant-1", "Plant"), Card("Plant-2", "Plant"), Card("Item-1", "Item"), Card("Plant-3", "Plant"));

        EngineLoop.Frame();

        // "Name'Contain'蘑菇 & Type'Is'Plant & Name'NotContain'sprite": only the red mushroom passes all three.
        CardInfo mushroom = Assert.Single(data.MushroomList);
        Assert.Same(data._cardCollection.Cards[0], mushroom);
        Assert.Equal("红蘑菇", mushroom.Name);
    }

    [Fact]
    public void LandItemEffect_ChecksItsCondition_ChangesTheLandsPlants_AndPaysGameFlowManager()
    {
        Data(Card("Item-1", "Item", specialVal: 3, effect:
                "Place<Self,SpecialVal,Bigger,2&&Global,Money,Smaller,50" +
                "<Land'(Type'Is'Plant),HarvestIncome,Operation({SpecialVal}*2+1)>" +
                "<Around,GrowPeriod,*2>" +
                "<Self,SpecialVal,=0>" +
                "<Global,Money,Tally(Land'(Type'Is'Plant))>>"),
            Card("Plant-1", "Plant", growPeriod: 3, harvestIncome: 5),
            Card("Plant-2", "Plant", growPeriod: 4, harvestIncome: 2));
        GameFlowManager flow = GameFlow();
        LandManager lands = Lands(3, 3);
        CardInfo scarecrow = Place(lands, new Vector2Int(0, 0), "Item-1");
        CardInfo corn = Place(lands, new Vector2Int(0, 1), "Plant-1"); // next to the scarecrow
        CardInfo bean = Place(lands, new Vector2Int(2, 2), "Plant-2"); // far from it
        flow.Money = 10;

        lands.TriggerItem(scarecrow, "Place");

        // Every plant on the land gains 3*2+1 (left to right, {SpecialVal} read before it is set to 0); only the
        // neighbour's grow period doubles; the money is the count of plants on the land.
        Assert.Equal((12, 6), (corn.HarvestIncome, corn.GrowPeriod));
        Assert.Equal((9, 4), (bean.HarvestIncome, bean.GrowPeriod));
        Assert.Equal((0, 0), (scarecrow.HarvestIncome, scarecrow.SpecialVal));
        Assert.Equal(12, flow.Money);

        // SpecialVal 0 no longer passes "Bigger,2": the && fails and nothing runs.
        lands.TriggerItem(scarecrow, "Place");
        Assert.Equal((12, 6, 9, 12), (corn.HarvestIncome, corn.GrowPeriod, bean.HarvestIncome, flow.Money));
    }

    [Fact]
    public void MapEventChoice_RunsItsFunctionsWhenClicked()
    {
        LocalizationSettings.SetEntry("zh-CN", "Card", "Plant-1-Name", "玉米");
        DataManager data = Data(Card("Plant-1", "Plant"), Card("Plant-2", "Plant"));
        data._MapEvents.Add(new Class_MapEvent
        {
            ID = "Event-1",
            Choices = new List<MapEventChoice> { new MapEventChoice("", "AddCard(玉米;2)#AddCard(Plant-2)") },
        });
        Game();
        Map_EventChoice choice = Choice();
        EngineLoop.Frame(); // DataManager names its cards, the choice listens to its button
        BagManager bag = Add<BagManager>();
        Map(choice).EventTurn("Event-1");

        choice.GetComponent<Button>().onClick.Invoke();

        // By name (two copies) and by ID, copies of the table's cards.
        List<CardInfo> inBag = bag.allCardsInBag;
        Assert.Equal(new[] { "Plant-1", "Plant-1", "Plant-2" }, inBag.ConvertAll(c => c.ID));
        Assert.DoesNotContain(inBag, c => data._cardCollection.Cards.Contains(c));
    }

    [Fact]
    public void RoundBuff_RunsItsFunctionAtTheNextRoundBegin_UntilRoundEndSettlesIt()
    {
        Data(Card("Plant-2", "Plant"));
        Game();
        BuffManager buffs = Buffs();
        EngineLoop.Frame(); // BuffManager listens to RoundBegin
        BagManager bag = Add<BagManager>();

        EffectHandleOptimized.ExecuteResultFast("AddBuffWithRoundCount(Global,AddCard(Plant-2);1)", "[Play]Card", out _);
        Assert.Empty(bag.allCardsInBag); // waiting for the round

        EventManager.Broadcast(Events.RoundBegin);
        Assert.Equal("Plant-2", Assert.Single(bag.allCardsInBag).ID);

        buffs.RoundEndSettle(); // the round-end button's settlement
        EventManager.Broadcast(Events.RoundBegin);
        Assert.Empty(buffs.RoundBuffs);
        Assert.Single(bag.allCardsInBag);
    }

    [Fact]
    public void EditorCommand_LogsAnUnknownFunction_AndPassesOverATag()
    {
        var cheater = Add<EditorCheater>();
        cheater.Input_Effect = new GameObject("Input_Effect").AddComponent<TMP_InputField>();
        cheater.Input_Effect.text = "Teleport(3;Self)#(Consume)";
        var errors = new List<string>();
        Action<LogType, string> onLog = (type, text) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
        Debug.MessageLogged += onLog;
        try
        {
            cheater.ExecuteCommand();
        }
        finally
        {
            Debug.MessageLogged -= onLog;
        }

        Assert.Equal(new[] { "[EffectHandle]未知的效果函数：Teleport(3;Self)" }, errors);
    }

    // ---- The scene's parts ------------------------------------------------------------------------------------

    /// <summary>A card as the table holds it (JsonUtility fills every list); Data hands it to DataManager.</summary>
    static CardInfo Card(string id, string type, int growPeriod = 0, int harvestIncome = 0, string effect = "", int specialVal = 0)
    {
        var card = new CardInfo("", id, type, 0, 1, type, "Common", growPeriod, harvestIncome, "", "", 1, effect, specialVal);
        card.EffectParameters = new List<int>();
        card.OriginEffectParameters = new List<int>();
        return card;
    }

    /// <summary>
    /// DataManager with its value and range tables; the data files are absent, an entry and the cards handed in
    /// memory, the cards initialized as the loader does.
    /// </summary>
    static DataManager Data(params CardInfo[] cards)
    {
        var go = new GameObject("DataManager");
        go.SetActive(false);
        var data = go.AddComponent<DataManager>();
        data.CharacterNames = new List<string> { "StrongGrow", "Animal", "Blood" };
        data.CommonName = "Common";
        data.ValueTypeTable = ScriptableObject.CreateInstance<ValueTableData>();
        foreach (string name in new[] { "Name", "Type" })
            data.ValueTypeTable.ValueTable.Add(new ValueTableData.ValueAndType { valName = name, type = ValType.String });
        foreach (string name in new[] { "SpecialVal", "HarvestIncome", "GrowPeriod", "Money" })
            data.ValueTypeTable.ValueTable.Add(new ValueTableData.ValueAndType { valName = name, type = ValType.Num });
        data.RangeTable = ScriptableObject.CreateInstance<RangeTableData>();
        data.RangeTable.RangeTable = new List<RangeTableData.RangeAttribute>
        {
            new RangeTableData.RangeAttribute { rangeName = "Land", CanFilter = true },
            new RangeTableData.RangeAttribute { rangeName = "CardCollection", CanFilter = true },
        };
        go.SetActive(true);
        data._entries.Add(new Class_Entry("Entry-1", "Thorn", ""));
        foreach (CardInfo card in cards)
        {
            card.Init();
            data._cardCollection.Cards.Add(card);
        }
        return data;
    }

    static GameManager Game()
    {
        var go = new GameObject("GameManager");
        go.SetActive(false);
        var game = go.AddComponent<GameManager>();
        game.versionText = new GameObject("Version").AddComponent<TextMeshProUGUI>();
        go.SetActive(true);
        return game;
    }

    /// <summary>LandManager building its rows x columns of lands from the land prefab, every land opened.</summary>
    static LandManager Lands(int rows, int columns)
    {
        var prefab = new GameObject("Prefab_Land", typeof(SpriteRenderer), typeof(BoxCollider2D));
        var landPrefab = prefab.AddComponent<Land>();
        landPrefab.DownLand = Child<SpriteRenderer>(prefab, "DownLand");
        landPrefab.UnactiveSprite = Child<SpriteRenderer>(prefab, "Unactive");
        landPrefab.LandDownSprite = Child<SpriteRenderer>(prefab, "LandDown");
        landPrefab.LandSprite = Child<SpriteRenderer>(prefab, "LandSprite");

        var go = new GameObject("LandManager");
        go.SetActive(false);
        var lands = go.AddComponent<LandManager>();
        lands.LocalizedStr_HarvestNumMax = new LocalizedString();
        lands.LocalStr_HarvestRemain = new LocalizedString();
        lands.rows = rows;
        lands.columes = columns;
        lands.Prefab_Land = landPrefab;
        lands.Parent_Land = new GameObject("Lands").transform;
        go.SetActive(true);
        foreach (Land land in lands.lands.Values) land.Active();
        return lands;
    }

    /// <summary>
    /// A copy of the table's card put on a land as LandManager.PlaceItem and PlaceSetData do, the item's views aside.
    /// </summary>
    static CardInfo Place(LandManager lands, Vector2Int coordinate, string id)
    {
        CardInfo card = DataManager.instance.GetCardByID(id);
        var go = new GameObject(id, typeof(Animator));
        go.SetActive(false);
        var item = go.AddComponent<Drag_LandItem>();
        item.VFX_Harvest = go.AddComponent<ParticleSystem>();
        item.CountBack = new GameObject("CountBack", typeof(RectTransform));
        go.SetActive(true);
        lands.AddCardToList(card);
        item.thisCardInfo = card;
        item.ParentLand = lands.GetLand(coordinate);
        item.ParentLand.SetItem(item);
        item.AddListeners();
        return card;
    }

    static Map_EventChoice Choice()
    {
        var go = new GameObject("Choice", typeof(Button), typeof(Image), typeof(Display_UI_Hover));
        go.SetActive(false);
        var choice = go.AddComponent<Map_EventChoice>();
        choice.TMP_Choice = new GameObject("TMP_Choice").AddComponent<TextMeshProUGUI>();
        choice.CannotInteractMask = new GameObject("CannotInteractMask");
        go.SetActive(true);
        return choice;
    }

    /// <summary>MapManager's event page with its one choice slot.</summary>
    static MapManager Map(Map_EventChoice choice)
    {
        var go = new GameObject("MapManager");
        go.SetActive(false);
        var map = go.AddComponent<MapManager>();
        map.TMP_EventTitle = new GameObject("TMP_EventTitle").AddComponent<TextMeshProUGUI>();
        map.TMP_EventContent = new GameObject("TMP_EventContent").AddComponent<TextMeshProUGUI>();
        map.EventPage = new GameObject("EventPage");
        map.EventScreen = new GameObject("EventScreen");
        map.EventCamera = new GameObject("EventCamera", typeof(Camera)).AddComponent<CameraManualRender>();
        map.Choices = new List<Map_EventChoice> { choice };
        go.SetActive(true);
        return map;
    }

    static BuffManager Buffs()
    {
        var go = new GameObject("BuffManager");
        go.SetActive(false);
        var buffs = go.AddComponent<BuffManager>();
        buffs.LocalizedStr_Predcit = new LocalizedString();
        buffs.LocalizedStr_This = new LocalizedString();
        buffs.LocalizedStr_Next = new LocalizedString();
        buffs.LocalizedStr_NextDraw = new LocalizedString();
        buffs.LocalizedStr_NextCard = new LocalizedString();
        buffs.LocalizedStr_Year = new LocalizedString();
        buffs.LocalizedStr_Round = new LocalizedString();
        buffs.BuffDisplayHandler = go.AddComponent<BuffDisplayHandler>();
        buffs.BuffDisplayHandler.TMP_Lines = new List<TextMeshProUGUI>();
        go.SetActive(true);
        return buffs;
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    /// <summary>GameFlowManager of the game scene with the views it writes to, its archive chosen and started.</summary>
    static GameFlowManager GameFlow()
    {
        Add<SaveManager>().NowChosenArchiveIndex = 1;

        var display = new GameObject("DisplayManager");
        display.SetActive(false);
        var displayManager = display.AddComponent<DisplayManager>();
        var post = new GameObject("GamePostProcess");
        post.SetActive(false);
        var postProcess = post.AddComponent<Disp_PostProcess>();
        postProcess.postProcessVolume = post.AddComponent<PostProcessVolume>();
        postProcess.postProcessVolume.profile.AddSettings<Vignette>();
        post.SetActive(true);
        displayManager.GamePostPorcess = postProcess;
        displayManager.MainCameraScanlines = Add<ScanlinesEffect>();
        display.SetActive(true);

        var go = new GameObject("GameFlowManager");
        go.SetActive(false);
        var flow = go.AddComponent<GameFlowManager>();
        flow.NeedRandomSeed = false;
        flow.Seed = 1;

        var bar = new GameObject("HealthBar", typeof(RectTransform));
        bar.SetActive(false);
        flow.HealthSlider = bar.AddComponent<UI_Disp_HealthBar>();
        flow.HealthSlider.Bar = bar.AddComponent<MMProgressBar>();
        flow.HealthSlider.TMP_Health = new GameObject("TMP_Health").AddComponent<TextMeshProUGUI>();
        flow.HealthSlider.BarBG = new GameObject("BarBG").AddComponent<Image>();
        flow.HealthSlider.Ani_HealthShield = bar.AddComponent<Animator>();
        flow.HealthSlider.Green = new GameObject("Green").AddComponent<UI_Disp_KPI_SliderColor>();
        flow.HealthSlider.Green.Image_Fill = flow.HealthSlider.Green.gameObject.AddComponent<Image>();
        bar.SetActive(true);

        var timeScale = new GameObject("TimeScale");
        timeScale.SetActive(false);
        flow.TimeScaleDisplay = timeScale.AddComponent<UI_Disp_TimeScale>();
        flow.TimeScaleDisplay.Material_TimeScale = new Material(Shader.Find("UI/TimeScale"));
        timeScale.SetActive(true);

        var kpi = new GameObject("KPIDisplay");
        kpi.SetActive(false);
        flow.UI_KPIDisplay = kpi.AddComponent<UI_ShowGlobalValue>();
        flow.UI_KPIDisplay.TMP_Money = new GameObject("TMP_Money").AddComponent<TextMeshProUGUI>();
        kpi.SetActive(true);

        go.SetActive(true);
        ES3.Save("Seed", IntObfuscator.Encode(1), SaveManager._instance.ArchiveSavePath);
        EngineLoop.Frame();
        return flow;
    }
}
