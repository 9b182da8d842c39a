using System.Collections.Generic;
using System.Linq;
using Manager;
using TMPro;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The run's flow in the game scene, each job from its entry point: a run started new and resumed from its save
/// (LoadGame), a map node entered (the autosave, its next nodes opened, the year begun), a disaster or boss year begun
/// from its map node, the campaign finished, and endless mode entered, its node picked, its buff and debuff chosen and
/// the endless run ended.
/// </summary>
public class RunFlowTests : GameTest
{
    static readonly string SeedCode = IntObfuscator.Encode(20240611); // the seed the player typed on the character page
    static readonly int[] OriginLands = { 12, 13, 14 }; // row 2, columns 1 to 3 of the 5 x 5 board

    // The game scene's objects (set again each time Scene_Game is built).
    LoadGame load;
    GameFlowManager flow;
    LandManager lands;
    MapManager map;
    Map_EndlessMode endless;
    Map_EndlessChooseBuff chooseBuff;
    Disp_Conclusion conclusion;
    UI_Btn_EndEndless endEndless;

    // ===== R1: a new run =====

    [Fact]
    public void NewRun_IsSeededAndRecorded_TakesItsDifficulty_LaysTheLandAndMap_RunsTheBeginEffect_ThenShowsTheMap()
    {
        Menu();
        SceneManager.LoadScene("Scene_Game");
        EngineLoop.Frame(); // the scene loads, Awake
        EngineLoop.Frame(); // Start: the managers, then LoadGame

        string path = SaveManager._instance.ArchiveSavePath;
        Assert.Equal(IntObfuscator.Decode(SeedCode), flow.Seed);
        Assert.False(flow.NeedRandomSeed);
        Assert.Equal((SeedCode, 0, 0, "StrongGrow"), (ES3.Load<string>("Seed", path), ES3.Load<int>("Difficulty", path),
            ES3.Load<int>("Difficulty-StrongGrow", path), ES3.Load<string>("CharacterID", path)));
        Assert.Equal((Application.version, false, 0, 0), (ES3.Load<string>("Version", path), ES3.Load<bool>("IsPredict", path),
            ES3.Load<int>("NowLanguage", path), ES3.Load<int>("LoadTimes", path)));
        Assert.True(ES3.KeyExists("GameDate", path) && ES3.KeyExists("SettingInfo", path));
        // The difficulty: health, time explosion's price, KPI steps, shop prices, year-end awards, the map's odds.
        Assert.Equal((80, 80, 10), (flow.Health, flow.HealthLimit, flow.HealthPunish));
        Assert.Equal(new[] { 0.2f, 0.4f, 0.6f, 0.8f }, flow.KPIVerStageMultiplier);
        Assert.Equal(new[] { 10, 20, 30 }, Shop_SharedItem.instance.CardPackPrice);
        Assert.Equal(40, Shop_SharedItem.instance.HealthPrice);
        Assert.Equal(new[] { 20, 30, 40 }, conclusion.NormalAwardMoney);
        Assert.Equal(new[] { 40, 25, 5, 20, 10 }, map.TypeRate);
        // The board opens its three origin lands; the map is laid and its bosses drawn; the begin effect pays.
        Assert.Equal(new[] { new Vector2Int(2, 1), new Vector2Int(2, 2), new Vector2Int(2, 3) },
            lands.lands.Where(kv => kv.Value.IsActive).Select(kv => kv.Key).OrderBy(c => c.y));
        Assert.Equal(24, map.Nodes.Max(n => n.Pos.x));
        Assert.Equal(3, map.BossNode.Count);
        Assert.Equal((30, 1), (flow.Money, flow.ProtectTimeExplode));
        Assert.StartsWith("[0，Unknow]版本号：" + Application.version, map.GameNodeLog);

        // Behind the cover the map waits at its far end; a second later the cover fades and the map scrolls home.
        Assert.Equal(-19949f, map.Content.localPosition.x);
        Seconds(2.2f);
        Assert.False(load.gameObject.activeSelf);
        Seconds(2.5f);
        Assert.Equal(0f, map.Content.localPosition.x);
        Assert.True(map.Slider.MapSlider.interactable);
        Assert.Empty(Exceptions);
    }

    // ===== R2 and the map's node entry: the autosave, the map opened on, the year begun =====

