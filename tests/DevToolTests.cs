/*
 * Drives the developer tool scripts the way their buttons and keys would. Each test wires a tool's
 * fields to fresh components through Make and Add, calls its handler directly, and reads the
 * result from the log, a text, a file or a manager. Tools that read game data need Scene first and
 * then one EngineLoop.Frame, so the managers' Start methods run before the tool is used. Weights,
 * Texts and Page build the sliders, labels and page fields the tools expect.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;
using Manager;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The developer tools (the Test_* scripts) whose buttons, click handlers and listeners do work of their own, each
/// through its own class in the scene that it reads, the data handed in memory: the effect analyser, the condition
/// checker, the random buttons, the card and pendant draws, the part loader, the game output, the text pages, the
/// screen tools and the text editor.
/// </summary>
public class DevToolTests : GameTest
{
    [Fact]
    public void AnalyseEffect_SplitsAnEffectIntoTriggersAndBehaviours_AndWorksOutAnOperationLeftToRight()
    {
        var tool = Add<Test_AnalyseEffect>();
        // There is one trigger part on each side of the #. RoundBegin carries an unconditional
        // block and a conditional one, whose result nests inside its condition.
        tool.EffectString = "RoundBegin<Global,Money,5><Self,SpecialVal,Bigger,2<Self,SpecialVal,+1>> # Harvest<<Global,Money,2>>";

        tool.AnalyseEffect(); // its Test button

        Assert.Equal(new[] { "RoundBegin", "Harvest" }, tool.EffectInfo.Select(e => e.Trigger));
        // An unconditional block has an empty If, while a conditional one keeps only the text
        // before its nested result.
        Assert.Equal(new[] { "", "Self,SpecialVal,Bigger,2", "" }, tool.EffectInfo.SelectMany(e => e.Behaviours).Select(b => b.If));
        Assert.Equal(new[] { "Global,Money,5", "Self,SpecialVal,+1", "Global,Money,2" },
            tool.EffectInfo.SelectMany(e => e.Behaviours).SelectMany(b => b.Result));

        tool.EffectString = "Operation(2+3*4)";
        tool.TestOperation(); // its OP button
        // The operation runs left to right without precedence: 2+3 gives 5, and times 4 gives 20,
        // not 14.
        Assert.Equal("20", Logged.Last().Text);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void CheckIf_LogsWhetherItsCardMeetsTheCondition()
    {
        GameScene.Data();
        var tool = Add<Test_CheckIf>();
        tool.info = GameScene.Card("Plant-Corn", specialVal: 3);
        tool.IF = "Self,SpecialVal,Bigger,2";

        // SpecialVal 3 is bigger than 2 but not bigger than 3, so the two checks log True and then
        // False.
        tool.Test();
        tool.IF = "Self,SpecialVal,Bigger,3";
        tool.Test();

        Assert.Equal(new[] { "True", "False" }, Logged.TakeLast(2).Select(l => l.Text));
    }

    [Fact]
    public void MouseTest_PeekButton_LogsTheNumberTheRandomButtonDrawsNext_AndTheCsvButtonWritesTheSeededDraws()
    {
        var tool = Add<Test_MouseTest>();

        tool.TestPeekRandom();
        tool.TestPeekRandom();
        tool.TestRandom();

        // Peeking twice and then drawing logs one number, because a peek does not advance the
        // random sequence and the draw takes the peeked value.
        Assert.Single(Logged.Select(l => l.Text).Distinct());

        // The next value is read before the CSV button is pressed, and the first row after the
        // header must hold it.
        int next = CommonFunc.PeekRandomInt(0, 100);
        Test_MouseTest.Test(); // its CSV button: a hundred seeded draws
        string[] rows = File.ReadAllLines("RandomNumbers.csv");
        File.Delete("RandomNumbers.csv");
        Assert.Equal(new[] { "Index,Random Number", "1," + next }, rows.Take(2));
        // Row 100 starts with index 100, so the draws are numbered from 1 to 100.
        Assert.Equal("100,", rows[100][..4]);
    }

    [Fact]
    public void ResolutionAndFullscreen_ListTheDisplaysModes_AndSetTheModeAndSize()
    {
        var keys = Make<Test_Resolution>(t => t.TMP = Add<TextMeshProUGUI>());
        // Holds the key down for one frame, so the tool's key check sees it once.
        void Press(KeyCode key) { Input.SetKey(key, true); EngineLoop.Frame(); Input.SetKey(key, false); }
        Press(KeyCode.S);
        // The test display offers a single mode, 1920 by 1080.
        Assert.Equal("当前可用分辨率列表如下：\nx1920y1080\n", keys.TMP.text);
        Press(KeyCode.D);
        Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
        Press(KeyCode.Q);
        Press(KeyCode.A);
        Assert.Equal("当前分辨率:2560-1440", keys.TMP.text);

        var menu = Make<Test_UI_Fullscreen>(m => m.DropDown_Resolution = Add<TMP_Dropdown>());
        EngineLoop.Frame(); // Start fills the dropdown
        Assert.Equal("1920 x 1080 @ 60Hz", Assert.Single(menu.DropDown_Resolution.options).text);
        // Option 0 applies that mode's size and takes its refresh rate as the target frame rate.
        menu.SetResolution(0);
        Assert.Equal((1920, 1080, 60), (Screen.width, Screen.height, Application.targetFrameRate));
        // Dropdown index 2 stands for the windowed mode.
        menu.ChangeFullScreen(2);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void TextEditor_BoldAndColourButtonsWrapOrUnwrapTheSelection_InTheSlidersColour()
    {
        var editor = Make<TextEditor>(e =>
        {
            (e.tmpText, e.inputField, e.colorPreview) = (Add<TextMeshProUGUI>(), Add<TMP_InputField>(), Add<Image>());
            (e.boldButton, e.colorButton) = (Add<Button>(), Add<Button>());
            (e.redSlider, e.greenSlider, e.blueSlider) = (Add<Slider>(), Add<Slider>(), Add<Slider>());
        });
        EngineLoop.Frame();
        // Red at 1, with green and blue left at 0, makes the preview pure red.
        editor.redSlider.value = 1;
        Assert.Equal(Color.red, editor.colorPreview.color);
        editor.inputField.text = "Grow corn";
        // Sets the selection, presses the button and returns the shown text; anchor and focus may
        // come in either order.
        string Click(Button button, int anchor, int focus)
        {
            (editor.inputField.selectionStringAnchorPosition, editor.inputField.selectionStringFocusPosition) = (anchor, focus);
            button.onClick.Invoke();
            return editor.tmpText.text;
        }

        // A backward selection, 9 to 5, still wraps the four characters of corn.
        Assert.Equal("Grow <b>corn</b>", Click(editor.boldButton, 9, 5));
        // Characters 5 to 16 span the eleven characters of the bold tags and their word, so the
        // button removes the tags.
        Assert.Equal("Grow corn", Click(editor.boldButton, 5, 16));
        Assert.Equal("<color=#FF0000>Grow</color> corn", Click(editor.colorButton, 0, 4));
        // The range 0 to 27 covers the 15-character opening tag, the word and the 8-character
        // closing tag, so the colour is taken off.
        Assert.Equal("Grow corn", Click(editor.colorButton, 0, 27));
    }

    [Fact]
    public void PullCard_OffersTwoDifferentCardsOfTheWeightedLevel_AndTheChosenOneGoesIntoTheBag()
    {
        Scene();
        EngineLoop.Frame();
        var pull = Make<Test_PullCard>(p =>
        {
            p.sliders = Weights(1, 0); // level 1 always, level 2 never
            p.AlternativeCardsParent = Hidden("AlternativeCards");
            p.TMP_Names = Texts(2);
            p.TMP_TimeLabels = Texts(2);
            p.TMP_Levels = Texts(2);
            p.TMP_Effects = Texts(2);
        });

        // Level 1 carries all the weight and only the two spells are level 1. So the offer is Rain
        // and Sun in some order, and the hidden panel is shown.
        pull.OnClick();
        Assert.True(pull.AlternativeCardsParent.activeSelf);
        Assert.Equal(new[] { "Rain", "Sun" }, pull.TMP_Names.Select(t => t.text).OrderBy(n => n));
        Assert.Equal(new[] { "1", "1" }, pull.TMP_Levels.Select(t => t.text));
        // The second label's name is recorded because the order of the offer is not fixed.
        string chosen = pull.TMP_Names[1].text;

        // Choosing puts that card alone into the bag and hides the panel again.
        pull.ChooseCard(1);
        Assert.Equal(chosen, Assert.Single(BagManager.Instance.allCardsInBag).Name);
        Assert.False(pull.AlternativeCardsParent.activeSelf);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void PullRelic_OffersTwoPendantsOfTheWeightedLevelNotOwned_AndTheChosenOneIsGained()
    {
        Scene();
        PendantManager pendants = GameScene.PendantBar();
        EngineLoop.Frame();
        // Owning P-Coin leaves Clover and Horseshoe as the level 1 pendants to offer; Rose is
        // level 2 and has no weight.
        pendants.AddPendant(DataManager.instance.GetPendantByID("P-Coin"));
        var pull = Make<Test_PullRelic>(p =>
        {
            p.sliders = Weights(1, 0); // level 1 always, level 2 never
            p.AlternativeCardsParent = Hidden("AlternativePendants");
            p.TMP_Names = Texts(2);
            p.TMP_Levels = Texts(2);
            p.TMP_Effects = Texts(2);
        });

        pull.OnClick();
        Assert.Equal(new[] { "Clover", "Horseshoe" }, pull.TMP_Names.Select(t => t.text).OrderBy(n => n));
        string chosen = pull.TMP_Names[0].text;

        pull.ChoosePendant(0);
        // The owned pendant stays first and the chosen one follows it.
        Assert.Equal(new[] { "Coin purse", chosen }, pendants.allPendant.Select(p => p.Name));
        Assert.False(pull.AlternativeCardsParent.activeSelf);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void LoadPart_LoadBagButton_BringsBackTheBagSavedInTheChosenArchive()
    {
        Scene();
        EngineLoop.Frame();
        BagManager.Instance.AddCard(DataManager.instance.GetCardByID("Spell-Sun"));
        GameSave save = Events.GameSave;
        save.path = SaveManager._instance.ArchiveSavePath;
        // Broadcasting GameSave with the archive path saves the bag holding Sun to that archive.
        EventManager.Broadcast(save);

        // The game is restarted and the scene built again, and the Sun is then expected back from
        // the archive through LoadBag.
        Restart();
        Scene();
        EngineLoop.Frame();
        var tool = Add<Test_LoadPart>();
        tool.LoadArchiveIndex = 1;
        tool.LoadBag();

        Assert.Equal("Spell-Sun", Assert.Single(BagManager.Instance.allCardsInBag).ID);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void OutputGame_WritesTheStateAtEachRoundBeginAndYearEnd_WhileRecording()
    {
        GameFlowManager flow = Scene();
        // Opens every land of the small grid so that (0,1) can take the flower.
        foreach (Land land in GameScene.Lands(1, 2).lands.Values) land.Active();
        PendantManager pendants = GameScene.PendantBar();
        string file = Path.Combine(SaveDir, "Game.txt");
        var output = Make<Test_OutputGame>(o => o.path = file);
        EngineLoop.Frame();
        LandManager.instance.PlaceItem(new Vector2Int(0, 1), DataManager.instance.GetCardByID("Item-Flower"), false);
        pendants.AddPendant(DataManager.instance.GetPendantByID("P-Coin"));
        BagManager.Instance.AddCard(DataManager.instance.GetCardByID("Spell-Sun"));

        flow.TriggerRoundBegin(false);
        Assert.False(File.Exists(file)); // not recording
        output.BeginRecord = true;
        flow.Money = 12;
        // With recording on, the round begin and the year end each append a header with the
        // current money, 12, followed by the same state block.
        flow.TriggerRoundBegin(false);
        EventManager.Broadcast(Events.YearEnd); // as GameFlowManager.CheckYearEnd does

        // Lands are listed in order, with the empty one as Null, then the pendants by name, the
        // bag's cards and an empty discard pile.
        const string state = "\n当年KPI:0\n土地内容:Null  Flower  \n挂件内容:Coin purse  \n袋子内容:Sun   \n弃牌堆内容:";
        Assert.Equal("\n---第0回合结束有12金币---" + state + "\n-------第0年结束有12金币-------" + state, File.ReadAllText(file));
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void LocalPages_StepThroughCardsDisastersEventsPendantsAndPlots_ShowingEachOnesTexts()
    {
        GameFlowManager flow = Scene();
        PendantManager pendants = GameScene.PendantBar();
        MapManager map = GameScene.Map();
        EngineLoop.Frame();
        // Each page is given the display it fills: a hand card copy, the flow's disaster display,
        // the map's event page, or a pendant copy.
        var card = Make<Test_Local_Card>(p =>
        {
            p.HandCard = Object.Instantiate(GameScene.HandCardPrefab());
            Page(p, out p.InputField, out p.TMP_ID);
            p.Btn_ApplyItem = Add<Button>();
        });
        var disaster = Make<Test_Local_Disaster>(p =>
        {
            p.DisplayDisaster = flow.Display_Disaster;
            Page(p, out p.InputField, out p.TMP_ID);
        });
        var mapEvent = Make<Test_Local_Event>(p =>
        {
            p.EventPage = map.EventPage;
            p.EventScreen = map.EventScreen;
            Page(p, out p.InputField, out p.TMP_ID);
        });
        var pendant = Make<Test_Local_Pendant>(p =>
        {
            p.Pendant = Object.Instantiate(pendants.Prefab_Pendant);
            Page(p, out p.InputField, out p.TMP_ID);
        });
        // Start shows each page's first entry, so the card page begins on Item-Flower, the first
        // card in the data.
        EngineLoop.Frame();
        Assert.Equal("Item-Flower", card.TMP_ID.text);

        // Each Next moves its page to index 1 of its list: the second card, the boss after the
        // drought, the second event and the second pendant.
        card.Next();
        disaster.Next();
        mapEvent.Next();
        pendant.Next();

        Assert.Equal("Spell-Rain", card.TMP_ID.text);
        Assert.Equal("Rain", card.HandCard.Disp_Card.TMP_Name.text);
        // The apply button is off while the Rain spell is shown and comes back on once Flower is
        // shown.
        Assert.False(card.Btn_ApplyItem.interactable);
        Assert.Equal("Boss-1", disaster.TMP_ID.text);
        Assert.True(disaster.DisplayDisaster.GO_Boss.activeSelf);
        Assert.Equal(DataManager.instance._MapEvents[1].Name, map.TMP_EventTitle.text);
        Assert.Equal("Clover", pendants.DetailPage.TMP_Name.text);

        card.InputField.text = "Item-Flower";
        // Showing a card by its typed ID moves the page's Index to that card's place in the list,
        // which is 0 for Item-Flower.
        card.OnShowcardClick();
        Assert.Equal(0, card.Index);
        Assert.True(card.Btn_ApplyItem.interactable);

        var plot = Make<Test_Local_Plot>(p =>
        {
            // Both plots start hidden, and ResetGO is given the same objects.
            p.Plots = new List<GameObject> { Hidden("Plot0"), Hidden("Plot1") };
            p.ResetGO = new List<GameObject>(p.Plots);
            p.Parent_Chats = new GameObject("Chats").transform;
            new GameObject("Chat").transform.SetParent(p.Parent_Chats);
            p.GO_Wa = Hidden("Wa");
            p.Frog = Make<FrogController>(f => f.Frog = new GameObject("Frog").transform);
            Page(p, out p.InputField, out p.TMP_ID);
        });
        plot.InputField.text = "1";
        plot.OnShowClick();
        // After the frame, only plot 1 is active and the single chat child under Parent_Chats is
        // gone.
        EngineLoop.Frame();
        Assert.Equal(new[] { false, true }, plot.Plots.Select(p => p.activeSelf));
        Assert.Equal(0, plot.Parent_Chats.childCount);
        // Next from plot 1, the last of the two, shows plot 0.
        plot.Next();
        Assert.Equal(new[] { true, false }, plot.Plots.Select(p => p.activeSelf));
        Assert.Empty(Exceptions);
    }

    // ----- the scene's parts -----

    /// <summary>
    /// The game scene the tools read: the chosen archive, game settings, records, pictures, the game flow, the hand and
    /// the bag, and the data as the loaders would hand it in: two level 1 spells and a level 3 item, three level 1 pendants
    /// and a level 2 one, a disaster and a boss, and two events; names from the string tables.
    /// </summary>
    static GameFlowManager Scene()
    {
        GameScene.Save();
        GameScene.Game();
        Add<AddressableAssetManager>();
        GameScene.Records();
        GameScene.Pictures();
        // Names go into the string tables before the data is handed in, so they are there when
        // DataManager localizes its cards at Start.
        foreach (var (id, name) in new[] { ("Item-Flower", "Flower"), ("Spell-Rain", "Rain"), ("Spell-Sun", "Sun") })
            LocalizationSettings.SetEntry("zh-CN", "Card", id + "-Name", name);
        foreach (var (id, name) in new[] { ("P-Coin", "Coin purse"), ("P-Clover", "Clover"), ("P-Horseshoe", "Horseshoe") })
            LocalizationSettings.SetEntry("zh-CN", "Pendant", id + "-Name", name);
        // Only the two spells are level 1 cards; the item is level 3, and the draw tests rely on
        // this.
        DataManager data = GameScene.Data(GameScene.Card("Item-Flower", "Item", level: 3), GameScene.Card("Spell-Rain"),
            GameScene.Card("Spell-Sun"));
        // P-Rose is the one level 2 pendant; the other three are level 1.
        data._pendantCollection.Pendant.AddRange(new[]
        {
            GameScene.Pendant("P-Coin"), GameScene.Pendant("P-Clover"), GameScene.Pendant("P-Horseshoe"),
            GameScene.Pendant("P-Rose", level: 2),
        });
        // The drought comes first, so the boss sits at index 1 of the disaster list.
        data._disasterCollection.Pendant.Add(GameScene.Pendant("Drought", combo: "Disaster"));
        data._disasterCollection.Pendant.Add(GameScene.Pendant("Boss-1", combo: "Boss"));
        data._MapEvents.Add(new Class_MapEvent { ID = "Well", Name = "Well", Content = "", Choices = new List<MapEventChoice>() });
        data._MapEvents.Add(new Class_MapEvent { ID = "Fox", Name = "Fox", Content = "", Choices = new List<MapEventChoice>() });
        GameFlowManager flow = GameScene.GameFlow();
        GameScene.Hand();
        GameScene.Bag();
        return flow;
    }

    /// <summary>
    /// Makes one slider per level, with its value as the weight: Weights(1, 0) gives level 1 a
    /// weight of 1 and level 2 a weight of 0.
    /// </summary>
    static Slider[] Weights(params float[] values) => values.Select(v =>
    {
        var slider = Add<Slider>();
        slider.value = v;
        return slider;
    }).ToArray();

    static TextMeshProUGUI[] Texts(int count) => Enumerable.Range(0, count).Select(_ => Add<TextMeshProUGUI>()).ToArray();

    /// <summary>A text page's ID field and the ID it shows.</summary>
    static void Page(Component page, out TMP_InputField input, out TextMeshProUGUI id)
    {
        input = Under<TMP_InputField>(page, "InputField");
        id = Under<TextMeshProUGUI>(page, "TMP_ID");
    }
}
