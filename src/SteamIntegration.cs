/*
 * Wraps a Steam client session for the game through Facepunch Steamworks, and only does so when
 * NeedSteam is set. Start keeps a single persistent instance, initializes Steam, picks the UI
 * language and logs the player name. Update then pumps Steam callbacks every frame. The
 * achievement and stat helpers use the live client, and the inspector buttons call these helpers
 * with the test IDs.
 */
using System;
using System.Collections.Generic;
using Manager;
using Steamworks;
using Steamworks.Data;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using NaughtyAttributes;


public class SteamIntegration : MonoBehaviour
{
    public bool NeedSteam;

    public bool EditorSkip;

    public static SteamIntegration instance;

    // 你的Steam App ID（请在Steamworks后台注册并使用正确的ID）
    public uint SteamAppId = 0;

    public bool InitSuccess;

    [Header("成就")]
    public string TestAchID;

    [Header("统计相关")]
    public string TestStatusStr;

    public int Status;

    void OnEnable()
    {
        // Both OnEnable and Start call InitSteam, and InitSteam returns early once the client is
        // valid. As a result, only the first call initializes Steam.
        if (!NeedSteam) return;
        InitSteam();
    }

    void Start()
    {
        if (!NeedSteam) return;
        try
        {
            // A second instance destroys itself before it touches Steam, so the first one stays
            // the singleton.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            InitSteam();
            // instance is only assigned after InitSteam returns. If initialization throws, the
            // catch logs the error and instance stays unset.
            instance = this;
            DontDestroyOnLoad(gameObject);
            SetupLanguage();

            PrintYourName();
        }
        catch (Exception e)
        {
            Debug.LogError("Steam 初始化失败: " + e);
        }
    }

    void Update()
    {
        if (!NeedSteam) return;
        // 每帧运行Steam回调
        SteamClient.RunCallbacks();
    }

    void OnApplicationQuit()
    {
        ShutdownSteam();
    }

    void OnDestroy()
    {
        // InitSuccess is only set after SteamClient.Init returns without throwing.
        if (InitSuccess) ShutdownSteam();
    }

    void InitSteam()
    {
        if (SteamClient.IsValid) return;
        // 初始化Steam客户端（使用你的AppID）
        SteamClient.Init(SteamAppId, true);
        InitSuccess = true;
        SteamUserStats.RequestCurrentStats();
    }

    void ShutdownSteam()
    {
        if (!NeedSteam) return;
        if (SteamClient.IsValid)
        {
            Debug.Log("[SteamIntegration] 调用 SteamClient.Shutdown()");
            SteamClient.Shutdown();
        }
    }


    /// <summary>
    /// A saved SettingInfo takes precedence over the Steam client language. That branch only sets
    /// LocaleIndex and does not call SetSelectedLocale. In both branches the chosen index is then
    /// broadcast through the LocalizationChange event.
    /// </summary>
    void SetupLanguage()
    {
        if (ES3.KeyExists("SettingInfo", SaveManager._instance.ArchiveSavePath))
        {
            Class_Setting setting = ES3.Load<Class_Setting>("SettingInfo", SaveManager._instance.ArchiveSavePath);
            GameManager.instance.LocaleIndex = setting.LanguageIndex;
        }
        else
        {
            Debug.Log("Now UI Language: " + SteamUtils.SteamUILanguage);

            List<Locale> Locales = LocalizationSettings.AvailableLocales.Locales;
            // The code expects AvailableLocales to list Simplified Chinese at index 0 and a second
            // locale at index 1. Every language other than "schinese" falls back to index 1.
            switch (SteamUtils.SteamUILanguage)
            {
                case "schinese":
                    LocalizationSettings.Instance.SetSelectedLocale(Locales[0]);
                    GameManager.instance.LocaleIndex = 0;
                    break;
                case "english":
                    LocalizationSettings.Instance.SetSelectedLocale(Locales[1]);
                    GameManager.instance.LocaleIndex = 1;
                    break;
                default:
                    LocalizationSettings.Instance.SetSelectedLocale(Locales[1]);
                    GameManager.instance.LocaleIndex = 1;
                    break;
            }
        }


        var e = Events.LocalizationChange;
        e.LocaleIndex = GameManager.instance.LocaleIndex;
        EventManager.Broadcast(e);
    }

    [Button]
    void PrintYourName()
    {
        if (!NeedSteam) return;
        Debug.Log("steam名称：" + SteamClient.Name);
        Debug.Log("steamID：" + SteamClient.SteamId);
    }

    //-------------------------------------------------------
    /// <summary>
    /// 成就系统
    /// </summary>
    [Button]
    public void TestUnlock()
    {
        if (!NeedSteam)
        {
            Debug.Log("没有初始化steam！");
            return;
        }
        UnLockAchievement(TestAchID);
    }

    [Button]
    public void TestCheck()
    {
        if (!NeedSteam)
        {
            Debug.Log("没有初始化steam！");
            return;
        }
        IsThisAchievementUnlocked(TestAchID);
    }

    [Button]
    public void TestClear()
    {
        if (!NeedSteam)
        {
            Debug.Log("没有初始化steam！");
            return;
        }
        ClearAchievementStatus(TestAchID);
    }

    public void UnLockAchievement(string Ach_ID)
    {
        // Unlike the check and clear helpers, the unlock helper and AddStat do nothing unless
        // Steam is enabled and the client is valid.
        if (!NeedSteam || !SteamClient.IsValid) return;
        Achievement ach = new Achievement(Ach_ID);

        ach.Trigger(true);
        Debug.Log("【成就】" + Ach_ID + " 解锁");
    }

    public bool IsThisAchievementUnlocked(string Ach_ID)
    {
        Achievement ach = new Achievement(Ach_ID);
        Debug.Log("【成就】" + Ach_ID + " 解锁状态为: " + ach.State);
        return ach.State;
    }

    public void ClearAchievementStatus(string Ach_ID)
    {
        Achievement ach = new Achievement(Ach_ID);

        ach.Clear();
        Debug.Log("【成就】 " + Ach_ID + " 清除");
    }

    [Button]
    public void TestAddStat()
    {
        SteamUserStats.AddStat(TestStatusStr, Status);
    }

    [Button]
    public void TestGetStat()
    {
        Debug.Log(TestStatusStr + ":" + SteamUserStats.GetStatInt(TestStatusStr));
    }

    public void AddStat(string StatusName, int num)
    {
        if (!NeedSteam || !SteamClient.IsValid) return;
        SteamUserStats.AddStat(StatusName, num);
    }
}
