// The scene Scene_Begin, the first one Unity loads: its boot objects, with the inspector references that their code
// reads set to plain stand-in objects and the button events wired as the inspector would. Scenes are not written
// here; this is the scene's wiring and no game logic. Loading "Scene_Begin" (at start and on every way back to the
// menu) builds it again; the singletons kept with DontDestroyOnLoad destroy their new copies, as in Unity.
using System.Collections.Generic;
using Common.DextTools;
using FMODUnity;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public sealed class SceneBegin
{
    public const string Name = "Scene_Begin";

    // The characters (genres) in the order of their index: GameManager.GenreStr, DataManager.CharacterNames and the
    // per-character keys of Display_Difficulty ("Difficulty-StrongGrow", ...) agree on it.
    static readonly string[] Genres = { "StrongGrow", "Animal", "Blood" };

    /// <summary>The scene built last: the one on screen once Scene_Begin has loaded.</summary>
    public static SceneBegin Current { get; private set; }

    // Objects of the scene (the DontDestroyOnLoad singletons are reached through their own instance fields).
    public DataManager DataManager;
    public ArchivePage ArchivePage;
    public SettingPage SettingPage;
    public Ani_BeginLogo Logo;
    public UI_Btn_NewGame NewGame;
    public UI_Btn_Continue Continue;
    public UI_ShowStarCount StarCount;
    public BeginEffectDisplay BeginEffectDisplay;
    public SkinDisplay SkinDisplay;
    public SceneLoader SceneLoader;
    // Page_Character: the first commit's displays of it (see README, "Start").
    public GameObject PageCharacter;
    public Display_Difficulty Difficulty;
    public Button[] Btn_Characters;
    public Button Btn_ConfirmCharacter;
    // The archive page's buttons that are not reached through a component's field.
    public Button Btn_ConfirmNewArchiveName;
    public Button Btn_ConfirmDelete;

    readonly List<KeyValuePair<GameObject, bool>> roots = new List<KeyValuePair<GameObject, bool>>();
    bool firstSlotAsked;

    /// <summary>Makes loading "Scene_Begin" build this scene.</summary>
    public static void Register() => SceneManager.Register(Name, () => Build());

    /// <summary>Creates the scene's objects in the active scene. Every root is made inactive, filled, then
    /// activated in order, so Awake finds its inspector values set, as in Unity; GameManager comes first, since
    /// DataManager.Awake reads GameManager.instance.</summary>
    public static SceneBegin Build()
    {
        var scene = new SceneBegin();
        scene.Create();
        Current = scene;
        return scene;
    }

    /// <summary>True while the first-run page is up: no save slot yet, the archive page open.</summary>
    public bool IsFirstRun => ArchivePage != null && ArchivePage.GO_ArchivePage.activeSelf && !ArchivePage.CheckHasArchive();

    /// <summary>The player's part on a first run: the first slot's "new" button, then the name page's confirm with
    /// the name it offers. The code then saves the slot, chooses it and loads Scene_Begin again.</summary>
    public bool NewFirstSlot()
    {
        if (firstSlotAsked || !IsFirstRun) return false;
        firstSlotAsked = true;
        ArchivePage.Archives[0].Btn_New.GetComponent<Button>().onClick.Invoke();
        Btn_ConfirmNewArchiveName.onClick.Invoke();
        return true;
    }

    /// <summary>One line on the menu's state: version text, slots, logo animation, buttons, stars.</summary>
    public string Describe()
    {
        var slots = new List<string>();
        foreach (Archive archive in ArchivePage.Archives)
            slots.Add(archive.Index + ":" + (archive.Info != null ? archive.Info.Name : "empty"));
        Spine.TrackEntry track = Logo.skeletonAnimation.AnimationState.GetCurrent(0);
        return $"version \"{GameManager.instance.versionText.text}\", " +
               $"slots [{string.Join(", ", slots)}] chosen {SaveManager._instance.NowChosenArchiveIndex}, " +
               $"logo {(track != null ? track.Animation.Name : "not played")}, " +
               $"New Game {(NewGame.gameObject.activeSelf ? "shown" : "hidden")}, " +
               $"Continue {(Continue.gameObject.activeSelf ? "shown" : "hidden")}, stars \"{StarCount.TMP_StarCount.text}\"";
    }

    void Create()
    {
        // ---- Singletons kept across scenes -------------------------------------------------------------
        GameObject go = Root("GameManager");
        var gameManager = go.AddComponent<GameManager>();
        // BGMManager and the window's aspect controller live on the GameManager object, which keeps them.
        gameManager.BGMController = go.AddComponent<BGMManager>();
        gameManager.aspectRatioController = go.AddComponent<AspectRatioController>();
        gameManager.versionText = Text("TMP_Version", go.transform);
        gameManager.DifficultyName = "Difficulty";
        gameManager.GenreStr = Genres;
        gameManager.Difficulty = 1; // the entry Display_Difficulty opens on (NowIndex 1)

        go = Root("SaveManager");
        go.AddComponent<SaveManager>().GameSaveStr = "GameSave.rc";

        go = Root("InputManager");
        var input = go.AddComponent<InputManager>();
        input.BlackBG = UI("BlackBG", go.transform, false);
        input.GO_Conflict = UI("GO_Conflict", input.BlackBG.transform, false);

        go = Root("SteamIntegration");
        go.AddComponent<SteamIntegration>().NeedSteam = true;

        Root("AddressableAssetManager").AddComponent<AddressableAssetManager>();
        Root("AchivementManager").AddComponent<AchivementManager>(); // read by the game scene from here on
        Root("AnalyticsIntergration").AddComponent<AnalyticsIntergration>();
        go = Root("NotificationPopupManager");
        var popup = go.AddComponent<NotificationPopupManager>();
        popup.Popup = UI("Popup", go.transform, false);
        popup.TMP_Title = Text("TMP_Title", popup.Popup.transform);
        popup.TMP_Content = Text("TMP_Content", popup.Popup.transform);

        // ---- Data ------------------------------------------------------------------------------------------
        DataManager = Root("DataManager").AddComponent<DataManager>();
        DataManager.CharacterNames = new List<string>(Genres);
        DataManager.CommonName = "Common";
        DataManager.CardCollectionName = "CardCollection";
        DataManager.PendantCollectionName = "PendantCollection";
        DataManager.DisasterCollectionName = "DisasterCollection";
        DataManager.MapEventName = "MapEvent";
        DataManager.EntryName = "Entry";
        DataManager.FrogStateName = "FrogState";
        DataManager.KPIDataName = "KPIData";
        DataManager.LocalStr_Suffix_Disaster = new LocalizedString("UI", "Suffix_Disaster");

        GameObject prefabs = Root("Prefabs", false); // templates for Instantiate; never shown
        GameObject canvas = Root("Canvas");
        canvas.AddComponent<Canvas>();
        GameObject emitter = UI("Emitter", canvas.transform);

        // ---- Archive page and settings ---------------------------------------------------------------------
        SettingPage = CreateSettingPage(canvas.transform);
        CreateArchivePage(canvas.transform, emitter);

        // ---- Logo and menu buttons (shown by the logo) ------------------------------------------------------
        GameObject logoObject = UI("Logo", canvas.transform);
        ArchivePage.Logo = logoObject;
        Logo = logoObject.AddComponent<Ani_BeginLogo>();
        Logo.skeletonAnimation = logoObject.AddComponent<SkeletonGraphic>();
        Logo.skeletonAnimation.enabled = false; // PlayAnimation turns it on
        Logo.SFX_ShowUp = logoObject.AddComponent<StudioEventEmitter>();
        Logo.BeginDelay = 0.5f;
        Logo.BtnsDelay = 1.5f;

        SkinDisplay = UI("Page_BagSkin", canvas.transform, false).AddComponent<SkinDisplay>();
        // The skins that the code names: the default one, unlocked, and StarNight, which a passed run unlocks
        // (Summary_Main).
        foreach (string skin in new[] { SkinDisplay.DefaultSkinName, "StarNight" })
        {
            var bagSkin = new Class_BagSkin();
            bagSkin.Init(skin, skin, skin == SkinDisplay.DefaultSkinName ? 1 : 0, false, "", 0, "");
            SkinDisplay.BagSkins.Add(bagSkin);
        }
        SceneLoader = CreateSceneLoader(canvas.transform);

        go = UI("UI_Btn_NewGame", canvas.transform, false);
        go.AddComponent<Button>();
        NewGame = go.AddComponent<UI_Btn_NewGame>();
        NewGame.RectTransform = (RectTransform)go.transform;
        NewGame.HasSavePos = new Vector2(0, -160);
        NewGame.NoSavePos = new Vector2(0, -100);
        NewGame.ObjectEmitter = emitter;
        NewGame.OverwriteTip = UI("OverwriteTip", canvas.transform, false);
        NewGame.OverwriteTip_Yes = Btn("Btn_Yes", NewGame.OverwriteTip.transform, null);
        NewGame.Page_Character = CreatePageCharacter(canvas.transform, prefabs.transform);

        go = UI("UI_Btn_Continue", canvas.transform, false);
        go.AddComponent<Button>();
        Continue = go.AddComponent<UI_Btn_Continue>();
        Continue.ObjectEmitter = emitter;
        Continue.StartGame = SceneLoader;
        Continue.GO_BtnEndEndless = UI("GO_BtnEndEndless", go.transform, false);
        Continue.LocalStr_LanguageSaveDiffTip = new LocalizedString("UI", "LanguageSaveDiffTip");
        Continue.GO_LanguageTip = UI("GO_LanguageTip", canvas.transform, false);
        Continue.TMP_LanguageTip = Text("TMP_LanguageTip", Continue.GO_LanguageTip.transform);
        NewGame.UI_Btn_Continue = go;

        go = UI("UI_ShowStarCount", canvas.transform, false);
        StarCount = go.AddComponent<UI_ShowStarCount>();
        StarCount.TMP_StarCount = go.AddComponent<TextMeshProUGUI>();

        BeginEffectDisplay = CreateBeginEffect(canvas.transform, prefabs.transform);

        Logo.GO_Buttons = new List<GameObject>
        {
            NewGame.gameObject, Continue.gameObject, BeginEffectDisplay.gameObject, StarCount.gameObject,
        };

        foreach (KeyValuePair<GameObject, bool> root in roots)
            if (root.Value) root.Key.SetActive(true);
    }

    void CreateArchivePage(Transform canvas, GameObject emitter)
    {
        GameObject go = UI("ArchivePage", canvas);
        ArchivePage = go.AddComponent<ArchivePage>();
        ArchivePage.SettingPage = SettingPage;
        ArchivePage.Emitter = emitter;
        ArchivePage.Mask = UI("Mask", canvas);
        ArchivePage.BlackUpperMask = UI("BlackUpperMask", canvas, false);
        ArchivePage.TMP_ArchiveName = Text("TMP_ArchiveName", canvas);
        ArchivePage.TMP_GameVersion = Text("TMP_GameVersion", canvas);
        ArchivePage.LocalStr_ArchiveBroke = new LocalizedString("UI", "ArchiveBroke");
        ArchivePage.LocalStr_BackupBroke = new LocalizedString("UI", "BackupBroke");

        ArchivePage.GO_ArchivePage = UI("GO_ArchivePage", go.transform, false);
        Transform page = ArchivePage.GO_ArchivePage.transform;
        ArchivePage.ArchivePage_BackBtn = Btn("ArchivePage_BackBtn", page, null).gameObject;

        ArchivePage.Archives = new List<Archive>();
        for (int index = 1; index <= 3; index++)
        {
            GameObject slot = UI("Archive" + index, page);
            var archive = slot.AddComponent<Archive>();
            archive.Index = index;
            archive.ArchivePage = ArchivePage;
            archive.Input_Name = UI("Input_Name", slot.transform).AddComponent<TMP_InputField>();
            archive.Input_Name.onValueChanged.AddListener(archive.OnInputValueChange);
            archive.TMP_Time = Text("TMP_Time", slot.transform);
            archive.Btn_New = Btn("Btn_New", slot.transform, archive.HandleNewArchive).gameObject;
            archive.Btns_EditAndDelete = UI("Btns_EditAndDelete", slot.transform);
            Btn("Btn_Delete", archive.Btns_EditAndDelete.transform, archive.TryDelete);
            ArchivePage.Archives.Add(archive);
        }

        ArchivePage.Page_DeletePage = UI("Page_DeletePage", go.transform, false);
        Btn_ConfirmDelete = Btn("Btn_Confirm", ArchivePage.Page_DeletePage.transform, ArchivePage.ConfirmDelete);

        ArchivePage.Page_NewArchiveName = UI("Page_NewArchiveName", go.transform, false);
        Transform namePage = ArchivePage.Page_NewArchiveName.transform;
        ArchivePage.Input_NewArchiveName = UI("Input_NewArchiveName", namePage).AddComponent<TMP_InputField>();
        ArchivePage.isUploadData = UI("Toggle_UploadData", namePage).AddComponent<Toggle>();
        Btn_ConfirmNewArchiveName = Btn("Btn_Confirm", namePage, ArchivePage.GetNewArchiveName);
    }

    static SettingPage CreateSettingPage(Transform canvas)
    {
        GameObject go = UI("Page_Setting", canvas, false);
        var page = go.AddComponent<SettingPage>();
        page.DropDown_Language = Dropdown("DropDown_Language", go.transform, "简体中文", "English", "日本語");
        page.DropDown_ViewMode = Dropdown("DropDown_ViewMode", go.transform, "全屏", "窗口", "全屏窗口");
        page.DropDown_Resolution = Dropdown("DropDown_Resolution", go.transform);
        page.DropDown_MaxFPS = Dropdown("DropDown_MaxFPS", go.transform, "144", "60", "30");
        page.AllResolutions = new[]
        {
            new Vector2Int(1280, 720), new Vector2Int(1600, 900), new Vector2Int(1920, 1080),
            new Vector2Int(2560, 1440), new Vector2Int(3840, 2160),
        };
        var resolution = page.DropDown_Resolution.gameObject.AddComponent<UI_InteractableChange>();
        resolution.Type = UIInteractType.Dropdown;
        resolution.dropdown = page.DropDown_Resolution;
        resolution.canvasGroup = page.DropDown_Resolution.gameObject.AddComponent<CanvasGroup>();
        resolution.ActiveAlpha = 1f;
        resolution.DisactiveAlpha = 0.5f;
        page.Disp_dropDown_Resolution = resolution;

        page.Toggle_UploadData = Toggle("Toggle_UploadData", go.transform);
        page.Toggle_DrawDependOnSeed = Toggle("Toggle_DrawDependOnSeed", go.transform);
        page.Toggle_FreeDragScreen = Toggle("Toggle_FreeDragScreen", go.transform);
        page.Toggle_ExplosionChance = Toggle("Toggle_ExplosionChance", go.transform);
        page.Toggle_NeedShortcut = Toggle("Toggle_NeedShortcut", go.transform);
        page.Toggle_ShowShortcut = Toggle("Toggle_ShowShortcut", go.transform);
        page.Toggle_CloseMoneyVFX = Toggle("Toggle_CloseMoneyVFX", go.transform);
        page.Toggle_CloseDerivativeBagVFX = Toggle("Toggle_CloseDerivativeBagVFX", go.transform);

        page.Slider_MainVolume = Slider("Slider_MainVolume", go.transform, 0, 100);
        page.Slider_MusicVolume = Slider("Slider_MusicVolume", go.transform, 0, 100);
        page.Slider_SoundVolume = Slider("Slider_SoundVolume", go.transform, 0, 100);
        page.Slider_DerivativeMax = Slider("Slider_DerivativeMax", go.transform, 1, 10);
        return page;
    }

    SceneLoader CreateSceneLoader(Transform canvas)
    {
        GameObject go = UI("SceneLoader", canvas, false);
        var loader = go.AddComponent<SceneLoader>();
        loader.sceneName = "Scene_Game";
        loader.Speed = 1f;
        loader.FinishDelay = 0.5f;
        loader.Progress = Slider("Progress", go.transform, 0, 1);
        loader.Chicken = (RectTransform)UI("Chicken", go.transform).transform;
        loader.Chicken.gameObject.AddComponent<Animator>();
        loader.ChickenMinX = -600f;
        loader.ChickenMaxX = 600f;
        loader.LearnTip = UI("LearnTip", go.transform, false);
        loader.Btn_NoLearn = Btn("Btn_NoLearn", loader.LearnTip.transform, null);
        loader.GO_NewGameText = UI("GO_NewGameText", go.transform, false);
        loader.GO_LoadText = UI("GO_LoadText", go.transform, false);
        loader.SkinDisplay = SkinDisplay;
        return loader;
    }

    // Page_Character: the first commit's displays of the page, joined as the scene's events would join them (its
    // controller is not in the first commit). When the page opens, the picker is built and told the current
    // character, and every display is set to that character and slides in; a character button moves every display
    // to that character and tells the picker; the confirm hands the character to the loading screen and opens it.
    GameObject CreatePageCharacter(Transform canvas, Transform prefabs)
    {
        PageCharacter = UI("Page_Character", canvas, false);
        Transform page = PageCharacter.transform;
        GameObject go = UI("Display_Difficulty", page);
        Difficulty = go.AddComponent<Display_Difficulty>();
        Difficulty.GO_NewTip = UI("GO_NewTip", go.transform, false);
        Difficulty.GO_Btn_Left = Btn("Btn_Left", go.transform, Difficulty.OnLeftButtonClick).gameObject;
        Difficulty.Btn_Right = Btn("Btn_Right", go.transform, Difficulty.OnRightButtonClick);
        Difficulty.GO_Btn_Right = Difficulty.Btn_Right.gameObject;
        Difficulty.Parent = UI("Scrolls", go.transform).transform;
        Difficulty.Parent_Expain = UI("Explains", go.transform).transform;
        Difficulty.Offset = 155f; // the step that Move and the bounce use
        Difficulty.BeginPos = new Vector2(-155f, 0); // the blank end, so that entry NowIndex is at the centre
        Difficulty.ExpainOffset = 800f;
        Difficulty.TMP_Explain = Text("TMP_Explain", go.transform);
        Difficulty.SFX_Move = go.AddComponent<StudioEventEmitter>();

        GameObject scroll = UI("Difficulty_Scroll", prefabs);
        Difficulty.Prefab_Scroll = scroll.AddComponent<Difficulty_Scroll>();
        Difficulty.Prefab_Scroll.Text = Text("Text", scroll.transform);
        Difficulty.Prefab_Explain = UI("Difficulty_Explain", prefabs);
        Difficulty.Prefab_Explain.AddComponent<TextMeshProUGUI>();

        // The tapes, one per character, wait below the page and slide up in turn.
        go = UI("Display_Tapes", page);
        var tapes = go.AddComponent<Display_Tapes>();
        tapes.Tapes = new Genre_Tape[Genres.Length];
        for (int i = 0; i < Genres.Length; i++)
        {
            tapes.Tapes[i] = UI("Tape_" + Genres[i], go.transform).AddComponent<Genre_Tape>();
            tapes.Tapes[i].InPos = Vector2.zero;
            tapes.Tapes[i].OutPos = new Vector2(0, -800);
            ((RectTransform)tapes.Tapes[i].transform).anchoredPosition = tapes.Tapes[i].OutPos;
        }
        tapes.NowTape = tapes.Tapes[0];
        tapes.Delay = 0.3f;
        tapes.SFX_TapeLeave = go.AddComponent<StudioEventEmitter>();
        tapes.SFX_TapeEnter = go.AddComponent<StudioEventEmitter>();
        var tapeGear = UI("Display_TapeGear", page).AddComponent<Display_TapeGear>();
        tapeGear.targetRect = (RectTransform)UI("TapeGear", tapeGear.transform).transform;

        // The character's cards (the scene names none that are here: the card data are not) and its name and
        // introduction, each on two scrolls that take turns.
        go = UI("Display_GenreCards", page);
        var cards = go.AddComponent<Display_GenreCards>();
        cards.RectTransform = (RectTransform)go.transform;
        cards.GoalX = 1200f;
        cards.Duration = 0.4f;
        go = UI("Display_GenreName", page);
        var genreName = go.AddComponent<Display_GenreName>();
        genreName.Content = (RectTransform)UI("Content", go.transform).transform;
        genreName.Scrolls = new RectTransform[2];
        genreName.ScrollTexts = new TextMeshProUGUI[2];
        genreName.NameStr = new string[Genres.Length];
        genreName.IdlePos = new Vector2(600, 0);
        genreName.ScrollGoalPosX = -600f;
        genreName.ScrollDuration = 0.3f;
        go = UI("Display_GenreControduction", page);
        var introduction = go.AddComponent<Display_GenreControduction>();
        introduction.Content = (RectTransform)UI("Content", go.transform).transform;
        introduction.Scrolls = new RectTransform[2];
        introduction.ScrollTextNames = new TextMeshProUGUI[2];
        introduction.ScrollTextContents = new TextMeshProUGUI[2];
        introduction.NameStr = new string[Genres.Length];
        introduction.ControductionStr = new string[Genres.Length];
        introduction.IdlePos = new Vector2(0, -400);
        introduction.ScrollGoalPosY = 400f;
        introduction.ScrollDuration = 0.3f;
        for (int i = 0; i < 2; i++)
        {
            genreName.Scrolls[i] = (RectTransform)UI("Scroll" + i, genreName.Content).transform;
            genreName.ScrollTexts[i] = Text("Text", genreName.Scrolls[i]);
            introduction.Scrolls[i] = (RectTransform)UI("Scroll" + i, introduction.Content).transform;
            introduction.ScrollTextNames[i] = Text("Name", introduction.Scrolls[i]);
            introduction.ScrollTextContents[i] = Text("Content", introduction.Scrolls[i]);
        }
        genreName.Scrolls[1].localPosition = genreName.IdlePos;
        introduction.Scrolls[1].localPosition = introduction.IdlePos;
        var gears = UI("Display_GenreGears", page).AddComponent<Display_GenreGears>();
        gears.YellowGear = (RectTransform)UI("YellowGear", gears.transform).transform;
        gears.BlueGear = (RectTransform)UI("BlueGear", gears.transform).transform;
        gears.YellowIntervalAngle = 120f;
        gears.BlueIntervalAngle = -90f;
        gears.Duration = 0.4f;

        // Last in the page, so that the displays' own OnEnable has run when the page's opening event fires.
        var onOpen = UI("OnOpen", page).AddComponent<UnityEventLifecycle>();
        onOpen.onEnableEvent.AddListener(() =>
        {
            Difficulty.Init();
            int character = GameManager.instance.CharacterIndex;
            if (GameManager.instance.NeedUnlockProcess) Difficulty.LoadLastDifficulty(character); // Init does not
            tapes.Init(character);
            cards.Init(character);
            genreName.Init(character);
            introduction.Init(character);
            tapes.OriginAni();
            cards.OriginAni();
            genreName.OriginAni();
            introduction.OriginAni();
        });

        Btn_Characters = new Button[Genres.Length];
        for (int i = 0; i < Genres.Length; i++)
        {
            int index = i;
            Btn_Characters[i] = Btn("Btn_" + Genres[i], page, () =>
            {
                tapes.ChangeToIndex(index);
                cards.ChangeToIndex(index);
                genreName.ChangeToIndex(index);
                introduction.ChangeToIndex(index);
                gears.Rotate();
                Difficulty.LoadLastDifficulty(index);
            });
        }
        Btn_ConfirmCharacter = Btn("Btn_Confirm", page, () =>
        {
            SceneLoader.CharacterIndex = GameManager.instance.CharacterIndex;
            SceneLoader.gameObject.SetActive(true);
        });
        return PageCharacter;
    }

    BeginEffectDisplay CreateBeginEffect(Transform canvas, Transform prefabs)
    {
        // The menu button that shows whether a starting bonus is on and opens the bonus page.
        GameObject go = UI("Btn_BeginEffect", canvas, false);
        var display = go.AddComponent<BeginEffectDisplay>();
        go.AddComponent<Button>().onClick.AddListener(() => display.ChangePageActive(true));
        display.TMP_OutsideShow = Text("TMP_OutsideShow", go.transform);
        display.BeginEffectDataJsonName = "BeginEffect";
        display.Color_HasEffect = new Color(1f, 0.85f, 0.3f);
        display.Color_NoEffect = new Color(0.6f, 0.6f, 0.6f);

        // The page: its own canvas and a camera that renders on request.
        display.BagEffectCanvas = Root("BagEffectCanvas", false);
        display.BagEffectCamera = UI("BagEffectCamera", display.BagEffectCanvas.transform).AddComponent<CameraManualRender>();
        display.BagEffectPage = UI("BagEffectPage", display.BagEffectCanvas.transform, false);
        display.Rect_Screen = (RectTransform)UI("Screen", display.BagEffectPage.transform).transform;
        display.ScreenInY = 0f;
        display.ScreenOutY = -1080f;
        display.BlackBG = UI("BlackBG", display.BagEffectPage.transform).AddComponent<Image>();
        display.Exit = Btn("Exit", display.Rect_Screen, () => display.ChangePageActive(false)).transform;
        display.Parent_BeginEffect = UI("Parent_BeginEffect", display.Rect_Screen).transform;
        display.TMP_NowEffect = Text("TMP_NowEffect", display.Rect_Screen);
        display.Btn_Cancel = Btn("Btn_Cancel", display.Rect_Screen, display.Cancle).gameObject;

        // One bonus card, the template the page instantiates for each bonus.
        GameObject card = UI("BeginEffect", prefabs);
        var effect = card.AddComponent<BeginEffect>();
        effect.TMP_EffectDescription = Text("TMP_EffectDescription", card.transform);
        effect.Image_TMPFrame = UI("Image_TMPFrame", card.transform).AddComponent<Image>();
        effect.Image_CheckFrame = UI("Image_CheckFrame", card.transform).AddComponent<Image>();
        effect.GO_CheckMark = UI("GO_CheckMark", card.transform, false);
        effect.GO_Choose = UI("GO_Choose", card.transform);
        effect.GO_Unlock = UI("GO_Unlock", card.transform);
        effect.TMP_Unlock = Text("TMP_Unlock", effect.GO_Unlock.transform);
        effect.HoverGos = new List<Display_UI_Hover_RefreshCamera> { effect.GO_Choose.AddComponent<Display_UI_Hover_RefreshCamera>() };
        effect.UnlockHover = effect.GO_Unlock.AddComponent<Display_UI_Hover_RefreshCamera>();
        effect.SFX_Hover = card.AddComponent<StudioEventEmitter>();
        effect.SFX_Choose = card.AddComponent<StudioEventEmitter>();
        effect.SFX_Unlock = card.AddComponent<StudioEventEmitter>();
        display.Prefab_BeginEffect = effect;
        return display;
    }

    // ---- Building blocks ----------------------------------------------------------------------------------

    // A root object of the scene, kept inactive until the whole scene is filled; `active` is its state in the scene.
    GameObject Root(string name, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        roots.Add(new KeyValuePair<GameObject, bool>(go, active));
        return go;
    }

    static GameObject UI(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static TextMeshProUGUI Text(string name, Transform parent) => UI(name, parent).AddComponent<TextMeshProUGUI>();

    // A button whose onClick calls what the inspector would have it call (nothing when null).
    static Button Btn(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        var button = UI(name, parent).AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static Toggle Toggle(string name, Transform parent) => UI(name, parent).AddComponent<Toggle>();

    static Slider Slider(string name, Transform parent, float min, float max)
    {
        var slider = UI(name, parent).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        return slider;
    }

    static TMP_Dropdown Dropdown(string name, Transform parent, params string[] options)
    {
        var dropdown = UI(name, parent).AddComponent<TMP_Dropdown>();
        dropdown.AddOptions(new List<string>(options));
        return dropdown;
    }
}
