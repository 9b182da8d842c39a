using System.Collections.Generic;
using System.Linq;
using Manager;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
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
        DataManager data = GameScene.Data(Card("Plant-1", "Plant"), Card("Plant-2", "Plant"), Card("Item-1", "Item"), Card("Plant-3", "Plant"));

        EngineLoop.Frame();

        // "Name'Contain'蘑菇 & Type'Is'Plant & Name'NotContain'sprite": only the red mushroom passes all three.
        CardInfo mushroom = Assert.Single(data.MushroomList);
        Assert.Same(data._cardCollection.Cards[0], mushroom);
        Assert.Equal("红蘑菇", mushroom.Name);
    }

    [Fact]
    public void LandItemEffect_ChecksItsCondition_ChangesTheLandsPlants_AndPaysGameFlowManager()
    {
        GameScene.Data(Card("Item-1", "Item", specialVal: 3, effect:
                "Place<Self,SpecialVal,Bigger,2&&Global,Money,Smaller,50" +
                "<Land'(Type'Is'Plant),HarvestIncome,Operation({SpecialVal}*2+1)>" +
                "<Around,GrowPeriod,*2>" +
                "<Self,SpecialVal,=0>" +
                "<Global,Money,Tally(Land'(Type'Is'Plant))>>"),
            Card("Plant-1", "Plant", growPeriod: 3, harvestIncome: 5),
            Card("Plant-2", "Plant", growPeriod: 4, harvestIncome: 2));
        GameFlowManager flow = GameScene.StartedGameFlow(1);
        LandManager lands = GameScene.Lands(); // 3 x 3, every land opened
        foreach (Land land in lands.lands.Values) land.Active();
        CardInfo scarecrow = GameScene.Place(new Vector2Int(0, 0), "Item-1");
        CardInfo corn = GameScene.Place(new Vector2Int(0, 1), "Plant-1"); // next to the scarecrow
        CardInfo bean = GameScene.Place(new Vector2Int(2, 2), "Plant-2"); // far from it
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
        DataManager data = GameScene.Data(Card("Plant-1", "Plant"), Card("Plant-2", "Plant"));
        data._MapEvents.Add(new Class_MapEvent
        {
            ID = "Event-1",
            Choices = new List<MapEventChoice> { new MapEventChoice("", "AddCard(玉米;2)#AddCard(Plant-2)") },
        });
        GameScene.Game();
        Map_EventChoice choice = GameScene.Choice();
        EngineLoop.Frame(); // DataManager names its cards, the choice listens to its button
        BagManager bag = Add<BagManager>();
        GameScene.Map(m => m.Choices = new List<Map_EventChoice> { choice }).EventTurn("Event-1");

        choice.GetComponent<Button>().onClick.Invoke();

        // By name (two copies) and by ID, copies of the table's cards.
        List<CardInfo> inBag = bag.allCardsInBag;
        Assert.Equal(new[] { "Plant-1", "Plant-1", "Plant-2" }, inBag.ConvertAll(c => c.ID));
        Assert.DoesNotContain(inBag, c => data._cardCollection.Cards.Contains(c));
    }

    [Fact]
    public void BingoEventChoice_PaidWithMoney_IsTakenWhileSteamIsOff()
    {
        GameScene.Data(Card("Plant-2", "Plant"))._MapEvents.Add(new Class_MapEvent
        {
            ID = "Bingo-1",
            Choices = new List<MapEventChoice> { new MapEventChoice("", "AddCard(Plant-2)#Global,Money,-10") },
        });
        GameScene.Game();
        GameFlowManager flow = GameScene.GameFlow();
        Map_EventChoice choice = GameScene.Choice();
        EngineLoop.Frame();
        BagManager bag = Add<BagManager>();
        GameScene.Map(m => m.Choices = new List<Map_EventChoice> { choice }).EventTurn("Bingo-1");
        flow.Money = 30;

        choice.GetComponent<Button>().onClick.Invoke(); // no SteamIntegration: the money stat is not counted

        Assert.Equal("Plant-2", Assert.Single(bag.allCardsInBag).ID);
        Assert.Equal(20, flow.Money);
    }

    [Fact]
    public void RoundBuff_RunsItsFunctionAtTheNextRoundBegin_UntilRoundEndSettlesIt()
    {
        GameScene.Data(Card("Plant-2", "Plant"));
        GameScene.Game();
        BuffManager buffs = GameScene.Buffs();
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
    public void TempHealthLimitEffects_RaiseHealthWithTheLimit_UnlessOnlyTheLimitIsAsked()
    {
        GameScene.Data();
        GameFlowManager flow = GameScene.StartedGameFlow(1);
        (flow.HealthLimit, flow.Health) = (100, 60);

        EffectHandleOptimized.ExecuteResultFast("TempSetHealthLimitForRound(120;1)", "[Play]Card", out _);
        Assert.Equal((120, 80), (flow.HealthLimit, flow.Health));
        flow.HandleHealthTempRoundChange(); // the round ends: the limit goes back, the health fits under it
        Assert.Equal((100, 80), (flow.HealthLimit, flow.Health));

        EffectHandleOptimized.ExecuteResultFast("TempSetHealthLimitForYear(150;1;true)", "[Play]Card", out _);
        Assert.Equal((150, 80), (flow.HealthLimit, flow.Health));
    }

    [Fact]
    public void EditorCommand_LogsAnUnknownFunction_AndPassesOverATag()
    {
        var cheater = Add<EditorCheater>();
        cheater.Input_Effect = new GameObject("Input_Effect").AddComponent<TMP_InputField>();
        cheater.Input_Effect.text = "Teleport(3;Self)#(Consume)";

        cheater.ExecuteCommand();

        Assert.Equal(new[] { "[EffectHandle]未知的效果函数：Teleport(3;Self)" },
            Logged.Where(l => l.Type == LogType.Error || l.Type == LogType.Exception).Select(l => l.Text));
    }

    // ---- The scene's parts ------------------------------------------------------------------------------------

    /// <summary>A card as the table holds it; GameScene.Data hands it to DataManager.</summary>
    static CardInfo Card(string id, string type, int growPeriod = 0, int harvestIncome = 0, string effect = "", int specialVal = 0) =>
        GameScene.Card(id, type, type, 0, growPeriod: growPeriod, income: harvestIncome, effect: effect, specialVal: specialVal);
}
