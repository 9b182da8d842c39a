using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;
using Manager;
using UnityEngine;
using Xunit;

/// <summary>
/// What the game's rules rest on, through the classes that use it: the seeded draws and their save and load by
/// GameFlowManager, money clamped at the int limits, effect text parsed into behaviours, a global-value change relayed
/// to a watching card, and the data loader meeting the encrypted files.
/// </summary>
public class BasicsTests : GameTest
{
    [Fact]
    public void SeededDraws_RepeatForASeed_AndCarryOnAfterGameFlowManagerSavesAndLoads()
    {
        GameFlowManager flow = GameScene.StartedGameFlow(20240611);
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
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void MoneyChange_StopsAtTheIntLimits()
    {
        GameFlowManager flow = GameScene.StartedGameFlow(1);
        Add<AchivementManager>();

        flow.Money = int.MaxValue - 10;
        EventManager.Broadcast(new MoneyChangeEvent { ChangeValue = 100, Source = "test" });
        Assert.Equal(int.MaxValue, flow.Money);

        flow.Money = int.MinValue + 10;
        EventManager.Broadcast(new MoneyChangeEvent { ChangeValue = -100, Source = "test" });
        Assert.Equal(int.MinValue, flow.Money);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void LoadedCardAndPendant_HaveTheirEffectTextParsedIntoTriggersConditionsAndResults()
    {
        DataManager data = GameScene.Data();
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
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void GlobalValueChange_IsRelayedAsPlusOrSub_ToTheCardWatchingIt()
    {
        Add<SaveManager>().NeedLoad = true; // the land grid is rebuilt by the load, so LandManager makes none
        Add<LandManager>();
        Add<GlobalDataListener>();

        // A land item as the scene holds it: Listener_GlobalValue beside it, both awake together.
        var item = Inactive<Drag_LandItem>("LandItem");
        item.VFX_Harvest = item.gameObject.AddComponent<ParticleSystem>();
        item.CountBack = new GameObject("CountBack", typeof(RectTransform));
        item.gameObject.SetActive(true);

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
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void DataManager_LogsDecryptsRefusalForEachDataFile_AndGoesOn()
    {
        foreach (string name in new[] { "Entry", "MapEvent", "FrogState", "KPIData" })
            File.WriteAllBytes(Path.Combine(StreamingAssets, name + ".json"), new byte[] { 0x5A, 0x01, 0xC3, 0x7F });
        // DataManager with the scene's data names; the card, pendant and disaster files are absent.
        DataManager data = Make<DataManager>(d =>
        {
            d.CharacterNames = new List<string> { "StrongGrow" };
            d.CardCollectionName = "CardCollection";
            d.PendantCollectionName = "PendantCollection";
            d.DisasterCollectionName = "DisasterCollection";
            d.MapEventName = "MapEvent";
            d.EntryName = "Entry";
            d.FrogStateName = "FrogState";
            d.KPIDataName = "KPIData";
        });
        EngineLoop.Frame();

        string[] errors = Logged.Where(l => l.Type != LogType.Log && l.Type != LogType.Warning).Select(l => l.Type + " " + l.Text).ToArray();
        Assert.Equal(4, errors.Length);
        Assert.All(errors, e => Assert.StartsWith("Error 读取或转换 JSON 失败: ", e));
        Assert.All(errors, e => Assert.Contains("no decoder", e));
        Assert.Same(data, DataManager.instance);
        Assert.Empty(data._entries);
        Assert.Null(data.KPI);
        Assert.NotNull(data.Dic_CardByName); // Start ran on
    }

    static int[] Draws(int count)
    {
        var draws = new int[count];
        for (int i = 0; i < count; i++) draws[i] = CommonFunc.RandomInt(0, 999999);
        return draws;
    }
}
