/*
 * Each test builds only the objects that one game component reads and sets their fields in Make's
 * callback, so they are in place before Awake. It then advances the engine with Seconds or
 * EngineLoop.Frame and checks what the component leaves behind: text, positions, active flags,
 * pooled instances, broadcast events or logged lines.
 */
using System.Collections.Generic;
using System.Reflection;
using Manager;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What the game's classes rely on from the engine and its plug-ins, shown through those classes: a tween sequence
/// reaching its callback at its time, a button reaching its listener, a UI value kept in step, the language change,
/// the Steam achievements and stats, and the input actions routed by name.
/// </summary>
public class EngineJobTests : GameTest
{
    [Fact]
    public void FloatText_CountsUpRisesFadesAndReturnsToItsPoolWhenItsSequenceEnds()
    {
        // The pool is created before the text plays, since the last assertion takes that same text
        // back out of it.
        var pool = Add<DisplayMoneyPool>();
        var go = new GameObject("FloatText", typeof(RectTransform), typeof(CanvasGroup));
        var floatText = go.AddComponent<Display_FloatText>();
        floatText.TMP_TextUGUI = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        floatText.prefix = "";
        floatText.NeedUp = true;
        floatText.DisappearWay = 1; // fade: 0.5 s up, 0.6 s still, 0.6 s fading

        // The sequence lasts 0.5 + 0.6 + 0.6 = 1.7 s. At 0.55 s the rise is over. At 1.55 s the
        // fade is 0.45 of its 0.6 s along, so alpha sits between the bounds. At 1.75 s the
        // sequence has ended.
        floatText.UpdateText(5);

        Seconds(0.55f);
        Assert.Equal("+5", floatText.TMP_TextUGUI.text);
        // The position is compared to three decimals because the end of the rise is a float.
        Assert.Equal(0.5f, go.GetComponent<RectTransform>().anchoredPosition.y, 3);
        Seconds(1.0f);
        Assert.True(go.activeSelf);
        Assert.InRange(go.GetComponent<CanvasGroup>().alpha, 0.05f, 0.95f);
        Seconds(0.2f);
        Assert.False(go.activeSelf);
        Assert.Equal(0f, go.GetComponent<CanvasGroup>().alpha);
        // The same instance comes back, not a new copy, so the ended text was returned to the
        // pool.
        Assert.Same(floatText, pool.GetDerivativeFromPool());
    }

    [Fact]
    public void DerivativeCombo_MoreCardsOutThanItsCapacity_StillHandsOneOut()
    {
        var combo = Add<DerivativeCombo>();
        combo.Prefab = Prefab("Derivative").AddComponent<Disp_DerivativeComboCard>();
        combo.ParentTransform = new GameObject("Parent").transform;
        // With room for only one, the second request must still hand out a card other than the one
        // already out.
        combo.Capacity = 1;

        Assert.NotSame(combo.GetDerivativeFromPool(), combo.GetDerivativeFromPool());
    }

