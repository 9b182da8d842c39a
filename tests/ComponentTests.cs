using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The display parts the jobs rest on, each through the game's own caller: the lottery card scratched off and paid
/// out, the year's disaster shown and removed, a plot email typed to its end, the gallery sorting its cells and the
/// loading screen picking the run's bag skin.
/// </summary>
public class ComponentTests : GameTest
{
    [Fact]
    public void ScratchCard_ScratchedOverFramesRevealsThePrizeAndOkPaysItToTheGameFlowOnce()
    {
        var flow = GameScene.GameFlow();
        Add<AchivementManager>();
        var pool = Add<DisplayMoneyPool>();
        pool.Prefab_FloatText = new GameObject("FloatText", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<Display_FloatText>();
        pool.Parent_FloatText = new GameObject("FloatTexts", typeof(RectTransform)).transform;
        BingoAndScratch lottery = GameScene.Lottery();
        Scratch_Generate scratch = lottery.Scratch;
        EngineLoop.Frame();

        lottery.OpenBingoOrScratch("Scratch", 1);
        EngineLoop.Frame();
        Assert.Equal(100, scratch.Icons.Sum(i => i.Money));
        Assert.Equal(1f, scratch.Mask.color.a);

        // The player drags across the card's middle with the left button held.
        Input.SetMouseButton(0, true);
        for (float x = -60; x <= 60; x += 10)
        {
            Input.SetMousePosition(new Vector3(x, 0, 0));
            EngineLoop.Frame();
        }
        Input.SetMouseButton(0, false);
        Seconds(3f);

        Assert.Equal(0f, scratch.Mask.color.a);
        Assert.True(scratch.Page_HaveMoney.activeSelf);
        Assert.False(scratch.Page_None.activeSelf);
        Assert.True(scratch.Btn_Ok.activeSelf);
        Assert.Equal("<sprite=1><sprite=0><sprite=0><sprite=10>", scratch.TMP_SumMoney.text);

        scratch.OnOkClick();
        scratch.OnOkClick();
        Assert.Equal(100, flow.Money);
    }

    [Fact]
    public void Bingo_FullGridJackpot_PaysNoMoreThanItsPrize()
    {
        var bingo = Inactive<Bingo_Generate>();
        bingo.Prize = new[] { 0, 10, 20, 30, 40, 100, 200 };
        bingo.PrizePossibilities = new[] { 0f, 0f, 0f, 0f, 0f, 100f, 0f }; // always the full-grid tier
        var lines = new List<(int, int)[]>();
        for (int i = 0; i < 3; i++) { lines.Add(new[] { (i, 0), (i, 1), (i, 2) }); lines.Add(new[] { (0, i), (1, i), (2, i) }); }
        lines.Add(new[] { (0, 0), (1, 1), (2, 2) });
        lines.Add(new[] { (0, 2), (1, 1), (2, 0) });
        for (int round = 0; round < 50; round++)
        {
            bingo.Generate();
            int paid = lines.Sum(line => line.Sum(c => bingo.Coins[c.Item1, c.Item2])); // as DisplayMoney counts
            Assert.InRange(paid, 99, 100); // a coin that no cell can take whole may stay
        }
    }

    [Fact]
    public void Disaster_ShownAtYearBeginAndShrunkAwayAtYearEnd()
    {
        Add<AddressableAssetManager>();
        Add<ImageManager>();
        var flow = GameScene.GameFlow();
        Display_Disaster display = flow.Display_Disaster;
        EngineLoop.Frame();

        flow.SetDisaster(new PendantInfo("Locusts", "D-003", "Disaster", "All", 1, "Eats a crop each round", "", ""));
        Assert.True(flow.DisasterHandler());
        Seconds(0.5f);
        Assert.True(display.RoundDisplay.activeSelf);
        Assert.Equal(Vector3.one, display.RoundDisplay.transform.localScale);
        Assert.Equal("Locusts", display.TMP_Name.text);
        Assert.Equal("Eats a crop each round", display.TMP_Description.text);
        Assert.Equal("D-003", display.Image_Pic.sprite.name);
        Assert.False(display.GO_Boss.activeSelf);

        flow.HandleConclusionAndDisaster();
        Seconds(0.1f);
        Assert.True(display.RoundDisplay.activeSelf);
        Seconds(0.2f);
        Assert.False(display.RoundDisplay.activeSelf);
        Assert.Null(display.NowDisaster);
        Assert.False(flow.DisasterHandler());
    }

    [Fact]
    public void PlotEmail_OpenedForThePassCountIsTypedWithThePlayersDetailsAndThenOpensTheExit()
    {
        LocalizationSettings.SetEntry("zh-CN", "Plot", "Email-1", "Dear {SteamID}, <b>{PassedYear}</b> years{Frog1}.");
        var save = Add<SaveManager>();
        ES3.Save("PassedTimes", 1, save.ArchiveSavePath);

        var email = Inactive<PlotEmail>("Plot_Email");
        email.LocalStr_EmailContent = new LocalizedString("Plot", "Email-1");
        email.TMPTypeWriter_Email = new GameObject("TMP_Email").AddComponent<TypewriterWithRichText>();
        email.TMPTypeWriter_Email.transform.SetParent(email.transform, false);
        email.TMPTypeWriter_Email.TMP = email.TMPTypeWriter_Email.gameObject.AddComponent<TextMeshProUGUI>();
        email.endOpenExit = true;
        var summary = Inactive<Summary_Main>("Summary_Main");
        summary.IsPassed = true;
        summary.PassedYear = 12;
        summary.Summary_Score = summary.gameObject.AddComponent<Summary_Score>();
        summary.Summary_Score.JobIntervalScore = 1000;
        var plot = Inactive<PlotManager>("PlotManager");
        plot.Mat_Flower = new Material(Shader.Find("UI/Default"));
        plot.Summary_Main = summary;
        plot.Plots = new List<GameObject> { email.gameObject };
        plot.ExitBtn = Hidden("ExitBtn");
        plot.gameObject.SetActive(true);

        EngineLoop.Frame();
        Seconds(0.4f);
        string typed = email.TMPTypeWriter_Email.TMP.text;
        Assert.StartsWith(typed, "Dear 123, <b>12</b> years.");
        Assert.InRange(typed.Length, 1, 15);
        Assert.False(plot.ExitBtn.activeSelf);

        Seconds(1.5f);
        Assert.Equal("Dear 123, <b>12</b> years.", email.TMPTypeWriter_Email.TMP.text);
        Assert.True(plot.ExitBtn.activeSelf);
    }

    [Fact]
    public void Gallery_ItemPageShowsTheCharactersItemsByLevelAndSortsByGrowPeriodBothWays()
    {
        Add<AddressableAssetManager>();
        var data = Add<DataManager>();
        data._cardCollection.Cards = new List<CardInfo>
        {
            Item("I-1", level: 2, growPeriod: 3),
            Item("I-2", level: 1, growPeriod: 5),
            Item("I-3", level: 1, growPeriod: 1),
            new CardInfo { ID = "S-1", Category = "Spell", Character = "All", Level = 1 },
        };
        var gallery = Inactive<GalleryManager>("GalleryManager");
        gallery.GO_Canvas = Hidden("GO_Canvas");
        gallery.GO_Page = Hidden("GO_Page");
        gallery.Camera = Add<CameraManualRender>();
        gallery.Colors_Name = new[] { Color.white, Color.green };
        gallery.FilterBtns = new List<GalleryFilterBtn> { Add<GalleryFilterBtn>() };
        gallery.FilterBtns[0].rectTransform = gallery.FilterBtns[0].gameObject.AddComponent<RectTransform>();
        gallery.SortBtns = Enumerable.Range(0, 3).Select(i =>
        {
            var btn = Add<Gallery_SortBtn>("SortBtn" + i);
            btn.Image_Frame = Add<Image>();
            btn.Image_Triangle = Add<Image>();
            btn.TMP_Name = Add<TextMeshProUGUI>();
            return btn;
        }).ToList();
        var page = Add<GalleryDisplayItemHandler>();
        page.Page = Hidden("Page_Item");
        page.Parent = new GameObject("Units", typeof(RectTransform)).transform;
        page.Prefab = ItemPrefab();
        gallery.Pages = new List<GalleryDisplayBaseHandler> { page };
        gallery.gameObject.SetActive(true);

        gallery.Open();
        Assert.True(page.Page.activeSelf);
        Assert.Equal(new[] { "I-2", "I-3", "I-1" }, Shown(page));
        Assert.DoesNotContain(data._cardCollection.Cards, c => c.Name == "???"); // none seen yet, the table keeps its names

        gallery.ChangeSort("GrowPeriod");
        Assert.Equal(new[] { "I-3", "I-1", "I-2" }, Shown(page));
        gallery.ChangeSort("GrowPeriod");
        Assert.Equal(new[] { "I-2", "I-1", "I-3" }, Shown(page));

        gallery.ChangeCharacter(0); // each character button rebuilds the pages, reusing their cells
        Assert.Equal(new[] { "I-2", "I-3", "I-1" }, Shown(page));
        Assert.Equal(3, page.Parent.childCount);
    }

    [Fact]
    public void AppearPop_SettlesWithItsHoverBack_ShowsAtOnceWhenOnlyFirstTime_AndARotateOnlyPopKeepsItsScale()
    {
        var pop = Inactive<Disp_Appear_Pop>("Pop", typeof(RectTransform), typeof(Display_UI_Hover));
        pop.NeedScale = pop.IsOnlyFirstTime = true;
        pop.BigScale = pop.BigUpScale = pop.BigScale2 = pop.BigUpScale2 = Vector3.one * 1.2f;
        pop.SmallScale = pop.SmallScale2 = Vector3.one * 0.9f;
        pop.NormalScale = Vector3.one;
        pop.BigDuration = pop.BigUpDuration = pop.SmallDuration = pop.RecoverDuration = 0.1f;
        pop.BigDuration2 = pop.BigUpDuration2 = pop.SmallDuration2 = pop.RecoverDuration2 = 0.1f;
        var hover = pop.GetComponent<Display_UI_Hover>();
        pop.gameObject.SetActive(true);
        Assert.False(hover.enabled); // off while it pops
        Seconds(1);
        Assert.Equal((Vector3.one, true), (pop.transform.localScale, hover.enabled));

        pop.gameObject.SetActive(false);
        pop.gameObject.SetActive(true); // shown again: no second pop
        Assert.Equal((Vector3.one, true), (pop.transform.localScale, hover.enabled));

        var spin = Inactive<Disp_Appear_Pop>("Spin", typeof(RectTransform));
        spin.NeedRotate = true;
        spin.rotateAngle = spin.rotateAngle2 = 10;
        spin.LeftRotateDuration = spin.RightRotateDuration = spin.RecoverRotateDuration = 0.1f;
        spin.gameObject.SetActive(true);
        Seconds(1);
        Assert.Equal(Vector3.one, spin.transform.localScale);
    }

    [Fact]
    public void SceneLoader_GivesTheRunARandomFavouriteUnlockedSkinOfTheChosenSlot()
    {
        var save = Add<SaveManager>();
        save.NowChosenArchiveIndex = 2;
        ES3.Save("Info", new ArchiveInfo { Name = "farm" }, save.ArchiveSavePath);
        ES3.Save("BagSkin", new List<Class_BagSkin>
        {
            Skin("Canvas", unlocked: 1, favourite: false),
            Skin("Golden", unlocked: 0, favourite: true),
            Skin("Pumpkin", unlocked: 1, favourite: true),
        }, save.ArchiveSavePath);
        GameScene.Game(g => g.GenreStr = new[] { "StrongGrow" });
        Add<AddressableAssetManager>();

        var loader = Inactive<SceneLoader>("SceneLoader");
        loader.sceneName = "Scene_Game";
        loader.Progress = Add<Slider>();
        loader.Chicken = new GameObject("Chicken", typeof(RectTransform), typeof(Animator)).GetComponent<RectTransform>();
        loader.LearnTip = Hidden("LearnTip");
        loader.Btn_NoLearn = Add<Button>();
        loader.GO_NewGameText = Hidden("GO_NewGameText");
        loader.GO_LoadText = Hidden("GO_LoadText");
        loader.SkinDisplay = Add<SkinDisplay>();
        loader.gameObject.SetActive(true);

        Assert.Equal("Pumpkin", GameManager.instance.BagSkinName);
        Assert.True(loader.GO_NewGameText.activeSelf);
        Assert.False(loader.LearnTip.activeSelf);
    }

    // ----- the scene's objects, references set as the scene holds them -----

    private static CardInfo Item(string id, int level, int growPeriod) =>
        new CardInfo { ID = id, Category = "Item", Character = "All", Level = level, GrowPeriod = growPeriod };

    /// <summary>The gallery's card cell prefab: picture, shadow, name, rarity bar and lock, with its hover.</summary>
    private static Gallery_Item ItemPrefab()
    {
        var item = Inactive<Gallery_Item>("Gallery_Item", typeof(RectTransform), typeof(Display_UI_Hover_RefreshCamera));
        GameObject go = item.gameObject;
        item.Image_Pic = Under<Image>(go, "Pic");
        item.Shadow = Under<RectTransform>(go, "Shadow");
        item.TMP_Name = Under<TextMeshProUGUI>(go, "Name");
        item.Image_NameRarity = Under<Image>(go, "NameRarity");
        item.GO_Lock = Under<RectTransform>(go, "Lock").gameObject;
        item.GO_Lock.SetActive(false);
        return item;
    }

    /// <summary>The IDs of the page's cells in the order the layout shows them.</summary>
    private static string[] Shown(GalleryDisplayItemHandler page) =>
        Enumerable.Range(0, page.Parent.childCount)
            .Select(i => page.Parent.GetChild(i).GetComponent<Gallery_Item>())
            .Where(u => u.gameObject.activeSelf)
            .Select(u => u.GetParameterString("ID")).ToArray();

    private static Class_BagSkin Skin(string name, int unlocked, bool favourite)
    {
        var skin = new Class_BagSkin();
        skin.Init(name, name, unlocked, favourite, "", 0, "");
        return skin;
    }
}