    [Fact]
    public void EnteringAFirstMapNode_BacksUpTheArchive_SavesEveryManagerTheNodeAndThePlayTime_OpensItsNextNodesAndBeginsTheYear()
    {
        NewRun();
        string path = SaveManager._instance.ArchiveSavePath;
        EventManager.Broadcast(Money(45));
        var years = new List<YearBegin>();
        EventManager.AddListener<YearBegin>(years.Add);
        var column = GameScene.NodeDisplays(map).Where(d => d.CoordinateX == 1).ToList();
        Map_NodeDisplay first = column[0];

        first.OnMouseDown();

        Assert.True(ES3.FileExists(path + ".bak"));
        Assert.False(ES3.KeyExists("LastNodeType", path + ".bak")); // the archive as it was before this save
        var flowSave = ES3.Load<Class_GameFlowManagerSave>("GameFlowManager", path);
        Assert.Equal((75, 80, IntObfuscator.Decode(SeedCode), 0), (flowSave.Money, flowSave.Health, flowSave.Seed, flowSave.PassedYears));
        var mapSave = ES3.Load<Class_MapManagerSave>("MapManager", path);
        Assert.Equal(map.Nodes.Count, mapSave.Nodes.Count);
        Assert.Single(mapSave.MapNodesActive.Values, v => v.Item2); // the node entered, passed
        Assert.Equal(first.NextNodes.Count, mapSave.MapNodesActive.Values.Count(v => v.Item1)); // its next nodes open
        Assert.Equal(MapNodeType.Normal, Assert.Single(ES3.Load<List<NodeRecord>>("NodeRecords", path)).Type);
        Assert.Equal(3, ES3.Load<Class_LandManagerSave>("LandManager", path).LandList.Count(l => l.isActive));
        foreach (string key in new[] { "PendantManager", "BuffManager", "BagManager", "CardManager", "Record-TotalIncome", "GameNodeLog" })
            Assert.True(ES3.KeyExists(key, path), key);
        Assert.Equal((MapNodeType.Normal, false, 0), (ES3.Load<MapNodeType>("LastNodeType", path), ES3.Load<bool>("IsConclusion", path),
            ES3.Load<int>("CharacterIndex", path)));
        Assert.InRange(ES3.Load<float>("ThisGameTime", path), 2f, 10f);
        // The node passed, its column's others locked, its next nodes opened; the map closes on the year begun.
        Seconds(1f);
        Assert.True(first.isPassed);
        Assert.All(column.Skip(1), d => Assert.False(d.CanInteract));
        Assert.All(first.NextNodes, d => Assert.True(d.CanInteract));
        Assert.Equal(MapNodeType.Normal, Assert.Single(map.NodeRecords).Type);
        Assert.Single(years);
        Assert.Equal(1, flow.PassedYears);
        Assert.Equal(120, flow.GoalNeedMoney); // 100 × (1 + 0.2 stage)
        Assert.False(map.Page.activeSelf);
        Assert.True(CardManager.Instance.CanInteract);
        Assert.Empty(Exceptions);
    }

    // ===== R1: a saved run resumed =====

    [Fact]
    public void SavedRun_IsResumedByLoadGame_EachManagerLoadsItsPart_AndTheSavedNormalNodesYearBeginsAgain()
    {
        NewRun();
        EventManager.Broadcast(Money(45));
        GameScene.NodeDisplays(map).First(d => d.CoordinateX == 1).OnMouseDown(); // the autosave, then the year begins
        Seconds(1f);
        string layout = Layout();
        int goal = flow.GoalNeedMoney;
        ulong[] random = (ulong[])Common.CommonFunc.state.Clone();

        // The game is closed on the map; Continue loads the scene to resume the slot.
        SaveManager._instance.NeedLoad = true;
        SceneManager.LoadScene("Scene_Game");
        EngineLoop.Frame(); // the scene loads; Awake, then Start: the managers listen, LoadGame resumes

        Assert.Equal(1, SaveManager._instance.LoadTimes);
        Assert.Equal(SeedCode, ES3.Load<string>("Seed", SaveManager._instance.ArchiveSavePath)); // the run's record keeps it
        Assert.Equal((75, 80, 1), (flow.Money, flow.Health, flow.PassedYears));
        Assert.Equal(goal, flow.GoalNeedMoney);
        Assert.Equal(random, Common.CommonFunc.state);
        Assert.Equal(layout, Layout());
        Assert.Equal(MapNodeType.Normal, map.NowNodeType);
        Assert.Equal(1, GameScene.NodeDisplays(map).Single(d => d.isPassed).CoordinateX);
        Assert.Equal(3, lands.lands.Values.Count(l => l.IsActive));
        Assert.True(CardManager.Instance.CanInteract);
        Seconds(2.2f);
        Assert.False(map.Page.activeSelf);
        Assert.False(load.gameObject.activeSelf);
        Assert.Empty(Exceptions);
    }

