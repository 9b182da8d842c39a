/*
 * Drives Scene_Begin's save slots through the menu's own components and checks the files that ES3
 * leaves behind. Boot creates the singletons that outlive scene reloads, registers BuildMenu as
 * the scene's builder and returns the slot page after one frame. SaveSlot and SaveRun write slot
 * files the way the game does, so a test can start from a known archive. Any test that reloads the
 * scene must look up the ArchivePage again, because the old one belongs to the scene that was just
 * unloaded. EngineLoop.Reset stands for closing and restarting the game: a second Boot then reads
 * the files back in.
 */
using System.Collections.Generic;
using System.IO;
using Common.DextTools;
using TMPro;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The save slots of Scene_Begin (jobs M2, M3, M4 and the slot parts of R2): ArchivePage and its Archives find,
/// create, choose, rename and delete slots, fall back to the .bak copy, and the menu buttons start or continue a run
/// from the chosen slot; InputManager keeps its key bindings in the slot.
/// </summary>
public class SaveSlotTests : GameTest
{
    // SaveManager.GameSaveStr as the scene sets it.
    private const string GameSave = "GameSave.rc";

    /// <summary>
    /// With no slot files, the page opens in first-run state: slot page shown, upper mask on, no
    /// back button. A new slot then becomes the chosen one in GameSave.rc.
    /// </summary>
    [Fact]
    public void FirstRun_NewSlot_IsSavedChosenAndReadBackWhenTheMenuReloads()
    {
        ArchivePage page = Boot();
        Assert.True(page.GO_ArchivePage.activeSelf);
        Assert.True(page.BlackUpperMask.activeSelf);
        Assert.False(page.ArchivePage_BackBtn.activeSelf);
        Assert.Equal("Empty slot", page.Archives[1].Input_Name.text);

        page.Archives[1].Btn_New.GetComponent<Button>().onClick.Invoke();
        Assert.True(page.Page_NewArchiveName.activeSelf);
        // The name box is prefilled with "P" followed by the slot's number, so Archives[1] (slot
        // 2) offers "P2".
        Assert.Equal("P2", page.Input_NewArchiveName.text);
        page.Input_NewArchiveName.text = "Farm";
        page.isUploadData.isOn = true;
        page.GetNewArchiveName();
        EngineLoop.Frame(); // Scene_Begin loads again and its new ArchivePage reads the files

        // The reload replaced the page, so the reference from before the frame now points to the
        // old scene's object.
        page = Object.FindObjectOfType<ArchivePage>();
        Assert.Equal(2, SaveManager._instance.NowChosenArchiveIndex);
        Assert.Equal(2, ES3.Load<int>("ArchiveIndex", GameSave));
        Assert.Equal("Farm", page.TMP_ArchiveName.text);
        Assert.Equal("Farm", page.Archives[1].Input_Name.text);
        // The upload toggle was on, so the saved info carries canUploadData, and a new slot still
        // needs its guide.
        Assert.True(page.Archives[1].Info.NeedGuide && page.Archives[1].Info.canUploadData);
        Assert.False(page.Archives[0].hasInfo || page.Archives[2].hasInfo);
        Assert.False(page.BlackUpperMask.activeSelf);
        Assert.True(page.Mask.activeSelf && page.Logo.activeSelf);
        // Creating the slot also saves the settings into Archive2.rc, and agreeing to upload
        // starts analytics collection.
        Assert.True(ES3.KeyExists("SettingInfo", "Archive2.rc"));
        Assert.True(AnalyticsService.IsCollecting);
    }

