/*
 * Tests of the start menu, driven from SceneBegin. BootMenu registers the scene, loads it and runs
 * frames until the menu has made its first save slot. Each test then clicks the menu's buttons and
 * advances time with Seconds, which turns seconds into frames at 60 per second, so that the menu's
 * slides and scene loads finish. The checks then read GameManager, SaveManager, ES3 keys in the
 * chosen archive, and the active scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The start: the host's Scene_Begin boots the menu, and its buttons lead to the scene they ask for.</summary>
public class HostTests : GameTest
{
    /// <summary>
    /// Returns the menu as it stands after 300 frames, which is five seconds at the 60 frames per
    /// second that Seconds uses; every test starts from here.
    /// </summary>
    static SceneBegin BootMenu()
    {
        SceneBegin.Register();
        SceneManager.LoadScene(SceneBegin.Name);
        for (int frame = 0; frame < 300; frame++)
        {
            EngineLoop.Frame();
            // Current can be null until the loaded scene's objects exist, hence the null check;
            // calling NewFirstSlot every frame lets a first run make its slot whenever the menu is
            // up, and the first test checks the result: archive 1 chosen, with an Info key.
            SceneBegin.Current?.NewFirstSlot();
        }
        return SceneBegin.Current;
    }

    [Fact]
    public void FirstRun_MakesTheFirstSlot_ThenTheMenuShowsVersionLogoAndNewGame()
    {
        SceneBegin menu = BootMenu();

        Assert.Equal("v" + Application.version, GameManager.instance.versionText.text);
        Assert.Equal(1, SaveManager._instance.NowChosenArchiveIndex);
        Assert.True(ES3.KeyExists("Info", SaveManager._instance.ArchiveSavePath));
        Assert.Equal("loop", menu.Logo.skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name);
        Assert.True(menu.NewGame.gameObject.activeSelf);
        Assert.False(menu.Continue.gameObject.activeSelf);
        Assert.Empty(Exceptions); // the menu loaded twice: the second InputManager goes quietly
    }

    [Fact]
    public void NewGame_ThroughTheCharacterPage_HandsTheChosenCharacterAndDifficultyToTheRunAndLoadsTheGameScene()
    {
        SceneBegin menu = BootMenu();
        // Five difficulties with IDs "0" to "4", so the difficulty strip can be built and its
        // centre text checked against an ID.
        GameManager.instance.DifficultyList = new System.Collections.Generic.List<DifficultyDataClass>();
        for (int i = 0; i < 5; i++)
            GameManager.instance.DifficultyList.Add(new DifficultyDataClass { ID = i.ToString() });
        var tapes = menu.PageCharacter.GetComponentsInChildren<Display_Tapes>(true)[0];

        // Checks every tape's position: the tape passed in must be at InPos and all others at
        // OutPos, so passing null asserts that all of them are down.
        System.Action<Genre_Tape> tapesUp = up => Assert.All(tapes.Tapes, tape =>
            Assert.Equal(tape == up ? tape.InPos : tape.OutPos, ((RectTransform)tape.transform).anchoredPosition));

        menu.NewGame.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(menu.PageCharacter.activeSelf);
        Assert.Equal(7, menu.Difficulty.Parent.childCount); // the five difficulties between two blank ends
        Assert.Same(tapes.Tapes[0], tapes.NowTape);
        tapesUp(null); // all below; the current one slides up from there
        // Character button 2 makes tape 2 current. After the right click and the confirm, the
        // difficulty the run gets is 2, as checked at the end.
        menu.Btn_Characters[2].onClick.Invoke();
        menu.Difficulty.Btn_Right.onClick.Invoke();
        Assert.Same(tapes.Tapes[2], tapes.NowTape);
        menu.Btn_ConfirmCharacter.onClick.Invoke();
        // Three seconds, or 180 frames, let the chosen tape slide up before its position is
        // checked.
        Seconds(3);
        tapesUp(tapes.Tapes[2]);
        Transform strip = menu.Difficulty.Parent; // the centre scroll shows the centre explanation's ID ("2.")
        // A scroll is at the centre of the view when its local x cancels the strip's own offset,
        // so this finds the centred scroll and checks its text.
        Assert.Contains(strip.Cast<Transform>(),
            s => s.localPosition.x == -strip.localPosition.x && s.GetComponent<Difficulty_Scroll>().Text.text == "2");
        // The loader's button starts the scene load; the following three seconds let the switch to
        // Scene_Game finish before the checks.
        menu.SceneLoader.Btn_NoLearn.onClick.Invoke();
        Seconds(3);

        Assert.Equal(2, menu.SceneLoader.CharacterIndex);
        Assert.Equal(2, GameManager.instance.CharacterIndex);
        Assert.Equal(2, GameManager.instance.Difficulty);
        // A new game does not load a save, while Continue, in the next test, sets NeedLoad to
        // true.
        Assert.False(SaveManager._instance.NeedLoad);
        Assert.Equal("Scene_Game", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Continue_OnASavedRun_LoadsTheGameSceneToResumeIt()
    {
        BootMenu();
        string path = SaveManager._instance.ArchiveSavePath;
        // A saved run written into the chosen archive: a flow save, a Version equal to the running
        // app's, and character 1. Reloading the menu makes it read these keys and show Continue.
        ES3.Save("GameFlowManager", new Class_GameFlowManagerSave(), path);
        ES3.Save("Version", Application.version, path);
        ES3.Save("CharacterIndex", 1, path);
        SceneManager.LoadScene(SceneBegin.Name);
        Seconds(4);
        SceneBegin menu = SceneBegin.Current;
        Assert.True(menu.Continue.gameObject.activeSelf);

        menu.Continue.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Seconds(3);
        menu.SceneLoader.Btn_NoLearn.onClick.Invoke();
        Seconds(3);

        Assert.True(SaveManager._instance.NeedLoad);
        // The character index comes from the saved CharacterIndex of 1, not from any click.
        Assert.Equal(1, menu.SceneLoader.CharacterIndex);
        Assert.Equal("Scene_Game", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Difficulty_OpensOnTheCharactersLast_GoesRightOnlyUpToOnePastItsBestPass_AndIsTheRunsDifficulty()
    {
        SceneBegin menu = BootMenu();
        string path = SaveManager._instance.ArchiveSavePath;
        // The best pass is difficulty 1, so three right clicks stop at 2, one past it; the chosen
        // maximum, 2, is written back under ChooseMaxDifficulty-Animal.
        ES3.Save("PassMaxDifficulty-Animal", 1, path);
        ES3.Save("Difficulty-Animal", 1, path);
        GameManager.instance.NeedUnlockProcess = true;
        GameManager.instance.DifficultyList = new System.Collections.Generic.List<DifficultyDataClass>();
        for (int i = 0; i < 5; i++)
            GameManager.instance.DifficultyList.Add(new DifficultyDataClass { ID = i.ToString(), Description = "D" + i });
        GameManager.instance.CharacterIndex = 1; // the character the page opens on

        menu.NewGame.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.Equal(1, menu.Difficulty.nowCharacterIndex);
        menu.Btn_Characters[1].onClick.Invoke();
        Assert.Equal(1, GameManager.instance.Difficulty);
        for (int click = 0; click < 3; click++)
        {
            menu.Difficulty.OnRightButtonClick();
            // Half a second after each click lets the strip's move end before the next click.
            Seconds(0.5f);
        }

        Assert.Equal(1, GameManager.instance.CharacterIndex);
        Assert.Equal(2, GameManager.instance.Difficulty);
        Assert.Equal(2, ES3.Load<int>("ChooseMaxDifficulty-Animal", path));
    }
}