    // ===== R3 and the map's disaster and boss nodes: a disaster or boss year begun from the map =====

    [Fact]
    public void DisasterNode_DrawsAStageDisasterAndBeginsItsYear_KPIShieldYearBeginAndFirstRound_BossNodeSetsTheStageBossForThreeTimesTheKPI()
    {
        NewRun();
        var years = new List<(bool boss, int bossYear)>();
        var rounds = new List<bool>();
        EventManager.AddListener<YearBegin>(e => years.Add((e.IsBoss, e.BossYear)));
        EventManager.AddListener<RoundBegin>(e => rounds.Add(e.IsFirstRound));
        // Last year ended on a round whose time exploded and left money on the year-end count.
        flow.PassedRounds = 4;
        flow.NowRoundTimeLabel = 5;
        BagManager.Instance._canDraw = false;
        conclusion.Income = 500;
        Map_NodeDisplay node = GameScene.NodeDisplays(map).First(d => d.CoordinateX == 1);

        node.MapNodeClickHandler(MapNodeType.Debuff); // draws the disaster, saves, then CloseMap(1)

        PendantInfo disaster = flow.Disaster;
        Assert.Equal(("Drought", "Disaster", 1), (disaster.ID, disaster.Combo, disaster.Level)); // not the second stage's
        Assert.True(disaster.HaveGain);
        Assert.DoesNotContain(disaster, DataManager.instance.GetDisaster()); // not drawn again this run
        Assert.Same(disaster, flow.Display_Disaster.NowDisaster);
        Assert.Equal(MapNodeType.Debuff, map.NodeRecords.Last().Type);
        Assert.Contains(disaster.ID, map.NodeRecords.Last().Log);
        Assert.Equal((1, 0, true), (flow.PassedYears, flow.PassedRounds, flow.isDisasterYear));
        Assert.Equal(170, flow.GoalNeedMoney); // 100 × (1 + 0.2 stage + 0.5 disaster)
        Assert.True(flow.isYearTimeExplodeShiled);
        Assert.True(flow.Display_Disaster.RoundDisplay.activeSelf);
        Assert.Equal(new[] { (false, 0) }, years);
        Assert.Equal(new[] { true }, rounds);
        Assert.Equal((0, true, 0L), (flow.NowRoundTimeLabel, BagManager.Instance._canDraw, conclusion.Income));

        flow.HandleConclusionAndDisaster(); // the year ends
        node.MapNodeClickHandler(MapNodeType.Boss);
        Assert.Same(map.BossData[0], flow.Disaster);
        Assert.True(flow.isBoss);
        Assert.Equal(1, flow.BossYear);
        Assert.True(flow.Display_Disaster.GO_Boss.activeSelf);
        Assert.Equal(720, flow.GoalNeedMoney); // 200 × 3 × (1 + 0.2)
        Assert.Equal((true, 0), years.Last());
        Assert.Empty(Exceptions);
    }

    // ===== R8: the campaign finished =====

    [Fact]
    public void GameEnd_CountsThePass_SavesTheRunAsPassed_RecordsItsEnd_AndLoadsTheEndScene()
    {
        NewRun();
        string path = SaveManager._instance.ArchiveSavePath;
        ES3.Save("PassedTimes", 2, path);

        flow.HandleGameEnd(); // the last year's end page

        Assert.Equal(3, ES3.Load<int>("PassedTimes", path));
        Assert.True(ES3.Load<Class_GameFlowManagerSave>("GameFlowManager", path).IsPassed);
        Assert.Contains("游戏结束时间:", ES3.Load<string>("GameNodeLog", path));
        Assert.Contains(AnalyticsService.Recorded, e => e.name == "gameEnd" && (bool)e.parameters["isPassed"]);
        Assert.True(flow.GameEndAni.activeSelf);
        Seconds(0.9f);
        Assert.Equal("Scene_Game", SceneManager.GetActiveScene().name);
        Seconds(0.3f);
        Assert.Equal("Scene_End", SceneManager.GetActiveScene().name);
        Assert.Empty(Exceptions);
    }

    // ===== E1-E4: endless mode =====