    /// <summary>
    /// Archives is zero-based while slot Index starts at 1, so Archives[0] is the chosen slot 1 and
    /// Archives[1] is slot 2.
    /// </summary>
    [Fact]
    public void ClickingAnotherSlot_ChoosesItAndReloads_ClickingTheChosenOneDoesNothing()
    {
        SaveSlot(1, "Farm");
        SaveSlot(2, "Orchard");
        ES3.Save("ArchiveIndex", 1, GameSave);
        ArchivePage page = Boot();
        Assert.Equal(1, SaveManager._instance.NowChosenArchiveIndex);
        Assert.Equal("Farm", page.TMP_ArchiveName.text);

        page.Archives[0].OnPointerClick(new PointerEventData(EventSystem.current));
        EngineLoop.Frame();
        // The same ArchivePage instance means no reload happened when the chosen slot was clicked.
        Assert.Same(page, Object.FindObjectOfType<ArchivePage>());

        page.Archives[1].OnPointerClick(new PointerEventData(EventSystem.current));
        EngineLoop.Frame();
        page = Object.FindObjectOfType<ArchivePage>();
        Assert.Equal(2, SaveManager._instance.NowChosenArchiveIndex);
        Assert.Equal("Orchard", page.TMP_ArchiveName.text);
        // Switching slots reloads the menu, and the newly chosen slot's file gains a LoadTimes
        // key.
        Assert.True(ES3.KeyExists("LoadTimes", "Archive2.rc"));
    }

    [Fact]
    public void RenamingASlot_SavesTheNameAndDropsItsBackup_DeletingItRemovesItsFilesAndRecords()
    {
        SaveSlot(1, "Farm");
        ES3.Save("ArchiveIndex", 1, GameSave);
        ArchivePage page = Boot();
        // The backup is taken while the slot still holds "Farm", so the .bak check below reads the
        // old name.
        SaveManager._instance.BackupArchive();
        SaveManager._instance.AddGameRecord(new Class_GameRecord { Score = 10 });
        SaveManager._instance.AddGameRecord(new Class_GameRecord { Score = 20 });
        Assert.Equal(new[] { 10, 20 }, ES3.Load<List<Class_GameRecord>>("GameRecords", "Record1.rc").ConvertAll(r => r.Score));
        Assert.Equal("Farm", ES3.Load<ArchiveInfo>("Info", "Archive1.rc.bak").Name);

        Archive slot = page.Archives[0];
        // Setting text raises onValueChanged, which BuildMenu wired to OnInputValueChange, so this
        // behaves like typing. The rename saves at once and removes the now outdated .bak.
        slot.Input_Name.text = "Meadow"; // the player types in the slot's name field
        Assert.Equal("Meadow", ES3.Load<ArchiveInfo>("Info", "Archive1.rc").Name);
        Assert.Equal("Meadow", page.TMP_ArchiveName.text);
        Assert.False(ES3.FileExists("Archive1.rc.bak"));

        // Deleting takes two steps: TryDelete only opens the confirm page, and ConfirmDelete
        // removes the slot's Archive and Record files and resets the slot to its empty state.
        slot.TryDelete();
        Assert.True(page.Page_DeletePage.activeSelf);
        page.ConfirmDelete();
        Assert.False(ES3.FileExists("Archive1.rc"));
        Assert.False(ES3.FileExists("Record1.rc"));
        Assert.False(slot.hasInfo);
        Assert.True(slot.Btn_New.activeSelf);
        Assert.Equal("Empty slot", slot.Input_Name.text);
        Assert.False(page.Page_DeletePage.activeSelf);
    }

    [Fact]
    public void ADeletedSlot_ThatWasAutosaved_IsNotBackWhenTheMenuLoadsAgain()
    {
        SaveSlot(1, "Farm");
        ES3.Save("ArchiveIndex", 1, GameSave);
        ArchivePage page = Boot();
        // A .bak now exists, so the reload below would bring the slot back if deleting left the
        // backup in place.
        SaveManager._instance.BackupArchive(); // before an autosave

        page.Archives[0].TryDelete();
        page.ConfirmDelete();
        SceneManager.LoadScene("Scene_Begin");
        EngineLoop.Frame();

        page = Object.FindObjectOfType<ArchivePage>();
        Assert.False(page.Archives[0].hasInfo);
        Assert.False(ES3.FileExists("Archive1.rc.bak"));
        // With no slot left, the page opens in first-run state again.
        Assert.True(page.GO_ArchivePage.activeSelf && page.BlackUpperMask.activeSelf);
    }

