/*
 * Drives the title screen's slot list. On start it loads localized messages and asks every Archive
 * to load. It then either opens the slot page for a first run, or restores the last chosen slot
 * and applies the saved settings. It also holds the shared delete and naming dialogs, keeping the
 * pending slot in deleteIndex or nowNeedNameNewArchive between opening a dialog and confirming it.
 */
using System.Collections.Generic;
using Common.DextTools;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ArchivePage : MonoBehaviour
{
    public GameObject GO_ArchivePage;
    public GameObject ArchivePage_BackBtn;
    [Header("page")]
    public List<Archive> Archives;

    public GameObject BlackUpperMask;
    public GameObject Mask;
    public GameObject Logo;
    public GameObject Emitter;

    public SettingPage SettingPage;

    public string Str_ArchiveEmpty;
    public string Str_ArchiveBroke;
    public string Str_BackupBroke;

    public LocalizedString LocalStr_ArchiveBroke;
    public LocalizedString LocalStr_BackupBroke;

    public TextMeshProUGUI TMP_ArchiveName;
    [Header("游戏版本")]
    public TextMeshProUGUI TMP_GameVersion;
    // 自定义删除页
    public GameObject Page_DeletePage;
    /// <summary>
    /// 1-based slot number set by HandleDelete and read back by ConfirmDelete as
    /// Archives[deleteIndex - 1].
    /// </summary>
    private int deleteIndex = 0;

    // 自定义新建存档名称
    [Header("新建archive")]
    [ReadOnly] public Archive nowNeedNameNewArchive;
    public GameObject Page_NewArchiveName;
    public TMP_InputField Input_NewArchiveName;
    public Toggle isUploadData;

    private void Start()
    {
        // These strings are fetched before DetectGameSaveFile because LoadArchive and UpdateView
        // show them while the slots load.
        Str_ArchiveEmpty = UnityEngine.Localization.Settings.LocalizationSettings.
        StringDatabase.GetLocalizedString("UI", "Empty");
        Str_ArchiveBroke = LocalStr_ArchiveBroke.GetLocalizedString();
        Str_BackupBroke = LocalStr_BackupBroke.GetLocalizedString();

        DetectGameSaveFile();
        TMP_GameVersion.text = $"Rand Card V{Application.version}";
    }

    private void Update()
    {
        if (UnityEngine.Screen.currentResolution.width == 1)
            this.SettingPage.NewSet();
    }

    void DetectGameSaveFile()
    {
        // ---------------预读档---------------
        for (int i = 0; i < Archives.Count; i++)
        {
            // Every slot is loaded first, so hasInfo is valid for CheckHasArchive and for the
            // index check below.
            Archives[i].LoadArchive();
        }
        // ===================新游戏===================
        if (!ES3.FileExists(SaveManager._instance.GameSaveStr) || !CheckHasArchive())
        {
            // First-run layout, used when the global save file is missing or no slot has data; the
            // back button is hidden, so the player has to pick a slot.
            this.SettingPage.NewSet();
            GO_ArchivePage.SetActive(true);
            ArchivePage_BackBtn.SetActive(false);
            BlackUpperMask.SetActive(true);
            Emitter.SetActive(false);
            Mask.SetActive(false);
            Logo.SetActive(false);
            TMP_ArchiveName.text = "";
        }
        // ===================读档===================
        else
        {
            // The stored index is 1-based, so the lookups below use index - 1; if the chosen
            // slot is empty, the first slot with data is used instead.
            SaveManager._instance.NowChosenArchiveIndex = ES3.Load<int>("ArchiveIndex", SaveManager._instance.GameSaveStr);
            // Example: with 3 stored, slot 3 empty and only slot 2 filled, FindIndex gives 1 and
            // the index becomes 2; CheckHasArchive above guarantees that some slot matches.
            if (!Archives[SaveManager._instance.NowChosenArchiveIndex - 1].hasInfo)
                SaveManager._instance.NowChosenArchiveIndex = Archives.FindIndex(a => a.hasInfo) + 1;
            // These calls come after the index is settled, because InitLoadTimes works on
            // ArchiveSavePath, which is built from NowChosenArchiveIndex.
            SaveManager._instance.InitLoadTimes();
            GameManager.instance.LoadPlayInfo();
            this.SettingPage.OriginSet();
            TMP_ArchiveName.text = Archives[SaveManager._instance.NowChosenArchiveIndex - 1].Info.Name;
            Archives[SaveManager._instance.NowChosenArchiveIndex - 1].LoadArchiveData();
            BlackUpperMask.SetActive(false);
            Mask.SetActive(true);
            Emitter.SetActive(true);
            Logo.SetActive(true);
            
        }
    }

    public void UpdateArchiveName()
    {
        // Index 0 means no slot has been chosen yet; in that case, and when the chosen slot is
        // empty, the label keeps its current text.
        if (Archives.Count > 0 && SaveManager._instance.NowChosenArchiveIndex > 0 && Archives[SaveManager._instance.NowChosenArchiveIndex - 1].Info != null)
            TMP_ArchiveName.text = Archives[SaveManager._instance.NowChosenArchiveIndex - 1].Info.Name;
    }

    public bool CheckHasArchive()
    {
        bool result = false;
        // Stops at the first filled slot; an empty list gives false.
        foreach (var item in Archives)
        {
            if (item.hasInfo)
            {
                result = true;
                return result;
            }
        }
        return result;
    }

    public void SetPageActive()
    {
        GO_ArchivePage.SetActive(true);
        ArchivePage_BackBtn.SetActive(true);
    }

    public void CloseBackBtn()
    {
        ArchivePage_BackBtn.SetActive(false);
    }

    public void ChooseOrNewArchive(int index)
    {
        ES3.Save("ArchiveIndex", index, SaveManager._instance.GameSaveStr);
        SceneManager.LoadScene("Scene_Begin");
    }

    public void HandleDelete(int index)
    {
        Page_DeletePage.SetActive(true);
        deleteIndex = index;
    }

    public void ConfirmDelete()
    {
        Archives[deleteIndex - 1].DeleteArchive();
        Page_DeletePage.SetActive(false);
    }

    public void ShowNewArchiveNamePage(Archive archive)
    {
        this.nowNeedNameNewArchive = archive;
        Page_NewArchiveName.SetActive(true);
        // The dialog is prefilled with a default such as P2 for slot 2; while RailManager.Instance
        // exists, the player cannot edit it.
        Input_NewArchiveName.text = "P" + archive.Index;
        if (RailManager.Instance != null)
        {
            Input_NewArchiveName.interactable = false;
        }
    }

    public void GetNewArchiveName()
    {
        Page_NewArchiveName.SetActive(false);
        // NewArchive saves the slot and calls ChooseOrNewArchive, but SceneManager.LoadScene only
        // completes at the end of the frame, so the analytics start below still runs.
        nowNeedNameNewArchive.NewArchive(Input_NewArchiveName.text,isUploadData.isOn);
        if (isUploadData.isOn)
        {
            AnalyticsIntergration.instance.BeginCollect();
        }
    }
}