    [Fact]
    public void ConsumeLog_MoreDerivativesThanSlots_WaitInLine_WithTheDefaultCapacity()
    {
        Add<AddressableAssetManager>();
        GameScene.Pictures();
        var prefab = Prefab("ConsumeLog_Log").AddComponent<ConsumeLog_Log>();
        prefab.TMP_Content = Under<TextMeshProUGUI>(prefab, "Content");
        prefab.TMP_Number = Under<TextMeshProUGUI>(prefab, "Number");
        prefab.DerivativeImage = Under<Image>(prefab, "Image");
        prefab.MMF_Shaker = prefab.gameObject.AddComponent<MoreMountains.Feedbacks.MMScaleShaker>();
        prefab.RarityColor = new[] { Color.white };
        var log = Make<ConsumeLog>(l =>
        {
            l.Prefab_Log = prefab;
            l.Parent_Log = new GameObject("Logs", typeof(RectTransform)).transform;
            // Two positions and two used flags make two slots, so the third play in the loop below
            // finds none free.
            l.LogPos = new Vector3[2];
            l.IsUsed = new bool[2];
        });

        for (int i = 1; i <= 3; i++) log.HandleDerivativePlay(GameScene.Card("Derivative-" + i, "Derivative"));

        // Plays 1 and 2 take the slots and play 3 waits in line, yet three log objects exist under
        // the parent.
        Assert.Single(log.WaitLog);
        Assert.Equal(3, log.Parent_Log.childCount);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void NewGameButton_ClickWithoutASaveOpensTheCharacterPage()
    {
        var save = Add<SaveManager>();
        save.NeedLoad = true;
        var go = new GameObject("UI_Btn_NewGame", typeof(RectTransform), typeof(Button));
        var newGame = go.AddComponent<UI_Btn_NewGame>();
        newGame.RectTransform = go.GetComponent<RectTransform>();
        newGame.NoSavePos = new Vector2(0, -120);
        newGame.ObjectEmitter = new GameObject("ObjectEmitter");
        newGame.Page_Character = new GameObject("Page_Character");
        newGame.Page_Character.SetActive(false);
        // One frame runs before the click so the component's start-up has already happened.
        EngineLoop.Frame();

        go.GetComponent<Button>().onClick.Invoke();

        Assert.Equal(new Vector2(0, -120), newGame.RectTransform.anchoredPosition);
        Assert.False(newGame.ObjectEmitter.activeSelf);
        Assert.True(newGame.Page_Character.activeSelf);
        // The flag was set true above, and the click without a save cleared it.
        Assert.False(save.NeedLoad);
    }

    [Fact]
    public void SliderValueShow_ShowsTheSliderValueAndFollowsItsChanges()
    {
        var go = new GameObject("Slider_MainVolume");
        var show = go.AddComponent<Slider_ValueShow>();
        var slider = go.GetComponent<Slider>();
        slider.maxValue = 100;
        slider.value = 80;
        show.valueText = new GameObject("Value").AddComponent<TextMeshProUGUI>();
        // The frame lets the display pick up the slider's starting value of 80.
        EngineLoop.Frame();
        Assert.Equal("80", show.valueText.text);

        // No frame follows, so the text follows the change itself, and 42.6 shows rounded to a
        // whole "43".
        slider.value = 42.6f;

        Assert.Equal("43", show.valueText.text);
    }

    [Fact]
    public void GameManager_FollowsTheSelectedLocale_AndBroadcastsIt()
    {
        var gm = GameScene.Game();
        gm.DifficultyList = new List<DifficultyDataClass> { new DifficultyDataClass { ID = "Diff_1" } };
        // The entry goes to "ja", which the last assertion shows is what the locale at index 2
        // reads.
        LocalizationSettings.SetEntry("ja", "Difficulty", "Diff_1", "ふつう");
        // The value stays -1 if no LocalizationChange arrives, so a missed broadcast fails the
        // check.
        int broadcast = -1;
        EventManager.AddListener<LocalizationChange>(e => broadcast = e.LocaleIndex);

        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[2];

        Assert.Equal(2, gm.LocaleIndex);
        Assert.Equal(2, broadcast);
        Assert.Equal("ふつう", gm.DifficultyList[0].Description);
    }

    [Fact]
    public void SteamIntegration_UnlocksAnAchievementAndAddsAStatThatReadsBack()
    {
        Add<SaveManager>();
        GameScene.Game();
        var steam = Make<SteamIntegration>(s =>
        {
            s.NeedSteam = true;
            // TestGetStat below reads and logs the stat named here.
            s.TestStatusStr = "ShopCost";
        });
        // After this frame the static instance points at this component.
        EngineLoop.Frame();
        Assert.Same(steam, SteamIntegration.instance);
        Assert.False(steam.IsThisAchievementUnlocked("ACH_Pass"));

        SteamIntegration.instance.UnLockAchievement("ACH_Pass");
        SteamIntegration.instance.AddStat("ShopCost", 30);
        // Additions accumulate, so 30 + 12 reads back as 42.
        SteamIntegration.instance.AddStat("ShopCost", 12);

        Assert.True(SteamIntegration.instance.IsThisAchievementUnlocked("ACH_Pass"));
        steam.TestGetStat();
        Assert.Contains(Logged, l => l.Text == "ShopCost:42");
    }

    [Fact]
    public void InputManager_RoutesAPerformedActionToTheListenersOfItsName()
    {
        Add<SaveManager>();
        var input = Make<InputManager>(i =>
        {
            i.BlackBG = Hidden("BlackBG");
            i.NeedShortcut = true;
        });
        EngineLoop.Frame();
        var heard = new List<string>();
        InputManager.Instance.AddListener("EndRound", () => heard.Add("EndRound"));
        InputManager.Instance.AddListener("AllPlay", () => heard.Add("AllPlay"));

        // Performing the action directly stands in for a device. Only the EndRound listener may
        // run, not AllPlay's.
        Controls(input).Player.EndRound.Perform();

        Assert.Equal(new[] { "EndRound" }, heard);
    }

    // The keyboard's side: the input class that InputManager made, whose actions a device would perform.
    private static PlayerInput Controls(InputManager input)
        => (PlayerInput)typeof(InputManager).GetField("controls", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(input);
}
