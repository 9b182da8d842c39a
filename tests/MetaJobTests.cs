/*
 * Drives the game's out-of-run code end to end through the engine loop. Each test writes slot
 * files with ES3, builds the scene objects a page needs with their references set by hand, and
 * runs frames or seconds. It then checks saved keys, singleton state and visible text. The
 * Scene_End tests share FinishedRun and PassedRun, which leave a passed run in slot 1, and
 * SummaryScene, which wires every panel while it is inactive and turns the summary page on only
 * after them. The Scene_Begin tests go through Menu and BootMenu, which choose slot 1 and load the
 * registered scene, with a hook that runs before any Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FMODUnity;
using Manager;
using TMPro;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jobs around a run: the summary recorded with its stars and unlocks (Y1), the experience bar and its unlocks
/// (Y2), the menu's plot extras (Y4), the settings saved and read back (T1), a text page loaded and scrolled (T3),
/// a begin effect unlocked and chosen (M7), the intro text holding the game scene (M9), the language switched from
/// the settings page (M10), the analytics opt-in (X2), the music crossfade (X3), the seed shown and copied (X4) and
/// the run statistics saved and read back (X5).
/// </summary>
public class MetaJobTests : GameTest
{
    // ===== Y1, Y2: Scene_End =====

    [Fact]
    public void Summary_ScoresTheRun_GivesItsStars_RecordsIt_DropsTheRunKeys_AndGrantsThePassUnlocks()
    {
        // FinishedRun leaves slot 1 holding a passed run at difficulty 7 with 4 stars already
        // banked, and returns that slot's file, on which every later load in this test is made.
        string path = FinishedRun();

        // The page runs without the experience bar. The record and stars are already written when
        // SummaryScene returns, with no frame run, so the asserts below need no waiting.
        Summary summary = SummaryScene(needExp: false);

        // The record list lives in its own file, Record1.rc, not in the slot file; Assert.Single
        // also shows that one summary writes exactly one record.
        var record = Assert.Single(ES3.Load<List<Class_GameRecord>>("GameRecords", "Record1.rc"));
        // Truncating each product before adding matches the expected total: 230 + 958 + 38 + 576 +
        // 0 + 633 = 2435, whereas 1269 × 1.92 taken whole would give 2436.
        Assert.Equal(2435, record.Score); // (120 + 499 + 20 + 300 + 0 + 330) points, each x1.92 at difficulty 7
        // SummaryScene sets JobIntervalScore to 500, and 2435 / 500 in integer division is 4.
        Assert.Equal(4, record.JobIndex);
        Assert.True(record.IsPassed);
        // Character, years and income come from the keys PassedRun saved; the begin effect ID is
        // the one FinishedRun set on GameManager in memory, not a saved key.
        Assert.Equal(("Animal", 12, 130000L, "StarBag"), (record.CharacterID, record.PassedYear, record.Income, record.BeginEffectID));
        Assert.Equal(new[] { "Plant-1", "Plant-2", "Plant-2", "Plant-3" }, record.Cards); // bag, hand, discard
        Assert.Equal(new[] { "P-1" }, record.Pendants);
        // One entry per land in LandManager's save, in saved order: the first land held Plant-1,
        // the second had no item and gives null.
        Assert.Equal(new string[] { "Plant-1", null }, record.LandSaves.Select(l => l.itemID));
        // 2435 / 500 is 4 in integer division, and 3 is Record-PassedTimes_Boss from PassedRun.
        Assert.Equal(12, GameManager.instance.StarCount); // 4 + 2435/500 + 3 bosses + 1 pass
        // The new total is saved to the slot as well as held on GameManager.
        Assert.Equal(12, ES3.Load<int>("StarCount", path));
        // The slot held 5 before; a pass at difficulty 7 raises it.
        Assert.Equal(7, ES3.Load<int>("PassMaxDifficulty-Animal", path));
        // 100 seconds already on the slot plus the run's ThisGameTime of 1500.
        Assert.Equal(1600f, ES3.Load<ArchiveInfo>("Info", path).TotalGameTime);
        // The five manager keys PassedRun wrote are gone from the slot once the summary has
        // recorded the run.
        foreach (string key in new[] { "GameFlowManager", "BagManager", "PendantManager", "CardManager", "LandManager" })
            Assert.False(ES3.KeyExists(key, path), key);
        // ThisGameTime of 1500 seconds is 25 minutes, which fits the 30-minute achievement being
        // unlocked and the 20-minute one not.
        Assert.True(SteamIntegration.instance.IsThisAchievementUnlocked("ACH_Pass"));
        Assert.True(SteamIntegration.instance.IsThisAchievementUnlocked("ACH_30MIN"));
        Assert.False(SteamIntegration.instance.IsThisAchievementUnlocked("ACH_20MIN"));

        EngineLoop.Frame(); // Start: the unlocks of a pass
        // Both items were saved locked by FinishedRun; after one frame their UnLocked flags read 1
        // from the slot file.
        Assert.Equal(1, ES3.Load<List<Class_BagSkin>>("BagSkin", path).Single(s => s.SkinName == "StarNight").UnLocked);
        Assert.Equal(1, ES3.Load<List<Class_BeginEffect>>("BeginEffect", path).Single(e => e.ID == "FirstNoKPI").UnLocked);
        // Each row joins the localized prefix set in FinishedRun with the localized name, skin
        // first, then begin effect.
        Assert.Equal(new[] { "Skin: Starry Night", "Begin effect: No KPI in the first year" }, UnlockTexts(summary));

        // Four seconds covers every panel's intervals and durations, which SummaryScene sets
        // between 0.05 and 0.2 seconds.
        Seconds(4);
        Assert.Equal("2435", summary.Main.Summary_Score.TMP_Score.text);
        // Eight star objects are drawn for this run, 4 from the score, 3 from bosses and 1 from
        // the pass; the 4 stars held before the run are not drawn.
        Assert.Equal(8, summary.Main.Summary_Score.StarContainer.childCount);
        // Plant-2 has the largest card income, 900, in PassedRun's dictionary, so it heads the
        // card ranks under its localized name.
        Assert.Equal("Pumpkin", summary.Main.Summary_Rank.CardRanks[0].TMP_Name.text);
        // The begin effect shown is GameManager's StarBag under its localized name.
        Assert.Equal("Golden Bell", summary.Main.TMP_BeginEffect.text);
        // The confirm button, hidden in SummaryScene, is shown at the end of the sequence.
        Assert.True(summary.Main.Btn_Confirm.gameObject.activeSelf);
    }

    [Fact]
    public void IncomeBars_OfARunThatEndedBeforeAnyYearEnd_AreAFullQuotaBarAndNoProfitBar()
    {
        string path = FinishedRun();
        // Both totals are zeroed, so the profit share of the bar would otherwise be 0 divided by
        // 0.
        ES3.Save("Record-TotalIncome", 0L, path);
        ES3.Save("Record-TotalKPI", 0, path);
        Summary summary = SummaryScene(needExp: false);
        Seconds(4);

        Assert.Equal(0f, summary.Main.Summary_Income.ProfitRect.sizeDelta.x); // 0 / 0 income no longer gives NaN
        // TotalRectWidth is 600, so with no income the KPI bar takes the whole width.
        Assert.Equal(600f, summary.Main.Summary_Income.KPIRect.sizeDelta.x);
    }

    [Fact]
    public void Summary_OfAPassedRunOnASlotMadeFromTheMenu_UnlocksItsSkinAndBeginEffect()
    {
        // The hook fills the begin-effect list before Start, so the slot the menu makes below has
        // FirstNoKPI among its begin effects.
        SceneBegin menu = Menu(beforeStart: scene => scene.BeginEffectDisplay.JsonBeginEffectData =
            new List<Class_BeginEffect> { new Class_BeginEffect { ID = "FirstNoKPI" } }); // what the bonus file would hold
        // New game then confirm character makes a fresh slot through the menu rather than by hand;
        // three seconds lets the menu finish writing it.
        menu.NewGame.GetComponent<Button>().onClick.Invoke();
        menu.Btn_ConfirmCharacter.onClick.Invoke();
        Seconds(3);
        // The path is read back from SaveManager instead of being assumed.
        string path = SaveManager._instance.ArchiveSavePath;
        // Only the run keys are written; the skin and begin-effect lists are whatever the menu put
        // into the new slot.
        PassedRun(path);

        // The returned panels are unused; only the slot file is checked.
        SummaryScene(needExp: false);
        EngineLoop.Frame(); // Start: the unlocks of a pass

        // Finding StarNight shows that the menu-made slot has a BagSkin list holding that skin,
        // which the pass unlocks.
        Assert.Equal(1, ES3.Load<List<Class_BagSkin>>("BagSkin", path).Single(s => s.SkinName == "StarNight").UnLocked);
        Assert.Equal(1, ES3.Load<List<Class_BeginEffect>>("BeginEffect", path).Single(e => e.ID == "FirstNoKPI").UnLocked);
    }

    [Fact]
    public void ExperienceBar_FillsWithTheScore_ReachesALevel_ShowsItsUnlocks_AndSavesTheLevel()
    {
        string path = FinishedRun();
        // Level index 0 with 600 experience; the table in SummaryScene needs 1000 for level 1.
        ES3.Save("Unlock-Animal-Index", 0, path);
        ES3.Save("Unlock-Animal-nowExp", 600, path);

        // With needExp the page adds the bar, whose table has thresholds of 1000, 3000 and 5000.
        Summary summary = SummaryScene(needExp: true);
        // Six seconds covers the panels and the bar, whose fill speed is 0.05 seconds per hundred.
        Seconds(6);

        Assert.Equal(1, ES3.Load<int>("Unlock-Animal-Index", path));
        // 600 + 2435 = 3035, and 3035 - 1000 = 2035 is carried towards level 2.
        Assert.Equal(2035, ES3.Load<int>("Unlock-Animal-nowExp", path)); // 400 to reach level 1, the rest towards 2
        Assert.Equal("2035/3000", summary.Exp.TMP_Exp.text);
        Assert.Equal(2035f / 3000f, summary.Exp.Slider_Exp.value, 3);
        // Reaching level 1 adds its card, Plant-9, localized as Cauliflower, after the two pass
        // unlocks; level 2 and its pendant are not reached.
        Assert.Equal(new[] { "Skin: Starry Night", "Begin effect: No KPI in the first year", "Card: Cauliflower" }, UnlockTexts(summary));
        // Every row under the unlock panel's Parent is active once the bar has finished.
        Assert.All(Units(summary), unit => Assert.True(unit.gameObject.activeSelf));
        Assert.Equal(-346f, summary.Main.Rect_Main.anchoredPosition.x, 1);
        Assert.True(summary.Main.Btn_Confirm.gameObject.activeSelf);
    }

    [Fact]
    public void ExperienceBar_SkippedByADoubleClick_KeepsTheLevelAndExperienceTheScoreReached()
    {
        string path = FinishedRun();
        ES3.Save("Unlock-Animal-Index", 0, path);
        ES3.Save("Unlock-Animal-nowExp", 600, path);
        Summary summary = SummaryScene(needExp: true);
        Seconds(6);

        // Two clicks after the bar has finished must not apply the score again: level and
        // experience stay at 1 and 2035.
        Click();
        Click();

        Assert.Equal(1, ES3.Load<int>("Unlock-Animal-Index", path));
        Assert.Equal(2035, ES3.Load<int>("Unlock-Animal-nowExp", path));
        Assert.Equal("2035/3000", summary.Exp.TMP_Exp.text);
    }

    [Fact]
    public void UnlockRows_SkippedByADoubleClick_AreShownOnce()
    {
        string path = FinishedRun();
        ES3.Save("Unlock-Animal-Index", 0, path);
        ES3.Save("Unlock-Animal-nowExp", 600, path);
        Summary summary = SummaryScene(needExp: true);
        Seconds(6); // the bar has finished and its rows are shown

        // A double click after the rows are shown must not add them a second time, so exactly the
        // three texts remain under Parent.
        Click();
        Click();

        Assert.Equal(new[] { "Skin: Starry Night", "Begin effect: No KPI in the first year", "Card: Cauliflower" },
            summary.Main.Summary_Unlock.Parent.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text)); // the rows shown
    }

    // ===== Y4: the menu's plot extras =====

    [Fact]
    public void MenuPlot_ShowsThePostcardFrom26Passes_AndFrom30TheFrogComesBackOnlyOnce()
    {
        // The slot records 30 passes, over both the 26 and the 30 thresholds.
        var save = Add<SaveManager>();
        save.NowChosenArchiveIndex = 1;
        ES3.Save("PassedTimes", 30, save.ArchiveSavePath);
        // Steam is running before the plot wakes, so the postcard achievement can be unlocked.
        Steam();
        // PlotManager is built inactive so every reference is set before it wakes; activating it
        // and one frame run its start.
        var plot = Inactive<PlotManager>("PlotManager");
        plot.isBeginScene = true;
        plot.Mat_Flower = new Material(Shader.Find("UI/Default"));
        // Index 0 is the frog-back plot and index 1 the postcard; the asserts below rely on that
        // order.
        plot.Plots = new List<GameObject> { Hidden("Plot_FrogBack"), Hidden("Plot_Postcard") };
        plot.ExitBtn = Hidden("ExitBtn");
        plot.gameObject.SetActive(true);
        EngineLoop.Frame();

        // After one frame the postcard is on and its achievement unlocked, while the frog-back
        // plot waits for HandlePlot.
        Assert.True(plot.Plots[1].activeSelf);
        Assert.True(SteamIntegration.instance.IsThisAchievementUnlocked("ACH_Postcard"));
        Assert.False(plot.Plots[0].activeSelf);

        plot.HandlePlot(); // called from the scene (inspector), as the menu plot goes on
        // The first HandlePlot at 30 passes shows the frog, saves FrogBack as true in the slot and
        // keeps the exit button hidden.
        Assert.True(plot.Plots[0].activeSelf);
        Assert.True(ES3.Load<bool>("FrogBack", save.ArchiveSavePath));
        Assert.False(plot.ExitBtn.activeSelf);

        plot.Plots[0].SetActive(false);
        plot.HandlePlot(); // a later visit
        // With FrogBack already saved the frog stays hidden and the exit button is shown instead.
        Assert.False(plot.Plots[0].activeSelf);
        Assert.True(plot.ExitBtn.activeSelf);
    }

    // ===== T1, M10, X2, M7: Scene_Begin as the host builds it =====

    [Fact]
    public void Settings_ChangedOnTheSettingsPage_AreSavedOnBack_AndAppliedAgainWhenTheGameStartsNextTime()
    {
        SceneBegin menu = Menu();
        SettingPage page = menu.SettingPage;
        // Opening the page runs its setup on the next frame, before any change handler is called.
        page.gameObject.SetActive(true); // the menu's settings button
        EngineLoop.Frame();

        page.OnViewModeChange(1); // the controls' events, as the inspector wires them
        page.OnResolutionChange(0);
        page.OnMaxFPSChange(2);
        page.OnMusicVolumeChange(20f);
        page.OnDrawDependOnSeedChange(true);
        page.OnCloseMoneyVFX(true);
        page.OnDerivativeMaxChange(8f);
        // Back both saves the changed settings and closes the page.
        page.Back();
        Assert.False(page.gameObject.activeSelf);

        EngineLoop.Reset(); // the game is closed and started again
        // BootMenu skips Menu's slot writes, so the scene loads over the files Back left; half a
        // second lets start-up apply them.
        menu = BootMenu();
        Seconds(0.5f);

        // View mode 1 applies as Windowed and resolution option 0 as 1280x720, which the dropdown
        // check below confirms.
        Assert.Equal((FullScreenMode.Windowed, 1280, 720), (Screen.fullScreenMode, Screen.width, Screen.height));
        // Frame-rate option 2 applies as 30.
        Assert.Equal(30, Application.targetFrameRate);
        RuntimeManager.GetVCA("vca:/Music").getVolume(out float music);
        // The slider value 20 reaches the music VCA as 0.4.
        Assert.Equal(0.4f, music, 3);
        Assert.True(GameManager.instance.isDrawDependOnSeed);
        Assert.False(GameManager.instance.EnableVFXMoney);
        Assert.Equal(8, GameManager.instance.DerivativeMaxPlayNum);
        // The page's controls are set back from the saved values rather than left at their
        // defaults.
        Assert.Equal(1, menu.SettingPage.DropDown_ViewMode.value);
        Assert.Equal("1280x720", menu.SettingPage.DropDown_Resolution.options[menu.SettingPage.DropDown_Resolution.value].text);
        Assert.Equal(20f, menu.SettingPage.Slider_MusicVolume.value);
    }

    [Fact]
    public void LanguageChosenOnTheSettingsPage_IsSaved_SwitchesTheLogo_AndReloadsTheMenuInIt()
    {
        // The slot starts at language index 0, so the logo shows that language's skin.
        SceneBegin menu = Menu(new Class_Setting { LanguageIndex = 0 });
        Assert.Equal("中文", menu.Logo.skeletonAnimation.Skeleton.Skin.Name);
        int heard = -1;
        // Captures the index carried by the LocalizationChange event.
        EventManager.AddListener<LocalizationChange>(e => heard = e.LocaleIndex);

        menu.SettingPage.OnLanguageChange(1); // the language dropdown
        // Before any frame runs, the handler has broadcast, switched the logo skin and written
        // LanguageIndex 1 into the slot's SettingInfo.
        Assert.Equal(1, heard);
        Assert.Equal("英文", menu.Logo.skeletonAnimation.Skeleton.Skin.Name);
        Assert.Equal(1, ES3.Load<Class_Setting>("SettingInfo", "Archive1.rc").LanguageIndex);

        // The reload happens on the next frame, so SceneBegin.Current is a new instance.
        EngineLoop.Frame();
        Assert.NotSame(menu, SceneBegin.Current); // Scene_Begin loaded again
        menu = SceneBegin.Current;
        // One second lets the new scene select the locale from the saved index; the dropdown and
        // logo come back in the chosen language.
        Seconds(1);
        Assert.Equal("English (en)", LocalizationSettings.SelectedLocale.name);
        Assert.Equal(1, GameManager.instance.LocaleIndex);
        Assert.Equal(1, menu.SettingPage.DropDown_Language.value);
        Assert.Equal("英文", menu.Logo.skeletonAnimation.Skeleton.Skin.Name);
    }

    [Fact]
    public void UploadToggle_StartsCollectingAndSavesTheChoice_TheRunsEndIsRecorded_TurningItOffStops()
    {
        SceneBegin menu = Menu();
        // Collection is off when the menu starts.
        Assert.False(AnalyticsService.IsCollecting);
        string path = SaveManager._instance.ArchiveSavePath;
        // An endless run is saved so the end-endless button has a run to end; the empty node log
        // and character index 2 are read when the event is sent.
        ES3.Save("GameFlowManager", new Class_GameFlowManagerSave { isEndlessMode = true }, path);
        ES3.Save("GameNodeLog", "", path);
        GameManager.instance.CharacterIndex = 2;
        var endEndless = Add<UI_Btn_EndEndless>("Btn_EndEndless");
        endEndless.GameEndAni = Hidden("GameEndAni");

        menu.SettingPage.OnUploadDataChange(true); // the upload toggle
        // The toggle starts collection at once and saves canUploadData into the slot's Info.
        Assert.True(AnalyticsService.IsCollecting);
        Assert.True(ES3.Load<ArchiveInfo>("Info", path).canUploadData);
        // Ending the endless run records one gameEnd event carrying the character index.
        endEndless.OnClick();
        var (name, parameters) = Assert.Single(AnalyticsService.Recorded);
        Assert.Equal("gameEnd", name);
        Assert.Equal(2, parameters["character"]);

        // Turning it off stops collection and saves false, and no further event is recorded.
        menu.SettingPage.OnUploadDataChange(false);
        Assert.False(AnalyticsService.IsCollecting);
        Assert.False(ES3.Load<ArchiveInfo>("Info", path).canUploadData);
        Assert.Single(AnalyticsService.Recorded);
    }

    [Fact]
    public void BeginEffect_UnlockedWithStars_ThenChosen_IsTheRunsBonusAndIsSaved_TooFewStarsUnlockNothing()
    {
        // Five stars on the slot: RichStart costs 3 and leaves 2, too few for BigBag's 4.
        ES3.Save("StarCount", 5, "Archive1.rc");
        SceneBegin menu = Menu(beforeStart: scene => scene.BeginEffectDisplay.JsonBeginEffectData = new List<Class_BeginEffect>
        {
            // what LoadBeginEffectJson would read from the bonus file
            new Class_BeginEffect { ID = "RichStart", EffectString = "Money+100", StarCount = 3 },
            new Class_BeginEffect { ID = "BigBag", EffectString = "Draw+1", StarCount = 4 },
        });
        BeginEffectDisplay display = menu.BeginEffectDisplay;
        // Opening the page and waiting one second builds one card per entry, in list order.
        display.GetComponent<Button>().onClick.Invoke(); // opens the bonus page
        Seconds(1);
        BeginEffect[] cards = display.Parent_BeginEffect.GetComponentsInChildren<BeginEffect>();
        Assert.Equal(new[] { "RichStart", "BigBag" }, cards.Select(c => c.EffectData.ID));

        // Unlock and choose the first card, then try the second with only 2 stars left.
        cards[0].HandleUnlock();
        cards[0].ToggleChosen();
        cards[1].HandleUnlock();

        // 5 - 3 = 2, and the failed unlock spends nothing.
        Assert.Equal(2, GameManager.instance.StarCount);
        Assert.Equal("★ 2", menu.StarCount.TMP_StarCount.text);
        // Choosing sets both the effect string and its ID on GameManager.
        Assert.Equal(("Money+100", "RichStart"), (GameManager.instance.BeginEffect, GameManager.instance.BeginEffectID));
        Assert.True(cards[0].GO_CheckMark.activeSelf);
        Assert.False(cards[1].EffectData.isUnLocked);
        // The cancel button shows while a begin effect is chosen.
        Assert.True(display.Btn_Cancel.activeSelf);
        string path = SaveManager._instance.ArchiveSavePath;
        // Stars, the chosen ID and the unlock flags are all saved to the slot, the flags in the
        // list's order.
        Assert.Equal(2, ES3.Load<int>("StarCount", path));
        Assert.Equal("RichStart", ES3.Load<string>("BeginEffect-NowChooseID", path));
        Assert.Equal(new[] { 1, 0 }, ES3.Load<List<Class_BeginEffect>>("BeginEffect", path).Select(e => e.UnLocked));
    }

    [Fact]
    public void BeginEffect_SavedChoiceNoLongerOffered_ShowsNoneAndTheRunHasNoBonus()
    {
        // The slot has OldBonus unlocked and chosen, but the offered list holds only RichStart.
        ES3.Save("BeginEffect", new List<Class_BeginEffect> { new Class_BeginEffect { ID = "OldBonus", UnLocked = 1 } }, "Archive1.rc");
        ES3.Save("BeginEffect-NowChooseID", "OldBonus", "Archive1.rc");
        SceneBegin menu = Menu(beforeStart: scene => scene.BeginEffectDisplay.JsonBeginEffectData = new List<Class_BeginEffect>
            { new Class_BeginEffect { ID = "RichStart", EffectString = "Money+100", StarCount = 3 } });

        // A saved ID that matches no offered effect leaves both GameManager fields empty, hides
        // the cancel button and logs no exception.
        Assert.Equal(("", ""), (GameManager.instance.BeginEffect, GameManager.instance.BeginEffectID));
        Assert.False(menu.BeginEffectDisplay.Btn_Cancel.activeSelf);
        Assert.Empty(Exceptions);
    }

    // ===== M9, T3, X3, X4, X5 =====

    [Fact]
    public void IntroText_TypesItsLinesWhileTheGameSceneWaits_ThenTheTutorialOfferLetsItIn()
    {
        var save = Add<SaveManager>();
        save.NowChosenArchiveIndex = 1;
        // NeedGuide is true on the slot, and the tutorial answer below must clear it.
        ES3.Save("Info", new ArchiveInfo { Name = "Farm", NeedGuide = true }, save.ArchiveSavePath);
        bool gameSceneBuilt = false;
        // The flag flips only when Scene_Game is actually built, which has to wait for the
        // tutorial answer.
        SceneManager.Register("Scene_Game", () => gameSceneBuilt = true);
        var intro = Inactive<Disp_NewGameText>("Disp_NewGameText");
        intro.TMP_NewGameText1 = Line("Spring again.");
        intro.TMP_NewGameText2 = Line("The farm waits.");
        intro.TMP_NewGameText3 = Line("Go.");
        // One character per 0.05 seconds, 0.2 seconds between lines and 0.3 seconds for the move.
        intro.typingInterval = 0.05f;
        intro.TMPInterval = 0.2f;
        intro.MoveDuration = 0.3f;
        intro.Loading = Hidden("Loading");
        intro.LearnTip = Hidden("LearnTip");
        intro.Btn_NoLearn = Add<Button>("Btn_NoLearn");
        intro.gameObject.SetActive(true);
        // Enabling shows the loading object and empties the first line before typing begins.
        Assert.True(intro.Loading.activeSelf);
        Assert.Equal("", intro.TMP_NewGameText1.text);

        // At 0.75 seconds loading is gone and part of the first line, at most 12 of its 13
        // characters, is typed.
        Seconds(0.75f);
        Assert.False(intro.Loading.activeSelf);
        Assert.InRange(intro.TMP_NewGameText1.text.Length, 1, 12);
        // By 4.75 seconds in all, every line is complete, the first has moved to y 100 at half
        // alpha, and the tutorial tip shows while Scene_Game is still unbuilt.
        Seconds(4f);
        Assert.Equal(("Spring again.", "The farm waits.", "Go."), (intro.TMP_NewGameText1.text, intro.TMP_NewGameText2.text, intro.TMP_NewGameText3.text));
        Assert.Equal(100f, intro.TMP_NewGameText1.GetComponent<RectTransform>().anchoredPosition.y, 1);
        Assert.Equal(0.5f, intro.TMP_NewGameText1.color.a, 2);
        Assert.True(intro.LearnTip.activeSelf);
        Assert.False(gameSceneBuilt);

        // Declining the tutorial lets the scene load; two loop steps build and activate it, and
        // NeedGuide is saved as false.
        intro.Btn_NoLearn.onClick.Invoke();
        EngineLoop.Run(2);
        Assert.True(gameSceneBuilt);
        Assert.Equal("Scene_Game", SceneManager.GetActiveScene().name);
        Assert.False(ES3.Load<ArchiveInfo>("Info", "Archive1.rc").NeedGuide);
    }

    [Fact]
    public void TextPage_ShowsItsFile_FadesIn_ScrollsToTheEndHint_AndADoubleClickClosesIt()
    {
        const string credits = "Made on a small farm.\nThanks to every frog.";
        // LoadTextToTMP reads its fileName plus .txt from StreamingAssets, so Credits finds this
        // file.
        File.WriteAllText(Path.Combine(StreamingAssets, "Credits.txt"), credits);
        // The page stays hidden while its components are added, so nothing runs until every
        // reference is set.
        var page = Hidden("Page_Credits");
        var load = page.AddComponent<LoadTextToTMP>();
        load.fileName = "Credits";
        load.textComponent = Add<TextMeshProUGUI>("Text");
        var scroll = page.AddComponent<UI_Disp_Scroll>();
        scroll.scrollRect = Add<ScrollRect>("ScrollView");
        scroll.MainCanvasGroup = page.AddComponent<CanvasGroup>();
        scroll.hintUI = Add<CanvasGroup>("Hint");
        scroll.targetToClose = page;
        scroll.autoSpeed = 0.5f;
        scroll.resumeDelay = 0.5f;

        page.SetActive(true); // the menu's credits button
        // The text is loaded on enable and the view starts at the top, 1.
        Assert.Equal(credits, load.textComponent.text);
        Assert.Equal(1f, scroll.scrollRect.verticalNormalizedPosition);

        // Two seconds in, the page has faded in fully and scrolled part-way, and the end hint is
        // still invisible.
        Seconds(2f);
        Assert.Equal(1f, scroll.MainCanvasGroup.alpha);
        Assert.InRange(scroll.scrollRect.verticalNormalizedPosition, 0.3f, 0.7f);
        Assert.Equal(0f, scroll.hintUI.alpha);
        // By 3.5 seconds the view has reached the bottom, 0, and the hint has faded in.
        Seconds(1.5f);
        Assert.Equal(0f, scroll.scrollRect.verticalNormalizedPosition);
        Assert.Equal(1f, scroll.hintUI.alpha);

        // A double click closes targetToClose, which is the page itself.
        Click();
        Click();
        Assert.False(page.activeSelf);
    }

    [Fact]
    public void Music_CrossfadesToTheNewPagesTrack_ReleasesTheOldOne_AndLeavesTheSameTrackPlaying()
    {
        BGMManager bgm = null;
        // The game scene's GameManager gets a BGMManager as its BGMController, kept so its private
        // fields can be read.
        GameScene.Game(g => bgm = g.BGMController = g.gameObject.AddComponent<BGMManager>());

        // Enabling a BGM_Player asks the manager to play its event; 2.1 seconds lets it settle as
        // the current track.
        Music("BGM_Menu", "event:/BGM/Menu");
        Seconds(2.1f);
        var menuTrack = Field<FMOD.Studio.EventInstance>(bgm, "currentBGM");
        Assert.Equal("event:/BGM/Menu", Field<EventReference>(bgm, "currentEvent").Path);

        // One second into the switch, the old and the next instance are both valid while they
        // crossfade.
        Music("BGM_Game", "event:/BGM/Game");
        Seconds(1f);
        Assert.True(menuTrack.isValid());
        Assert.True(Field<FMOD.Studio.EventInstance>(bgm, "nextBGM").isValid());
        Seconds(1.1f);
        // By 2.1 seconds the old instance has been released and the game track is current.
        Assert.False(menuTrack.isValid());
        Assert.Equal("event:/BGM/Game", Field<EventReference>(bgm, "currentEvent").Path);
        var gameTrack = Field<FMOD.Studio.EventInstance>(bgm, "currentBGM");
        Assert.True(gameTrack.isValid());

        Music("BGM_Shop", "event:/BGM/Game"); // a page with the same track
        // A page with the current event path makes no next instance, and the current one is still
        // valid after a full fade time.
        EngineLoop.Frame();
        Assert.False(Field<FMOD.Studio.EventInstance>(bgm, "nextBGM").isValid());
        Seconds(2.1f);
        Assert.True(gameTrack.isValid());
    }

    [Fact]
    public void Seed_ShownIsTheRunsSavedSeedCode_AndAClickCopiesIt()
    {
        // A format entry under UI/Seed whose {0} receives the seed code.
        LocalizationSettings.SetEntry("zh-CN", "UI", "Seed", "种子：{0}");
        var save = Add<SaveManager>();
        save.NowChosenArchiveIndex = 1;
        // Making GameFlowManager with NeedRandomSeed saves its encoded seed under Seed in the
        // slot.
        var flow = Make<GameFlowManager>(f => f.NeedRandomSeed = true);
        string saved = ES3.Load<string>("Seed", save.ArchiveSavePath);

        var show = Inactive<UI_ShowSeed>("UI_ShowSeed");
        show.TMP_Seed = Add<TextMeshProUGUI>();
        show.LocalizedStr_Seed = new LocalizedString("UI", "Seed");
        // Enabling fills the text from the format and the saved code.
        show.gameObject.SetActive(true); // the page with the seed opens
        Assert.Equal("种子：" + saved, show.TMP_Seed.text);

        // The click copies the saved code unchanged, and decoding it gives back the run's seed
        // number.
        show.OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.Equal(saved, GUIUtility.systemCopyBuffer);
        Assert.Equal(flow.Seed, IntObfuscator.Decode(GUIUtility.systemCopyBuffer));
    }

    [Fact]
    public void RunStatistics_AreWrittenUnderTheirRecordKeysOnTheAutosave_AndReadBackWhenTheRunResumes()
    {
        const string path = "Archive1.rc";
        // Slot 1 gets an Info and is chosen before RecordManager is made.
        ES3.Save("Info", new ArchiveInfo { Name = "Farm" }, path);
        Add<SaveManager>().NowChosenArchiveIndex = 1;
        RecordManager record = GameScene.Records();
        // One frame lets the manager start before anything is recorded or broadcast.
        EngineLoop.Frame();
        record.TotalIncome += 1200; // the year-end conclusion, a boss passed, card and pendant income, a card met
        record.TotalKPI += 800;
        record.PassedTimes_Boss += 1;
        // Two incomes for the same card add up: 300 + 200 = 500.
        record.AddCardIncome("Plant-1", 300);
        record.AddCardIncome("Plant-1", 200);
        record.AddPendantIncome("P-1", 50);
        record.AddEncounterItem("Plant-1");

        // The GameSave event is pointed at the slot file and broadcast, as an autosave would be.
        GameSave autosave = Events.GameSave;
        autosave.path = path;
        EventManager.Broadcast(autosave);
        // Totals are saved under Record- prefixed keys, and the card incomes as a dictionary.
        Assert.Equal(1200L, ES3.Load<long>("Record-TotalIncome", path));
        Assert.Equal(1, ES3.Load<int>("Record-PassedTimes_Boss", path));
        Assert.Equal(500, ES3.Load<Dictionary<string, int>>("Record-Dictionary_CardIncome", path)["Plant-1"]);

        Restart(); // the game is closed, and the run continued later
        Add<SaveManager>().NowChosenArchiveIndex = 1;
        RecordManager resumed = GameScene.Records();
        // The new manager already holds Plant-1 as encountered before any GameLoad is broadcast.
        Assert.Contains("Plant-1", resumed.EnconteredCardAndPendantID);
        EngineLoop.Frame();
        GameLoad load = Events.GameLoad;
        load.path = path;
        // GameLoad for the slot restores the totals and both dictionaries; disasters were never
        // added, so they read back as 0.
        EventManager.Broadcast(load);
        Assert.Equal((1200L, 800, 1, 0), (resumed.TotalIncome, resumed.TotalKPI, resumed.PassedTimes_Boss, resumed.PassedTimes_Disaster));
        Assert.Equal(500, resumed.Dictionary_CardIncome["Plant-1"]);
        Assert.Equal(50, resumed.Dictionary_PendantIncome["P-1"]);
    }

    // ----- Scene_End: the finished run in the slot and the summary page, references set as the scene holds them -----

    private sealed class Summary
    {
        /// <summary>
        /// Exp stays null when SummaryScene is called without needExp.
        /// </summary>
        public Summary_Main Main;
        public Summary_Exp Exp;
    }

    /// <summary>The save of a run that was just passed (slot 1), as the game scene leaves it for Scene_End, and the
    /// singletons that Scene_Begin kept: SaveManager, GameManager (4 stars, a begin effect chosen), Steam and the
    /// achievements. Returns the slot's file.</summary>
    private static string FinishedRun()
    {
        // SaveManager is made first so slot 1's path exists before any write.
        var save = Add<SaveManager>();
        save.NowChosenArchiveIndex = 1;
        string path = save.ArchiveSavePath;
        ES3.Save("Info", new ArchiveInfo { Name = "Farm", TotalGameTime = 100f }, path);
        ES3.Save("SettingInfo", new Class_Setting(), path);
        ES3.Save("StarCount", 4, path);
        // GameManager reads the slot's play info, including the 4 stars, and then gets a begin
        // effect that is held only in memory.
        GameManager gameManager = GameScene.Game();
        gameManager.LoadPlayInfo();
        gameManager.BeginEffectID = "StarBag";
        // Steam runs before the summary so the pass achievements can be unlocked.
        Steam();
        PassedRun(path);
        // The skin and the begin effect are saved locked, so only the summary's pass unlocks can
        // set them.
        var skin = new Class_BagSkin();
        skin.Init("StarNight", "StarNight", 0, false, "", 0, "");
        ES3.Save("BagSkin", new List<Class_BagSkin> { skin }, path);
        ES3.Save("BeginEffect", new List<Class_BeginEffect> { new Class_BeginEffect { ID = "FirstNoKPI" } }, path);

        // zh-CN entries for the card names the rank and unlock rows read, the unlock names and the
        // prefixes joined to them.
        LocalizationSettings.SetEntry("zh-CN", "Card", "Plant-2-Name", "Pumpkin");
        LocalizationSettings.SetEntry("zh-CN", "Card", "Plant-9-Name", "Cauliflower");
        LocalizationSettings.SetEntry("zh-CN", "BagSkin", "StarNight", "Starry Night");
        LocalizationSettings.SetEntry("zh-CN", "BeginEffect", "FirstNoKPI", "No KPI in the first year");
        LocalizationSettings.SetEntry("zh-CN", "BeginEffect", "StarBag", "Golden Bell");
        LocalizationSettings.SetEntry("zh-CN", "Summary", "Unlock-Card", "Card: ");
        LocalizationSettings.SetEntry("zh-CN", "Summary", "Unlock-Skin", "Skin: ");
        LocalizationSettings.SetEntry("zh-CN", "Summary", "Unlock-BeginEffect", "Begin effect: ");
        return path;
    }

    /// <summary>The keys that the game scene leaves in the slot's file for a run that was just passed.</summary>
    private static void PassedRun(string path)
    {
        // Twelve years passed and IsPassed set, which the record keeps as PassedYear and IsPassed.
        ES3.Save("GameFlowManager", new Class_GameFlowManagerSave { PassedYears = 12, IsPassed = true, DerivativeNum = 40, TimeExplodeNum = 3 }, path);
        ES3.Save("ThisGameTime", 1500f, path);
        // These counts enter the score, and the 3 bosses give the 3 boss stars.
        ES3.Save("Record-PassedTimes_Disaster", 2, path);
        ES3.Save("Record-PassedTimes_Boss", 3, path);
        ES3.Save("Record-PassedTimes_Endless", 0, path);
        ES3.Save("Record-TotalIncome", 130000L, path);
        ES3.Save("Record-TotalKPI", 60000, path);
        // Plant-2 at 900 is the top card income, which the rank check relies on.
        ES3.Save("Record-Dictionary_CardIncome", new Dictionary<string, int> { ["Plant-1"] = 500, ["Plant-2"] = 900, ["Item-1"] = 100, ["Plant-3"] = 50 }, path);
        ES3.Save("Record-Dictionary_PendantIncome", new Dictionary<string, int> { ["P-1"] = 300 }, path);
        // Difficulty 7 is above the saved maximum of 5, so the pass raises it.
        ES3.Save("Difficulty", 7, path);
        ES3.Save("CharacterID", "Animal", path);
        ES3.Save("IsPredict", false, path);
        ES3.Save("GameDate", new DateTime(2025, 5, 1, 20, 0, 0), path);
        // The seed is stored encoded, the form the seed page reads and copies.
        ES3.Save("Seed", IntObfuscator.Encode(42), path);
        ES3.Save("NodeRecords", new List<NodeRecord>(), path);
        ES3.Save("PassMaxDifficulty-Animal", 5, path);
        // Two lands, one holding Plant-1 and one empty, give the record's LandSaves.
        ES3.Save("LandManager", new Class_LandManagerSave
        {
            LandList = new List<LandSaveData>
            {
                new LandSaveData { x = 0, y = 0, isActive = true, item = new CardInfo { ID = "Plant-1" } },
                new LandSaveData { x = 1, y = 0, isActive = true },
            },
        }, path);
        ES3.Save("PendantManager", new Class_PendantManagerSave
        {
            allPendant = new List<PendantInfo> { new PendantInfo("Bell", "P-1", "", "All", 2, "", "", "") },
            RepeatNum = new Dictionary<string, int>(),
        }, path);
        // Bag, hand and discard cards, which the record lists in that order.
        ES3.Save("BagManager", new Class_BagManagerSave { BagCardInfos = new List<CardInfo> { new CardInfo { ID = "Plant-1" } } }, path);
        ES3.Save("CardManager", new Class_CardManagerSave
        {
            HandCards = new List<CardInfo> { new CardInfo { ID = "Plant-2" } },
            DiscardCards = new List<CardInfo> { new CardInfo { ID = "Plant-2" }, new CardInfo { ID = "Plant-3" } },
        }, path);
    }

    /// <summary>Scene_End's summary page: six entries, the income, rank, score and unlock panels, and with needExp
    /// the experience bar, whose level table (read from AnimalUnlock.json by LoadData, which Decrypt refuses) is the
    /// list the page keeps as serialized. The panels wake first, the page last.</summary>
    private static Summary SummaryScene(bool needExp)
    {
        // Summary_Main is built inactive so every reference is set before it wakes; SetActive at
        // the end starts it.
        var main = Inactive<Summary_Main>("Summary_Main");
        main.GO_BeginEffect = Hidden("GO_BeginEffect");
        main.TMP_BeginEffect = Add<TextMeshProUGUI>("TMP_BeginEffect");
        main.Logo = new GameObject("Logo", typeof(RectTransform)).transform;
        main.Rect_Main = new GameObject("Rect_Main", typeof(RectTransform)).GetComponent<RectTransform>();
        main.Btn_Confirm = Hidden("Btn_Confirm").transform;
        main.SFX_NumberScroll = Add<StudioEventEmitter>();
        main.CanvasGroup = Add<CanvasGroup>();
        main.PlotPage = Hidden("PlotPage");
        // Short intervals and durations keep the whole sequence within the seconds the tests wait.
        main.Interval_Entry = main.Interval_Income = main.Interval_Rank = main.Interval_Score = main.Interval_AfterScore = 0.1f;
        main.Duration_MainUp = main.Duration_MainLeft = 0.2f;

        // Six entries, each reading the Summary table entry of the same name.
        string[] entries = { "PassedYear", "GameTime", "PassedDisaster", "PassedBoss", "EndlessPassedYear", "Income" };
        main.Summary_Entries = entries.Select(name =>
        {
            var entry = Add<Summary_Entry>("Entry_" + name);
            entry.LocalizedFormatContent = new LocalizedString("Summary", name);
            entry.Text_Reveal = Reveal();
            // The entry's text is the reveal's own text component.
            entry.TMP = entry.Text_Reveal.TMP as TextMeshProUGUI;
            entry.TMP_Score = Add<TextMeshProUGUI>();
            entry.GO_Score = Hidden("GO_Score");
            entry.OriginScale = Vector3.one;
            entry.Duration_FrameOut = 0.1f;
            return entry;
        }).ToList();

        var income = main.Summary_Income = Add<Summary_Income>();
        income.Frame = Rect("Frame");
        income.KPIRect = Rect("KPIRect");
        income.ProfitRect = Rect("ProfitRect");
        income.Text_KPILeft = Hidden("KPILeft");
        income.Text_KPIRight = Hidden("KPIRight");
        income.Text_ProfitLeft = Hidden("ProfitLeft");
        income.Text_ProfitRight = Hidden("ProfitRight");
        income.TMP_KPILeft = Add<TextMeshProUGUI>();
        income.TMP_KPIRight = Add<TextMeshProUGUI>();
        income.TMP_ProfitLeft = Add<TextMeshProUGUI>();
        income.TMP_ProfitRight = Add<TextMeshProUGUI>();
        // 600 is the full bar width the KPI bar is checked against.
        income.TotalRectWidth = 600f;
        income.LocalizedKPIFormat = new LocalizedString("Summary", "KPI");
        income.LocalizedProfitFormat = new LocalizedString("Summary", "Profit");
        income.Duration_Frame = income.Duration_Slider = income.Duration_Text = 0.1f;

        var rank = main.Summary_Rank = Add<Summary_Rank>();
        rank.Frame = Rect("Frame");
        rank.Title = Rect("Title");
        // Three rank slots for cards and three for pendants.
        rank.CardRanks = Enumerable.Range(0, 3).Select(i => RankUnit(true)).ToList();
        rank.PendantRanks = Enumerable.Range(0, 3).Select(i => RankUnit(false)).ToList();
        rank.Duration_Frame = rank.Duration_Title = rank.Delay_RankUnitInterval = 0.05f;

        var score = main.Summary_Score = Add<Summary_Score>();
        // 500 points per star and per job step, used in the worked 2435 numbers.
        score.StarPerScore = 500;
        score.JobIntervalScore = 500;
        score.TMP_Star = Add<TextMeshProUGUI>("TMP_Star");
        score.TMP_Score = Add<TextMeshProUGUI>("TMP_Score");
        score.TMP_Job = Add<TextMeshProUGUI>("TMP_Job");
        score.Reveal_Job = Reveal();
        score.Frame = Rect("Frame");
        score.Title = Rect("Title");
        // Template for the star texts that are counted inside StarContainer.
        score.StarTextPrefab = Hidden("Star");
        score.StarContainer = Rect("Stars");
        score.StarCurve = new AnimationCurve();
        score.Duration_Star = score.Duration_Frame = score.Duration_Title = score.Duration_ScoreUp = score.Duration_PerStar = 0.1f;

        // The unlock panel is activated before the main page, so it has woken by the time the page
        // uses it.
        var unlock = Inactive<Summary_Unlock>("Summary_Unlock");
        unlock.Prefab = UnlockUnitPrefab();
        unlock.Parent = Rect("Unlocks");
        // One prefix per unlock type in this order, with five matching colors.
        unlock.LocalStr_UnlockTypePrefix = new[] { "Card", "Pendant", "Skin", "BeginEffect", "Character" }
            .Select(type => new LocalizedString("Summary", "Unlock-" + type)).ToList();
        unlock.Colors = Enumerable.Repeat(Color.white, 5).ToList();
        unlock.Frame = Rect("Frame");
        unlock.Title = Rect("Title");
        unlock.Duration_Frame = unlock.Duration_Title = unlock.Delay_RankUnitInterval = 0.05f;
        unlock.gameObject.SetActive(true);
        main.Summary_Unlock = unlock;

        Summary_Exp exp = null;
        main.needExp = needExp;
        if (needExp)
        {
            // The bar points at the same unlock panel, so each level it reaches adds rows there.
            exp = Inactive<Summary_Exp>("Exp");
            exp.Unlock = unlock;
            exp.Slider_Exp = Add<Slider>("Slider_Exp");
            exp.TMP_Exp = Add<TextMeshProUGUI>("TMP_Exp");
            exp.DurationVerHundred = 0.05f;
            exp.Duration_ShowSelf = exp.Duration_ShowSlider = 0.1f;
            // Thresholds of 1000 to level 1 with card Plant-9, 3000 to level 2 with pendant P-7,
            // and 5000 to level 3.
            exp.UnlockLevelData = new List<Class_UnlockLevel>
            {
                Level(1, 1000, card: "Plant-9"),
                Level(2, 3000, pendant: "P-7"),
                Level(3, 5000),
            };
            exp.gameObject.SetActive(true);
            main.Exp = exp.gameObject;
            main.Summary_Exp = exp;
            // One panel, moved to y 200 when the bar is shown.
            main.List_RectNeedUp = new List<RectTransform> { Rect("Panels") };
            main.List_GoalPosY = new List<float> { 200f };
        }
        // The page is turned on last, after every panel and the bar are active.
        main.gameObject.SetActive(true);
        return new Summary { Main = main, Exp = exp };
    }

    private static Display_UIText_Reveal Reveal()
    {
        // A reveal with its own text component and a 0.1 second duration.
        var reveal = Add<Display_UIText_Reveal>("Reveal");
        reveal.TMP = reveal.gameObject.AddComponent<TextMeshProUGUI>();
        reveal.Duration = 0.1f;
        return reveal;
    }

    private static Summary_RankUnit RankUnit(bool isCard)
    {
        // Named by kind; isCard picks card or pendant income for the row.
        var unit = Add<Summary_RankUnit>(isCard ? "CardRank" : "PendantRank");
        unit.isCard = isCard;
        unit.TMP_Name = Add<TextMeshProUGUI>();
        unit.TMP_Money = Add<TextMeshProUGUI>();
        unit.Text_Reveal = Reveal();
        unit.Duration_FrameOut = 0.05f;
        return unit;
    }

    private static Summary_UnlockUnit UnlockUnitPrefab()
    {
        // A root object made inactive, so by Unity's rules its components do not wake while it
        // serves as a template; the children come from Under.
        var go = new GameObject("Summary_UnlockUnit", typeof(RectTransform));
        go.SetActive(false);
        var unit = go.AddComponent<Summary_UnlockUnit>();
        unit.TMP_Content = Under<TextMeshProUGUI>(go, "TMP_Content");
        unit.Frame = Under<Image>(go, "Frame");
        unit.Header = Under<Image>(go, "Header");
        unit.PopUp = go.AddComponent<Disp_Appear_Pop>();
        unit.VFX_Firework = Under<ParticleSystem>(go, "VFX_Firework");
        // The fireworks' transform also serves as Rect_VFX.
        unit.Rect_VFX = unit.VFX_Firework.transform;
        return unit;
    }

    /// <summary>
    /// A null card or pendant gives an empty list, never a null list.
    /// </summary>
    private static Class_UnlockLevel Level(int level, int nextLevelExp, string card = null, string pendant = null) => new Class_UnlockLevel
    {
        Level = level,
        NextLevelExp = nextLevelExp,
        UnlockCardID = card == null ? new List<string>() : new List<string> { card },
        UnlockPendantID = pendant == null ? new List<string>() : new List<string> { pendant },
    };

    /// <summary>
    /// Children of Parent in sibling order, each read as a Summary_UnlockUnit; GetComponent gives
    /// null for a child without one.
    /// </summary>
    private static IEnumerable<Summary_UnlockUnit> Units(Summary summary) =>
        Enumerable.Range(0, summary.Main.Summary_Unlock.Parent.childCount)
            .Select(i => summary.Main.Summary_Unlock.Parent.GetChild(i).GetComponent<Summary_UnlockUnit>());

    /// <summary>
    /// The row texts in sibling order, as the unlock asserts expect them.
    /// </summary>
    private static string[] UnlockTexts(Summary summary) => Units(summary).Select(u => u.TMP_Content.text).ToArray();

    // ----- Scene_Begin, as the host builds it -----

    /// <summary>Slot 1 made on an earlier run and chosen (optionally with its saved settings), then Scene_Begin
    /// loaded and run until the logo has shown the menu buttons. beforeStart sees the scene once it is built, before
    /// any Start has run.</summary>
    private static SceneBegin Menu(Class_Setting settings = null, Action<SceneBegin> beforeStart = null)
    {
        // Slot 1 gets an Info, and settings only when given; ArchiveIndex 1 in GameSave.rc makes
        // slot 1 the chosen slot.
        ES3.Save("Info", new ArchiveInfo { Name = "Farm" }, "Archive1.rc");
        if (settings != null) ES3.Save("SettingInfo", settings, "Archive1.rc");
        ES3.Save("ArchiveIndex", 1, "GameSave.rc");
        return BootMenu(beforeStart);
    }

    private static SceneBegin BootMenu(Action<SceneBegin> beforeStart = null)
    {
        // The scene's Awakes run on the first frame and beforeStart runs after them; three seconds
        // then run Start and the logo.
        SceneBegin.Register();
        SceneManager.LoadScene(SceneBegin.Name);
        EngineLoop.Frame();
        beforeStart?.Invoke(SceneBegin.Current);
        Seconds(3f);
        return SceneBegin.Current;
    }

    // ----- other scene objects -----

    /// <summary>Steam as Scene_Begin starts it: on, and running from its Start on.</summary>
    private static void Steam()
    {
        // AchivementManager comes before SteamIntegration; NeedSteam is set while inactive, and
        // one frame runs Start.
        Add<AchivementManager>();
        var steam = Inactive<SteamIntegration>("SteamIntegration");
        steam.NeedSteam = true;
        steam.gameObject.SetActive(true);
        EngineLoop.Frame();
    }

    /// <summary>A page's music player, enabled as the page opens.</summary>
    private static BGM_Player Music(string name, string eventPath)
    {
        // Inactive so the event reference is set before enabling asks the manager for the track.
        var player = Inactive<BGM_Player>(name);
        player.eventReference = EventReference.Find(eventPath);
        player.gameObject.SetActive(true);
        return player;
    }

    private static TextMeshProUGUI Line(string text)
    {
        // A root text object holding its line, which the intro empties on enable and types again.
        var line = new GameObject("TMP_NewGameText", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        line.text = text;
        return line;
    }

    /// <summary>A left click: pressed on one frame, released on the next.</summary>
    private static void Click()
    {
        // Button 0 is the left button; each click spans two frames, so two calls make a double
        // click over four frames.
        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
    }

    /// <summary>A private field of a game class that nothing outside it reads (the music manager's tracks).</summary>
    private static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

    /// <summary>
    /// A bare root object with a RectTransform, used for frames, titles and containers.
    /// </summary>
    private static RectTransform Rect(string name) => new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
}
