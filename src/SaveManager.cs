/*
 * Keeps a single SaveManager alive across scene loads and derives the current slot's archive and
 * record file names from NowChosenArchiveIndex. It also counts how often a run was resumed and
 * appends finished-game records. Before copying the archive to a .bak file, it first checks that
 * the archive loads.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;

public class SaveManager : MonoBehaviour
{
    public string GameSaveStr;
    public static SaveManager _instance;
    public int NowChosenArchiveIndex = 0;
    // 是否需要读档
    public bool NeedLoad;
    // 是否是从设置转跳的
    public bool isSettingtoTutorial;

    public int LoadTimes = 0;

    /// <summary>
    /// Index 3 gives Archive3.rc and Record3.rc; while the index is 0, they name Archive0.rc and
    /// Record0.rc.
    /// </summary>
    public string ArchiveSavePath => "Archive" + NowChosenArchiveIndex + ".rc";
    public string RecordSavePath => "Record" + NowChosenArchiveIndex + ".rc";
    private void Awake()
    {
        // A second copy created when a scene reloads destroys itself, so _instance keeps pointing
        // at the first one.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }
    #region 用于开始游戏UI是否出现继续游戏按键
    public bool IsHasSave()
    {
        // All three checks must pass; the last one passes the saved Version string and the running
        // version to CommonFunc.CompareVersion.
        return ES3.KeyExists("GameFlowManager", ArchiveSavePath)
        && ES3.KeyExists("Version", ArchiveSavePath)
        && CommonFunc.CompareVersion(ES3.Load<string>("Version", ArchiveSavePath), Application.version);
    }
    #endregion

    public void InitLoadTimes()
    {
        // A slot without the key gets 0 written, so later loads find it.
        if (ES3.KeyExists("LoadTimes", ArchiveSavePath))
            LoadTimes = ES3.Load<int>("LoadTimes", ArchiveSavePath);
        else
        {
            LoadTimes = 0;
            ES3.Save("LoadTimes", LoadTimes, ArchiveSavePath);
        }
    }
    public void AddLoadTimes()
    {
        LoadTimes++;
        ES3.Save("LoadTimes", LoadTimes, ArchiveSavePath);
    }
    public void ClearLoadTimes()
    {
        LoadTimes = 0;
        ES3.Save("LoadTimes", LoadTimes, ArchiveSavePath);
    }

    // 游戏记录
    public void AddGameRecord(Class_GameRecord record)
    {
        // Read, append, write back: the whole list is rewritten for every record added.
        if (ES3.KeyExists("GameRecords",RecordSavePath))
        {
            List<Class_GameRecord> records = ES3.Load<List<Class_GameRecord>>("GameRecords", RecordSavePath);
            records.Add(record);
            ES3.Save("GameRecords", records, RecordSavePath);
        }
        else
        {
            List<Class_GameRecord> records = new List<Class_GameRecord> { record };
            ES3.Save("GameRecords", records, RecordSavePath);
        }
    }

    // 备用存档

    public void BackupArchive()
    {
        string backupPath = ArchiveSavePath + ".bak";
        // 1. 只有当主存档存在时才尝试备份
        if (ES3.FileExists(ArchiveSavePath))
        {
            // Loading Info acts as a validity check; an exception leaves the existing .bak
            // untouched, so a damaged main file never replaces a good backup.
            try
            {
                // 2. 更加严谨的校验：尝试加载一个核心数据专门进行类型匹配检查
                // 这样很多时候类型不匹配也会在这里直接抛错跳转到 catch
                if (ES3.Load<ArchiveInfo>("Info", ArchiveSavePath) != null)
                {
                    ES3.CopyFile(ArchiveSavePath, backupPath);
                }
                Debug.Log($"【备份】{backupPath} 同步备份完成。");
            }
            catch
            {
                Debug.LogError($"【备份】主存档 {ArchiveSavePath} 损坏，不同步备份。");
            }
        }
    }
}