    [Fact]
    public void EndlessMode_EnteredAfterTheLastBoss_ItsNodePicked_BuffAndDebuffChosen_ThenTheEndlessRunEnded()
    {
        NewRun();
        flow.GameStage = 3; // the third boss passed: 8 + 2 years a stage
        flow.PassedYears = 30;
        flow.NowStageYear = 0;

        // E1: the year-end page's "enter endless mode".
        flow.HandleEnterEndlessMode();
        Assert.True(flow.isEndlessMode);
        Assert.Equal((40, 7, 7), (lands.RoundMaxHarvestCount, lands.rows, lands.columes));
        Assert.Equal(49, lands.lands.Count);
        Assert.True(endless.gameObject.activeSelf && map.Page.activeSelf && map.MapCanInteract);
        Assert.Equal(7, endless.Tracks.Count); // a cycle of 8 years: 7 steps to its boss
        Assert.Equal(new[] { "RightMiddle" }, ShownEndlessNodes());

        // E2: its one node, a normal year.
        endless.RightMiddle.OnMouseDown();
        Seconds(0.5f);
        Assert.Equal((31, 1, 1), (flow.PassedYears, flow.NowStageYear, RecordManager.instance.PassedTimes_Endless));
        Assert.Equal(3240, flow.GoalNeedMoney); // 1000 × 1.8 (a year past the stages) × (1 + 0.8 stage)
        Assert.True(endless.Left.gameObject.activeSelf);
        string path = SaveManager._instance.ArchiveSavePath;
        Assert.Equal(MapNodeType.Normal, ES3.Load<MapNodeType>("LastNodeType", path));
        Assert.True(ES3.Load<Class_GameFlowManagerSave>("GameFlowManager", path).isEndlessMode);

        // E3: after an endless boss the map opens on the buff page; a debuff and a buff chosen, then confirmed.
        flow.HandleBossPass();
        map.OpenMap(false);
        Assert.True(chooseBuff.gameObject.activeSelf);
        Assert.False(chooseBuff.Btn_Confirm.activeSelf);
        Map_EndlessBuff debuff = chooseBuff.transform.Find("Debuff").GetComponent<Map_EndlessBuff>();
        Map_EndlessBuff buff = chooseBuff.transform.Find("Buff").GetComponent<Map_EndlessBuff>();
        debuff.OnClick();
        Assert.False(chooseBuff.Btn_Confirm.activeSelf);
        buff.OnClick();
        Assert.True(chooseBuff.Btn_Confirm.activeSelf && debuff.GO_Triangle.activeSelf);
        chooseBuff.Confirm();
        Assert.Equal((2, 100, 100), (flow.TimeLabelLimit, flow.HealthLimit, flow.Health));
        Assert.False(chooseBuff.gameObject.activeSelf);
        Assert.Equal(new[] { "RightMiddle" }, ShownEndlessNodes());

        // E4: "end the endless run".
        endEndless.OnClick();
        Assert.True(ES3.Load<Class_GameFlowManagerSave>("GameFlowManager", path).IsPassed);
        Assert.Equal(1, ES3.Load<int>("PassedTimes", path));
        Assert.Contains("游戏结束时间:", ES3.Load<string>("GameNodeLog", path));
        Seconds(1.3f);
        Assert.Equal("Scene_End", SceneManager.GetActiveScene().name);
        Assert.Empty(Exceptions);
    }

    // ----- driving the scene -----

    /// <summary>The menu has started a new run: the game scene loaded, its cover gone and the map shown.</summary>
    void NewRun()
    {
        Menu();
        SceneManager.LoadScene("Scene_Game");
        Seconds(5f);
    }

    static MoneyChangeEvent Money(int change)
    {
        MoneyChangeEvent evt = Events.MoneyChangeEvent;
        evt.ChangeValue = change;
        evt.Source = "Test";
        return evt;
    }

    string Layout() =>
        string.Join(";", map.Nodes.Select(n => $"{n.Pos}{n.NodeType}")) + "|" +
        string.Join(";", map.BossData.Select(b => b.ID));

    string[] ShownEndlessNodes() =>
        new[] { endless.RightUp, endless.RightDown, endless.RightMiddle, endless.Boss }
            .Where(n => n.gameObject.activeSelf).Select(n => n.ID).ToArray();

    // ----- the singletons that Scene_Begin leaves, and Scene_Game with the inspector references it holds -----

