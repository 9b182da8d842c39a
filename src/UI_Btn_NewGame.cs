/*
 * Runs the new-game button on the title screen. Start places the button according to whether a
 * save exists and hooks up its click handler. With no save, a click goes straight to the character
 * page. With a save, it opens a confirmation tip, and confirming adds this game's playtime to the
 * archive total and deletes the run's manager keys before showing the character page.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UI_Btn_NewGame : MonoBehaviour
{
    public Vector2 HasSavePos;
    public Vector2 NoSavePos;
    
    public RectTransform RectTransform;
    public GameObject Page_Character;
    public GameObject ObjectEmitter;

    public GameObject UI_Btn_Continue;
    public GameObject OverwriteTip;  // 提示框
    public Button OverwriteTip_Yes;
    private void Awake()
    {

    }
    
    private void Start()
    {
        CheckHasSave();
        // The click handler is attached in code, so it should not also be assigned in the
        // inspector or it would run twice.
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void CheckHasSave()
    {
        if (SaveManager._instance.IsHasSave())
        {
            RectTransform.anchoredPosition = HasSavePos;
        }
        else
        {
            RectTransform.anchoredPosition = NoSavePos;
        }
    }

    public void OnClick()
    {
        if (SaveManager._instance.IsHasSave())
        {
            OverwriteTip.SetActive(true);

            // Clears the Yes button's listeners first so that repeated clicks on New Game do not
            // stack duplicate handlers.
            OverwriteTip_Yes.onClick.RemoveAllListeners();
            OverwriteTip_Yes.onClick.AddListener(() =>
            {
                string path = SaveManager._instance.ArchiveSavePath;
                ObjectEmitter.SetActive(false);
                Page_Character.SetActive(true);
                OverwriteTip.SetActive(false);

                /* 这三行是埋点相关 当前游戏状态记为开始 */
                AnalyticsIntergration.instance.HandleGameData(false);
                SaveManager._instance.NeedLoad = false;
                SaveManager._instance.isSettingtoTutorial = false;

                // 读取游戏时长，改写存档状态
                ArchiveInfo info = ES3.Load<ArchiveInfo>("Info", path);
                // Adds this game's playtime to the total. For example, a TotalGameTime of 100 plus
                // a ThisGameTime of 30 saves 130.
                info.TotalGameTime += ES3.Load<float>("ThisGameTime", path);
                ES3.Save("Info", info, path);

                // Only these four manager keys are removed. "Info" and the other keys stay in the
                // archive.
                ES3.DeleteKey("GameFlowManager", path);
                ES3.DeleteKey("BagManager", path);
                ES3.DeleteKey("PendantManager", path);
                ES3.DeleteKey("CardManager", path);
                // Moves the button to its no-save position and hides Continue, since the run data
                // was just deleted.
                RectTransform.anchoredPosition = NoSavePos;
                UI_Btn_Continue.SetActive(false);
            });
        }
        else
        {
            ObjectEmitter.SetActive(false);
            // Sets the same SaveManager flags as the confirm path, without touching the archive.
            SaveManager._instance.NeedLoad = false;
            SaveManager._instance.isSettingtoTutorial = false;

            Page_Character.SetActive(true);
        }
    }
}
