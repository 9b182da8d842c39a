using System;
using System.Collections.Generic;
using System.IO;
using Common;
using Manager;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What the game's rules rest on, through the classes that use it: the seeded draws and their save and load by
/// GameFlowManager, money clamped at the int limits, effect text parsed into behaviours, a global-value change relayed
/// to a watching card, and the data loader meeting the encrypted files.
/// </summary>
public class BasicsTests : GameTest
{
    readonly string streamingAssets = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    readonly string oldStreamingAssets = Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS");
    // Exceptions thrown by a script: the engine logs them and the frame goes on, as in Unity.
    readonly List<string> exceptions = new List<string>();

    public BasicsTests()
    {
        Directory.CreateDirectory(streamingAssets);
        Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS", streamingAssets);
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
        Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS", oldStreamingAssets);
        try { Directory.Delete(streamingAssets, true); } catch (IOException) { }
    }

    [Fact]
    public void SeededDraws_RepeatForASeed_AndCarryOnAfterGameFlowManagerSavesAndLoads()
    {
        GameFlowManager flow = GameFlow(seed: 20240611);
        string path = SaveManager._instance.ArchiveSavePath;

        // A new run (LoadGame.HandleLoadOrNew): the draws start again from GameFlowManager's seed.
        CommonFunc.initialized = false;
        int[] first = Draws(6);
        CommonFunc.initialized = false;
        Assert.Equal(first, Draws(6));
        flow.Seed = 7;
        CommonFunc.initialized = false;
        Assert.NotEqual(first, Draws(6));

        // Saved at a node (Map_NodeDisplay.Save: the event, then the node type), drawn on, then loaded.
        Draws(3);
        GameSave save = Events.GameSave;
        save.path = path;
        EventManager.Broadcast(save);
        ES3.Save("LastNodeType", MapNodeType.Normal, path);
        int[] afterSave = Draws(5);
        Draws(4);

        GameLoad load = Events.GameLoad;
        load.path = path;
        load.isConclusion = false;
        EventManager.Broadcast(load);

        Assert.True(CommonFunc.initialized);
        Assert.Equal(afterSave, Draws(5));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void MoneyChange_StopsAtTheIntLimits()
    {
        GameFlowManager flow = GameFlow(seed: 1);
        Add<AchivementManager>();

        flow.Money = int.MaxValue - 10;
        EventManager.Broadcast(new MoneyChangeEvent { ChangeValue = 100, Source = "test" });
        Assert.Equal(int.MaxValue, flow.Money);

        flow.Money = int.MinValue + 10;
        EventManager.Broadcast(new MoneyChangeEvent { ChangeValue = -100, Source = "test" });
        Assert.Equal(int.MinValue, flow.Money);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void LoadedCardAndPendant_HaveTheirEffectTextParsedIntoTriggersConditionsAndResults()
    {
        DataManager data = Data();
        data._entries.Add(new Class_Entry("Entry-1", "", ""));
        var card = new CardInfo("", "Card-1", "Plant", 1, 1, "Plant", "Common", 3, 5, "", "", 1,
            "Play <Self,SpecialVal,Bigger,2 <Self,HarvestIncome,3><DrawCard(1)>><Self,SpecialVal,1>#Watch(GlobalNum,DrawTimesPlus)<(DoubleHarvest)>");
        var pendant = new PendantInfo("", "Pendant-1", "Common", "Common", 1, "", "",
            "Buff<Buff(Global,None,HarvestIncome,1)>#RoundEnd<Global,Money,Smaller,10<Global,Money,5>>#");
        // As the loaders leave each entry: its serialized lists made by Unity's serializer, then Init.
        card.EffectParameters = new List<int>();
        card.OriginEffectParameters = new List<int>();
        data._cardCollection.Cards.Add(card);
        data._pendantCollection.Pendant.Add(pendant);
        card.Init();
        pendant.Init();

        EngineLoop.Frame(); // DataManager.Start localizes and parses again

        Assert.Equal(new[] { "Play", "Watch(GlobalNum,DrawTimesPlus)" }, card.EffectInfo.ConvertAll(e => e.Trigger));
        List<BehaviourInfo> play = card.EffectInfo[0].Behaviours;
        Assert.Equal(2, play.Count);
        Assert.Equal("Self,SpecialVal,Bigger,2", play[0].If);
        Assert.Equal(new[] { "Self,HarvestIncome,3", "DrawCard(1)" }, play[0].Result);
        Assert.Equal("", play[1].If);
        Assert.Equal(new[] { "Self,SpecialVal,1" }, play[1].Result);
        Assert.Equal(new[] { "(DoubleHarvest)" }, card.EffectInfo[1].Behaviours[0].Result);
        Assert.Equal(2, card.HarvestTimes);

        Assert.Equal(new[] { "Buff", "RoundEnd" }, pendant.EffectInfo.ConvertAll(e => e.Trigger));
        Assert.Equal(new[] { "Buff(Global,None,HarvestIncome,1)" }, pendant.EffectInfo[0].Behaviours[0].Result);
        BehaviourInfo roundEnd = Assert.Single(pendant.EffectInfo[1].Behaviours);
        Assert.Equal("Global,Money,Smaller,10", roundEnd.If);
        Assert.Equal(new[] { "Global,Money,5" }, roundEnd.Result);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void GlobalValueChange_IsRelayedAsPlusOrSub_ToTheCardWatchingIt()
    {
        Add<SaveManager>().NeedLoad = true; // the land grid is rebuilt by the load, so LandManager makes none
        Add<LandManager>();
        Add<GlobalDataListener>();

        // A land item as the scene holds it: Listener_GlobalValue beside it, both awake together.
        var go = new GameObject("LandItem");
        go.SetActive(false);
        var item = go.AddComponent<Drag_LandItem>();
        item.VFX_Harvest = go.AddComponent<ParticleSystem>();
        item.CountBack = new GameObject("CountBack", typeof(RectTransform));
        go.SetActive(true);

        item.thisCardInfo = new CardInfo("", "Card-2", "Item", 0, 1, "Item", "Common", 0, 0, "", "", 1,
            "Watch(GlobalNum,DrawTimesPlus)<Self,Growth,1>#Watch(GlobalTimes,DrawTimesSub)<Self,Growth,1>");
        item.thisCardInfo.AnalyseEffect();
        item.AddListeners(); // as PlaceSetData does once the item is on its land

        OnDrawTimesChange change = GlobalDataEvents.OnDrawTimesChange;
        change.Value = 3;
        EventManager.Broadcast(change);
        Assert.Equal(3, item.thisCardInfo.SpecialVal); // GlobalNum counts the amount

        change.Value = -2;
        EventManager.Broadcast(change);
        Assert.Equal(4, item.thisCardInfo.SpecialVal); // GlobalTimes counts once
        Assert.Empty(exceptions);
    }

    [Fact]
    public void DataManager_LogsDecryptsRefusalForEachDataFile_AndGoesOn()
    {
        foreach (string name in new[] { "Entry", "MapEvent", "FrogState", "KPIData" })
            File.WriteAllBytes(Path.Combine(streamingAssets, name + ".json"), new byte[] { 0x5A, 0x01, 0xC3, 0x7F });
        var errors = new List<string>();
        Action<LogType, string> onLog = (type, text) => { if (type != LogType.Log && type != LogType.Warning) errors.Add(type + " " + text); };
        Debug.MessageLogged += onLog;
        try
        {
            DataManager data = Data();
            EngineLoop.Frame();

            Assert.Equal(4, errors.Count);
            Assert.All(errors, e => Assert.StartsWith("Error 读取或转换 JSON 失败: ", e));
            Assert.All(errors, e => Assert.Contains("no decoder", e));
            Assert.Same(data, DataManager.instance);
            Assert.Empty(data._entries);
            Assert.Null(data.KPI);
            Assert.NotNull(data.Dic_CardByName); // Start ran on
        }
        finally
        {
            Debug.MessageLogged -= onLog;
        }
    }

    // ---- The scene's parts ------------------------------------------------------------------------------------

    static int[] Draws(int count)
    {
        var draws = new int[count];
        for (int i = 0; i < count; i++) draws[i] = CommonFunc.RandomInt(0, 999999);
        return draws;
    }

    /// <summary>DataManager with the scene's data names; the card, pendant and disaster files are absent.</summary>
    static DataManager Data()
    {
        var go = new GameObject("DataManager");
        go.SetActive(false);
        var data = go.AddComponent<DataManager>();
        data.CharacterNames = new List<string> { "StrongGrow", "Animal", "Blood" };
        data.CommonName = "Common";
        data.CardCollectionName = "CardCollection";
        data.PendantCollectionName = "PendantCollection";
        data.DisasterCollectionName = "DisasterCollection";
        data.MapEventName = "MapEvent";
        data.EntryName = "Entry";
        data.FrogStateName = "FrogState";
        data.KPIDataName = "KPIData";
        data.ValueTypeTable = ScriptableObject.CreateInstance<ValueTableData>();
        data.ValueTypeTable.ValueTable.Add(new ValueTableData.ValueAndType { valName = "Name", type = ValType.String });
        data.ValueTypeTable.ValueTable.Add(new ValueTableData.ValueAndType { valName = "Type", type = ValType.String });
        go.SetActive(true);
        return data;
    }

    /// <summary>GameFlowManager of the game scene with the views it writes to, its archive chosen and started.</summary>
    static GameFlowManager GameFlow(int seed)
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
        flow.Seed = seed;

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
        flow.TimeScaleDisplay.Material_TimeScale = new Material(Shader.Find("UI/Default"));
        timeScale.SetActive(true);

        var kpi = new GameObject("KPIDisplay");
        kpi.SetActive(false);
        flow.UI_KPIDisplay = kpi.AddComponent<UI_ShowGlobalValue>();
        flow.UI_KPIDisplay.TMP_Money = new GameObject("TMP_Money").AddComponent<TextMeshProUGUI>();
        kpi.SetActive(true);

        go.SetActive(true);
        // LoadGame saves the seed of a new run into the archive before anything else writes there.
        ES3.Save("Seed", IntObfuscator.Encode(seed), SaveManager._instance.ArchiveSavePath);
        EngineLoop.Frame();
        return flow;
    }
}