    /// <summary>What the menu leaves when New Game loads the game scene: the chosen slot (data upload agreed), the
    /// game settings with the difficulty table in memory, input, the asset, achievement and analytics services.</summary>
    void Menu()
    {
        SaveManager save = Make<SaveManager>("SaveManager", s => s.NowChosenArchiveIndex = 1);
        ES3.Save("Info", new ArchiveInfo { Name = "farm", canUploadData = true }, save.ArchiveSavePath);
        Make<GameManager>("GameManager", g =>
        {
            g.versionText = Add<TextMeshProUGUI>("Version");
            g.BGMController = g.gameObject.AddComponent<BGMManager>();
            g.aspectRatioController = g.gameObject.AddComponent<AspectRatioController>();
            g.DifficultyName = "Difficulty";
            g.DifficultyList = new List<DifficultyDataClass> { Difficulty() };
            g.Difficulty = 0;
            g.CharacterIndex = 0;
            g.SetSeed = SeedCode;
            g.BeginEffect = "Global,Money,+30#Global,TimeExplodeShield,+1";
        });
        Make<InputManager>("InputManager", i => i.BlackBG = Hidden("BlackBG"));
        Add<AddressableAssetManager>();
        Add<AchivementManager>();
        Add<AnalyticsIntergration>();
        SceneManager.Register("Scene_Game", SceneGame);
        EngineLoop.Frame();
    }

    static DifficultyDataClass Difficulty() => new DifficultyDataClass
    {
        ID = "Normal",
        Health = 80,
        HealthPunish = 10,
        MapTypeRate = new[] { 40, 25, 5, 20, 10 },
        OriginLandIndex = OriginLands,
        CardPackPrices = new[] { 10, 20, 30 },
        PendantPrices = new[] { 15, 25, 35 },
        RefreshPriceInterval = 2,
        HealthPrice = 40,
        HealthPricePlusInterval = 5,
        KPIDisasterMultiplier = new List<float> { 0.5f, 0.5f, 0.5f, 0.5f },
        KPIStageMultiplier = new List<float> { 0.2f, 0.4f, 0.6f, 0.8f },
        HaveHealthShield = true,
        BossAwardMoney = new[] { 100, 200, 300 },
        DisasterAwardMoney = new[] { 50, 60, 70 },
        NormalAwardMoney = new[] { 20, 30, 40 },
    };

    /// <summary>Scene_Game: its managers and the views their paths write to, each filled before its Awake.</summary>
    void SceneGame()
    {
        GameScene.Pictures();
        GameScene.Records();
        // The tables the loaders would fill: the stage KPIs (the third stage's tenth year starts endless mode's KPI),
        // the bosses of each stage and a disaster of the first and of the second stage.
        DataManager data = GameScene.Data(d => d.KPI = new KPIData
        {
            YearDatas = new List<List<int>>
            {
                Enumerable.Range(1, 8).Select(i => i * 100).ToList(),
                Enumerable.Range(1, 8).Select(i => i * 150).ToList(),
                Enumerable.Range(1, 10).Select(i => i * 100).ToList(),
            },
        });
        for (int stage = 1; stage <= 3; stage++)
            foreach (string v in new[] { "a", "b" })
                data._disasterCollection.Pendant.Add(GameScene.Pendant($"Boss-{stage}{v}", combo: "Boss", level: stage));
        data._disasterCollection.Pendant.Add(GameScene.Pendant("Drought", combo: "Disaster", character: "All"));
        data._disasterCollection.Pendant.Add(GameScene.Pendant("Flood", combo: "Disaster", character: "All", level: 2));

        var endAni = Inactive<UI_GameEnd_Ani>("GameEndAni");
        endAni.Logo = new GameObject("Logo").transform;
        endAni.Logo.SetParent(endAni.transform, false);
        endAni.LogoTime = 1f;
        flow = GameScene.GameFlow(null, f => f.GameEndAni = endAni.gameObject);
        lands = GameScene.Lands(5, 5, l => l.RoundMaxHarvestCount = 30);
        Add<CardManager>();
        GameScene.Bag();
        Add<PendantManager>();
        GameScene.Buffs();
        Make<Shop_SharedItem>("Shop", s =>
        {
            s.Frog = Add<Frog_InteractHandler>("Frog");
            s.CardPackPrice = new int[3];
            s.PendantPrice = new int[3];
        });
        conclusion = GameScene.Conclusion();
        map = Map();

        var settings = GameScene.SettingPage();
        load = Make<LoadGame>("LoadGame", l =>
        {
            l.canvasGroup = l.gameObject.AddComponent<CanvasGroup>();
            l.SettingPage = settings;
            l.MapSlider = map.Slider;
            l.Conclusion = conclusion;
            l.Disaster = flow.Display_Disaster;
            l.GlobalValShow = flow.UI_KPIDisplay;
            l.TimeScaleHandler = flow.TimeScaleDisplay;
            l.Page_PredictIntroduction = Hidden("Page_PredictIntroduction");
        });
    }