    [Fact]
    public void ABrokenSlot_IsRestoredFromTheBackupThatTheLastGoodSaveLeft()
    {
        SaveSlot(1, "Farm");
        ES3.Save("ArchiveIndex", 1, GameSave);
        var save = new GameObject("SaveManager").AddComponent<SaveManager>();
        save.NowChosenArchiveIndex = 1;
        save.BackupArchive(); // before an autosave
        // The JSON is cut off mid-object, as an interrupted write would leave it, so ES3 cannot
        // parse the main file.
        File.WriteAllText(Path.Combine(SaveDir, "Archive1.rc"), "{ \"Info\": "); // the autosave broke off
        // Backing up a file that cannot be read must keep the earlier .bak. The assertion that
        // follows checks that the good copy survived.
        save.BackupArchive(); // the next autosave must not back up the broken file
        Assert.Equal("Farm", ES3.Load<ArchiveInfo>("Info", "Archive1.rc.bak").Name);
        EngineLoop.Reset(); // the game is closed and started again

        // On the restart, the page finds Archive1.rc unreadable and copies the .bak back over it,
        // then shows the "Save damaged" warning popup.
        ArchivePage page = Boot();
        Assert.Equal("Farm", page.Archives[0].Info.Name);
        Assert.Equal("Farm", page.TMP_ArchiveName.text);
        Assert.Equal("Farm", ES3.Load<ArchiveInfo>("Info", "Archive1.rc").Name);
        Assert.True(NotificationPopupManager.instance.Popup.activeSelf);
        Assert.Equal("Warning", NotificationPopupManager.instance.TMP_Title.text);
        Assert.Equal("Save damaged", NotificationPopupManager.instance.TMP_Content.text);
    }

