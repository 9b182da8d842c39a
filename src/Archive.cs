/*
 * Manages one save slot in the archive list. It reads the slot's ArchiveInfo from its own file,
 * falling back to a .bak copy, and switches the slot's widgets between an empty state and a named,
 * timed state. Create, rename, delete and select actions are written straight to the slot's file.
 * They are then handed to ArchivePage, which owns the shared dialogs, the global chosen-slot index
 * and the scene change. LoadArchive has to run before the other members, because they read Info or
 * hasInfo.
 */
using System;
using Common;
using Common.DextTools;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Archive : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Slot number used in the file names and as a 1-based position; ArchivePage finds this slot at
    /// Archives[Index - 1].
    /// </summary>
    public int Index;

    // 数据核心
    public ArchiveInfo Info;
    public bool hasInfo = false;
    public ArchivePage ArchivePage;

    [Header("外部显示")]
    public TMP_InputField Input_Name;
    public TextMeshProUGUI TMP_Time;
    // 新增引用
    public GameObject Btns_EditAndDelete;
    public GameObject Btn_New;

    /// <summary>
    /// For Index 2 these give Archive2.rc and Record2.rc, the same names SaveManager builds when
    /// its NowChosenArchiveIndex is 2.
    /// </summary>
    private string path => "Archive" + Index + ".rc";
    private string recordPath => "Record" + Index + ".rc";

    private bool isUpdatingView = false; // 锁，防止代码赋值触发事件

    void OnEnable()
    {
    }


    public void LoadArchive()
    {
        // ===================主===================
        if (ES3.FileExists(path))
        {
            try
            {
                Info = ES3.Load<ArchiveInfo>("Info", path);
                hasInfo = true;
                UpdateView();
                return;
            }
            catch
            {
                Debug.LogWarning($"主存档 {path} 损坏，尝试加载备份。");
                NotificationPopupManager.instance.ShowGametip("Warning",ArchivePage.Str_ArchiveBroke);
            }
        } 
        // ---------------备---------------
        string backupPath = path + ".bak";
        if (ES3.FileExists(backupPath))
        {
            try
            {
                // The backup is copied over the main file before loading, so the next LoadArchive
                // reads the repaired main file directly; if the copy or the load throws, the slot
                // ends up empty.
                ES3.CopyFile(backupPath, path);
                Info = ES3.Load<ArchiveInfo>("Info", backupPath);
                hasInfo = true;
                UpdateView();
                return;
            }
            catch
            {
                Debug.LogError($"备份 {backupPath} 也损坏，无法加载存档。");
                NotificationPopupManager.instance.ShowGametip("Error",ArchivePage.Str_BackupBroke);
            }
        }
        // ---------------无---------------

        Info = null;
        // Reached when neither file exists or both failed to load; the slot is shown as empty, but
        // no file is removed.
        hasInfo = false;
        UpdateView();
    }

    // 刷新显示状态(有档无档)
    public void UpdateView()
    {
        isUpdatingView = true;

        if (Info == null)
        {
            // ---------------新---------------
            Btn_New.SetActive(true);
            Btns_EditAndDelete.SetActive(false);
            Input_Name.text = ArchivePage.Str_ArchiveEmpty;
            Input_Name.interactable = false;
            TMP_Time.text = "";
        }
        else
        {
            // ---------------旧---------------
            Input_Name.text = Info.Name;
            Btn_New.SetActive(false);
            Btns_EditAndDelete.SetActive(true);
            Input_Name.interactable = true;
            TMP_Time.text = CommonFunc.FormatTime(Info.TotalGameTime);
        }

        isUpdatingView = false;
    }

    public void HandleNewArchive()
    {
        ArchivePage.ShowNewArchiveNamePage(this);
    }

    public void NewArchive(string name, bool canUploadData)
    {
        // A new slot always starts with zero play time and NeedGuide set; the name and the upload
        // consent come from ArchivePage's naming dialog.
        Info = new ArchiveInfo();
        Info.Name = name;
        Info.NeedGuide = true;
        Info.canUploadData = canUploadData;
        Info.TotalGameTime = 0;
        ES3.Save("Info", Info, path);
        UpdateView();
        // The file is written before ChooseOrNewArchive stores the index and loads Scene_Begin.
        ArchivePage.ChooseOrNewArchive(Index);
    }


    public void OnInputValueChange(string str)
    {
        // Text that UpdateView writes, such as Str_ArchiveEmpty, is therefore never saved as a
        // slot name.
        if (isUpdatingView)
        {
            return;
        }
        // ===================防错===================
        if (Info == null)
        {
            return;
        }

        // 更新内存
        Info.Name = str;
        // ---------------备份失效---------------
        string backupPath = path + ".bak";
        // The .bak still holds the previous name, so it is removed before the rename is saved;
        // until SaveManager.BackupArchive copies the file again, LoadArchive has no fallback for
        // this slot.
        if (ES3.FileExists(backupPath))
        {
            ES3.DeleteFile(backupPath);
        }
        // 读写
        ES3.Save("Info", Info, path);
        // 通知
        ArchivePage.UpdateArchiveName();
    }

    public void TryDelete()
    {
        ArchivePage.HandleDelete(Index);
    }

    /// <summary>
    /// Also removes the slot's record file and its .bak copy, so that LoadArchive cannot bring the slot back.
    /// </summary>
    public void DeleteArchive()
    {
        hasInfo = false;
        Info = null;
        ES3.DeleteFile(path);
        if (ES3.FileExists(path + ".bak"))
        {
            ES3.DeleteFile(path + ".bak");
        }
        if (ES3.FileExists(recordPath))
        {
            ES3.DeleteFile(recordPath);
        }
        UpdateView();
        ArchivePage.CloseBackBtn();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (Info == null)
        {
            return;
        }

        // Clicking the slot that is already chosen does nothing; any other filled slot becomes the
        // chosen one and the scene reloads.
        if (SaveManager._instance.NowChosenArchiveIndex != Index)
        {
            ArchivePage.ChooseOrNewArchive(Index);
        }
    }


    public void LoadArchiveData()
    {
        // Info must already be loaded; analytics collection starts only if the player agreed to it
        // when the slot was created.
        if (Info.canUploadData)
        {
            AnalyticsIntergration.instance.BeginCollect();
        }
    }
}