    /// <summary>MapManager with the endless map, its nodes, track and buff page (hidden until endless mode).</summary>
    MapManager Map()
    {
        endless = EndlessMap();
        var m = GameScene.Map(mm =>
        {
            mm.MapCanInteract = true;
            mm.EndlessModeHandler = endless;
            mm.GO_EndlessNeedActive = new List<GameObject> { endless.gameObject };
            mm.GO_EndlessNeedDisactive = new List<GameObject> { mm.Parent_Node.gameObject };
        });
        endEndless = Make<UI_Btn_EndEndless>("Btn_EndEndless", b => b.GameEndAni = flow.GameEndAni);
        return m;
    }

    Map_EndlessMode EndlessMap()
    {
        var go = new GameObject("EndlessMode");
        go.SetActive(false);
        var e = go.AddComponent<Map_EndlessMode>();
        e.GO_Btn_GiveupEndlessMode = Hidden("GO_Btn_GiveupEndlessMode");
        e.GO_EndlessEndTip = Hidden("GO_EndlessEndTip");
        e.GO_EndlessTip = Hidden("GO_EndlessTip");
        e.NowTypeRate = new int[5];
        e.Left = EndlessNode(go, "Left");
        e.Left.isLeft = true;
        e.SteadyLeft = EndlessNode(go, "SteadyLeft");
        e.RightUp = EndlessNode(go, "RightUp");
        e.RightDown = EndlessNode(go, "RightDown");
        e.RightMiddle = EndlessNode(go, "RightMiddle");
        e.Boss = EndlessNode(go, "Boss");
        e.Boss.isBoss = true;
        e.Boss.BossDetail = GameScene.BossDetail(e.Boss.gameObject);
        var track = Prefab("Track");
        e.Prefab_Track = track.AddComponent<MapEndlessTrack>();
        e.Prefab_Track.Icon = Under<RectTransform>(track, "Icon").gameObject;
        e.Prefab_Track.Image_Icon = Under<Image>(track, "Image_Icon");
        e.Prefab_Track.RightLine = Under<RectTransform>(track, "RightLine");
        e.TrackParent = Under<RectTransform>(go, "Tracks");
        e.BeginTrack = Under<RectTransform>(e.TrackParent.gameObject, "BeginTrack");
        e.NowPosTriangle = Under<TrackNowPos>(e.TrackParent.gameObject, "NowPos");

        var page = new GameObject("ChooseBuffPage");
        page.SetActive(false);
        page.transform.SetParent(go.transform, false);
        chooseBuff = page.AddComponent<Map_EndlessChooseBuff>();
        chooseBuff.Btn_Confirm = Hidden("Btn_Confirm");
        chooseBuff.EndlessNode = e;
        chooseBuff.GO_ExpandLandBuff = Hidden("GO_ExpandLandBuff");
        chooseBuff.GO_TimeScaleSub = Hidden("GO_TimeScaleSub");
        EndlessBuff(page, "Debuff", true, "Global,TimeLabelLimit,-1");
        EndlessBuff(page, "Buff", false, "Global,HealthLimit,+20");
        e.GO_ChooseBuffPage = page;
        return e;
    }

    static Map_EndlessNodeDisplay EndlessNode(GameObject parent, string id)
    {
        var node = Under<Map_EndlessNodeDisplay>(parent, id);
        node.ID = id;
        node.Image_Node = Under<SpriteRenderer>(node.gameObject, "Node");
        node.Image_NodeBG = Under<SpriteRenderer>(node.gameObject, "NodeBG");
        node.target = node.Image_Node.transform;
        node.originalScale = node.SelfOriginScale = Vector3.one;
        node.gameObject.SetActive(false);
        return node;
    }

    void EndlessBuff(GameObject page, string name, bool isDebuff, string effect)
    {
        var buff = Under<Map_EndlessBuff>(page, name);
        buff.Effect = effect;
        buff.IsDebuff = isDebuff;
        buff.ParentHandler = chooseBuff;
        buff.Image_BG = Under<Image>(buff.gameObject, "BG");
        buff.Image_Frame = Under<Image>(buff.gameObject, "Frame");
        buff.GO_Triangle = Under<RectTransform>(buff.gameObject, "Triangle").gameObject;
    }

}