    [Fact]
    public void TheChosenSlotDeleted_WhileAnotherHoldsData_TheMenuOpensOnTheOtherAfterARestart()
    {
        SaveSlot(1, "Farm");
        SaveSlot(2, "Orchard");
        ES3.Save("ArchiveIndex", 1, GameSave);
        ArchivePage page = Boot();
        page.Archives[0].TryDelete();
        page.ConfirmDelete();
        // The deleted slot was the one recorded in ArchiveIndex, so the next start must choose
        // another slot that holds data.
        EngineLoop.Reset(); // the game is closed and started again

        page = Boot();
        Assert.Equal(2, SaveManager._instance.NowChosenArchiveIndex);
        Assert.Equal("Orchard", page.TMP_ArchiveName.text);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void ASlotFileWithoutItsInfoKey_ShowsTheSlotEmptyWithATip_AndTheMenuStartsAsAFirstRun()
    {
        // The file exists and parses but has no Info key, so the slot counts as empty and not as
        // restorable.
        ES3.Save("StarCount", 3, "Archive1.rc");
        ES3.Save("ArchiveIndex", 1, GameSave);

        ArchivePage page = Boot();
        Assert.Throws<KeyNotFoundException>(() => ES3.Load<ArchiveInfo>("Info", "Archive1.rc"));
        Assert.False(page.Archives[0].hasInfo);
        Assert.Equal("Empty slot", page.Archives[0].Input_Name.text);
        Assert.Equal("Save damaged", NotificationPopupManager.instance.TMP_Content.text);
        Assert.True(page.BlackUpperMask.activeSelf);
        // Index 0 means that no slot is chosen, which is why the menu behaves as on a first run.
        Assert.Equal(0, SaveManager._instance.NowChosenArchiveIndex);
    }

    [Fact]
    public void NewGame_OverASave_AsksThenAddsThePlayTimeAndWipesTheRunKeys()
    {
        // Example: TotalGameTime 100 plus the run's ThisGameTime 50 gives the 150 that is expected
        // after overwriting.
        string path = SaveSlot(1, "Farm", totalTime: 100f);
        SaveRun(path);
        ES3.Save("ThisGameTime", 50f, path);
        // StarCount is not a run key, so it must survive the wipe. It shows that only the run's
        // own keys are removed.
        ES3.Save("StarCount", 3, path);
        ES3.Save("ArchiveIndex", 1, GameSave);
        Boot();

        var button = new GameObject("UI_Btn_NewGame", typeof(RectTransform), typeof(Button)).AddComponent<UI_Btn_NewGame>();
        button.RectTransform = button.GetComponent<RectTransform>();
        button.HasSavePos = new Vector2(0, -100);
        button.NoSavePos = new Vector2(0, -50);
        button.Page_Character = Hidden("Page_Character");
        button.ObjectEmitter = new GameObject("ObjectEmitter");
        button.UI_Btn_Continue = new GameObject("UI_Btn_Continue");
        button.OverwriteTip = Hidden("OverwriteTip");
        button.OverwriteTip_Yes = Add<Button>("Yes");
        // This frame runs the button's Start. A run is saved, so the button sits at HasSavePos.
        EngineLoop.Frame();
        Assert.Equal(button.HasSavePos, button.RectTransform.anchoredPosition);

        button.GetComponent<Button>().onClick.Invoke();
        Assert.True(button.OverwriteTip.activeSelf);
        Assert.True(ES3.KeyExists("GameFlowManager", path));
        // The first click only shows the overwrite tip and keeps the save. The wipe happens only
        // on Yes.
        button.OverwriteTip_Yes.onClick.Invoke();

        foreach (string key in new[] { "GameFlowManager", "BagManager", "PendantManager", "CardManager" })
            Assert.False(ES3.KeyExists(key, path), key);
        Assert.Equal(150f, ES3.Load<ArchiveInfo>("Info", path).TotalGameTime);
        Assert.Equal(3, ES3.Load<int>("StarCount", path));
        Assert.False(SaveManager._instance.IsHasSave());
        Assert.False(SaveManager._instance.NeedLoad);
        Assert.True(button.Page_Character.activeSelf);
        Assert.False(button.ObjectEmitter.activeSelf || button.OverwriteTip.activeSelf || button.UI_Btn_Continue.activeSelf);
        // Once the run keys are gone, IsHasSave is false, so Continue hides and the button moves
        // to NoSavePos.
        Assert.Equal(button.NoSavePos, button.RectTransform.anchoredPosition);
    }

    [Fact]
    public void Continue_ReadsTheSavedCharacterAndLoadsTheGameScene()
    {
        string path = SaveSlot(1, "Farm");
        SaveRun(path);
        ES3.Save("CharacterIndex", 2, path);
        ES3.Save("NowLanguage", 0, path);
        ES3.Save("ArchiveIndex", 1, GameSave);
        Boot();
        // GenreStr holds three entries, so the saved CharacterIndex 2 falls within its range.
        GameManager.instance.GenreStr = new[] { "StrongGrow", "Blood", "Animal" };

        var loaderObject = Hidden("SceneLoader");
        var loader = loaderObject.AddComponent<SceneLoader>();
        loader.Progress = Add<Slider>("Progress");
        loader.Chicken = new GameObject("Chicken", typeof(RectTransform), typeof(Animator)).GetComponent<RectTransform>();
        loader.LearnTip = Hidden("LearnTip");
        loader.Btn_NoLearn = Add<Button>("Btn_NoLearn");
        loader.GO_NewGameText = Hidden("NewGameText");
        loader.GO_LoadText = Hidden("LoadText");
        loader.SkinDisplay = Add<SkinDisplay>();
        loader.sceneName = "Scene_Game";
        loader.Speed = 1f;
        loader.FinishDelay = 0.2f;
        var button = new GameObject("UI_Btn_Continue", typeof(Button)).AddComponent<UI_Btn_Continue>();
        button.ObjectEmitter = new GameObject("ObjectEmitter");
        button.StartGame = loader;
        button.GO_BtnEndEndless = Hidden("BtnEndEndless");
        button.GO_LanguageTip = Hidden("LanguageTip");
        button.TMP_LanguageTip = Add<TextMeshProUGUI>();
        EngineLoop.Frame();
        Assert.True(button.gameObject.activeSelf);

        button.GetComponent<Button>().onClick.Invoke();
        Assert.True(SaveManager._instance.NeedLoad);
        // The loader takes its character from the slot's CharacterIndex key and shows the "load"
        // text, not the "new game" text.
        Assert.Equal(2, loader.CharacterIndex);
        Assert.True(loader.GO_LoadText.activeSelf);
        Assert.False(button.GO_LanguageTip.activeSelf || button.ObjectEmitter.activeSelf);

        // The loader's progress at Speed 1, plus its FinishDelay, must finish before it switches
        // the active scene.
        Seconds(2f);
        Assert.Equal("Scene_Game", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void KeyRebind_IsSavedInTheChosenSlotAndLoadedWhenTheGameStartsAgain_AConflictingKeyIsRefused()
    {
        SaveSlot(1, "Farm");
        ES3.Save("ArchiveIndex", 1, GameSave);
        Boot();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        InputManager input = InputManager.Instance;
        string shown = null;
        // The callback receives the new key's display string, which is why it reads "E" once the
        // rebind completes.
        input.StartRebind("EndRound", key => shown = key); // KeybindingUI's button
        // This completes the pending rebind as if the player had pressed E. The rebinds are then
        // written under input_rebinds in the chosen slot.
        InputActionRebindingExtensions.RebindingOperation.Pending.Complete("<Keyboard>/e");
        Assert.Equal("E", shown);
        Assert.False(input.BlackBG.activeSelf);
        Assert.True(ES3.KeyExists("input_rebinds", "Archive1.rc"));

        input.StartRebind("AllPlay");
        // E is already bound to EndRound, so this rebind is refused: the conflict panel shows and
        // AllPlay keeps A.
        InputActionRebindingExtensions.RebindingOperation.Pending.Complete("<Keyboard>/e");
        Assert.True(input.GO_Conflict.activeSelf);
        Assert.Equal("A", input.GetBindingDisplay("AllPlay"));

        EngineLoop.Reset(); // the game is closed and started again
        Boot();
        // After the restart, InputManager reads input_rebinds from Archive1.rc, so EndRound comes
        // back as E.
        Assert.Equal("E", InputManager.Instance.GetBindingDisplay("EndRound"));
        Assert.Equal("A", InputManager.Instance.GetBindingDisplay("AllPlay"));
    }

    // ----- the scene, as Scene_Begin holds it -----

    /// <summary>Starts the game: Scene_Begin's singletons (they outlive every reload), then the scene's own objects,
    /// and one frame so that their Start runs. Returns the slot page.</summary>
    private static ArchivePage Boot()
    {
        // The page's LocalizedStrings look up these entries, which gives the popup and empty slots
        // readable text to assert on.
        LocalizationSettings.SetEntry("zh-CN", "UI", "Empty", "Empty slot");
        LocalizationSettings.SetEntry("zh-CN", "UI", "ArchiveBroke", "Save damaged");
        LocalizationSettings.SetEntry("zh-CN", "UI", "BackupBroke", "Backup damaged");

        // GameSaveStr must match the GameSave constant, or ArchiveIndex would be read from a
        // different file than the tests write.
        new GameObject("SaveManager").AddComponent<SaveManager>().GameSaveStr = GameSave;
        GameScene.Game(g =>
        {
            g.versionText = Under<TextMeshProUGUI>(g, "Version");
            g.aspectRatioController = g.gameObject.AddComponent<AspectRatioController>();
        });
        Make<InputManager>(i =>
        {
            i.BlackBG = HiddenUnder(i, "BlackBG");
            i.GO_Conflict = HiddenUnder(i, "Conflict");
        });
        Add<AnalyticsIntergration>();
        Add<AddressableAssetManager>();
        var popup = Add<NotificationPopupManager>();
        popup.Popup = HiddenUnder(popup, "Popup");
        popup.TMP_Title = Under<TextMeshProUGUI>(popup, "Title");
        popup.TMP_Content = Under<TextMeshProUGUI>(popup, "Content");

        // Each LoadScene("Scene_Begin") calls BuildMenu again, so every reload gets fresh page
        // objects while the singletons above stay.
        SceneManager.Register("Scene_Begin", BuildMenu);
        SceneManager.LoadScene("Scene_Begin");
        // One frame lets Start run on the page, which reads the slot files and sets the chosen
        // index.
        EngineLoop.Frame();
        return Object.FindObjectOfType<ArchivePage>();
    }

    /// <summary>Scene_Begin's slot page with three slots and the settings page (closed), references set as in the
    /// scene; each slot's name field calls the slot's OnInputValueChange and its new-slot button HandleNewArchive.</summary>
    private static void BuildMenu()
    {
        // The settings page is built before the ArchivePage so that its reference can be assigned.
        var settings = GameScene.SettingPage();

        var page = Add<ArchivePage>();
        page.GO_ArchivePage = Hidden("GO_ArchivePage");
        page.ArchivePage_BackBtn = Hidden("BackBtn");
        page.BlackUpperMask = Hidden("BlackUpperMask");
        page.Mask = Hidden("Mask");
        page.Logo = Hidden("Logo");
        page.Emitter = Hidden("Emitter");
        page.SettingPage = settings;
        page.LocalStr_ArchiveBroke = new LocalizedString("UI", "ArchiveBroke");
        page.LocalStr_BackupBroke = new LocalizedString("UI", "BackupBroke");
        page.TMP_ArchiveName = Add<TextMeshProUGUI>("ArchiveName");
        page.TMP_GameVersion = Add<TextMeshProUGUI>("GameVersion");
        page.Page_DeletePage = Hidden("DeletePage");
        page.Page_NewArchiveName = Hidden("NewArchiveName");
        page.Input_NewArchiveName = Add<TMP_InputField>();
        page.isUploadData = Add<Toggle>();
        // Slots are numbered 1 to 3 to match the Archive<i>.rc and Record<i>.rc file names. They
        // sit in Archives at positions 0 to 2.
        for (int i = 1; i <= 3; i++)
        {
            var slot = Add<Archive>("Archive" + i);
            slot.Index = i;
            slot.ArchivePage = page;
            slot.Input_Name = Add<TMP_InputField>();
            // Without this listener, setting Input_Name.text would not save the rename.
            slot.Input_Name.onValueChanged.AddListener(slot.OnInputValueChange);
            slot.TMP_Time = Add<TextMeshProUGUI>();
            slot.Btns_EditAndDelete = new GameObject("EditAndDelete");
            slot.Btn_New = new GameObject("Btn_New", typeof(Button));
            slot.Btn_New.GetComponent<Button>().onClick.AddListener(slot.HandleNewArchive);
            page.Archives.Add(slot);
        }
    }

    /// <summary>An inactive child object of a singleton (so it lives as long as the singleton does).</summary>
    private static GameObject HiddenUnder(Component parent, string name)
    {
        // A child of the singleton lives as long as its parent, so references such as BlackBG stay
        // valid across scene reloads.
        GameObject go = Hidden(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    // ----- save files as the game writes them -----

    /// <summary>A slot as Archive.NewArchive saves it; returns its file.</summary>
    private static string SaveSlot(int index, string name, float totalTime = 0f)
    {
        // The bare file name matches the paths that the tests pass to ES3.
        string path = "Archive" + index + ".rc";
        ES3.Save("Info", new ArchiveInfo { Name = name, TotalGameTime = totalTime }, path);
        return path;
    }

    /// <summary>The keys of a run in progress, as the autosave leaves them.</summary>
    private static void SaveRun(string path)
    {
        // These are the keys that IsHasSave and the new-game wipe act on. Version is written with
        // them, as the autosave does.
        ES3.Save("GameFlowManager", new Class_GameFlowManagerSave(), path);
        ES3.Save("BagManager", new Class_BagManagerSave(), path);
        ES3.Save("PendantManager", new Class_PendantManagerSave(), path);
        ES3.Save("CardManager", new Class_CardManagerSave(), path);
        ES3.Save("Version", Application.version, path);
    }
}
