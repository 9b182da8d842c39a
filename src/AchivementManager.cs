using System.Collections.Generic;
using Steamworks;
using UnityEngine;

/// <summary>
/// 成就管理：游戏里的成就判断都经过这里，再交给 SteamIntegration 解锁、查询、清除。
/// Achievements live on Steam only: while Steam is not running (SteamIntegration off or not started),
/// nothing can be unlocked, every achievement reads as locked and the calls do nothing.
/// Kept from Scene_Begin on; a later copy destroys itself.
/// </summary>
public class AchivementManager : MonoBehaviour
{
    public static AchivementManager instance;

    [Tooltip("全部成就ID（清除全部成就时使用）")]
    public List<string> AllAchID = new List<string>
    {
        "ACH_Pass", "ACH_ForeseePass", "ACH_20MIN", "ACH_30MIN", "ACH_PassDiff5", "ACH_PassMax",
        "ACH_NoDerivative", "ACH_NeverExplode", "ACH_OnlyWhitePendant", "ACH_Postcard", "ACH_Health1",
        "ACH_Harvest500", "ACH_Owe200", "ACH_100SubHealth", "ACH_50TimesSubHealth", "ACH_100ExcessHealth",
        "ACH_FirstBossYear", "ACH_FirstBossRound", "ACH_99TempLimit", "ACH_10Rice", "ACH_Mushroom30",
        "ACH_GoldenNeedle", "ACH_100Egg", "ACH_100Mineral", "ACH_15Spell", "ACH_500Derivative",
        "ACH_1000Derivative", "ACH_2000Derivative", "ACH_300Dew", "ACH_200TimeExplode",
        "ACH_Adrenaline", "ACH_DayNight", "ACH_Golden", "ACH_Machine", "ACH_Meteorite", "ACH_Miasma",
        "ACH_Prison", "ACH_Rabbit", "ACH_Slime", "ACH_Sour", "ACH_Stone", "ACH_Twilight",
    };

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 当前是否可以解锁成就：Steam 已启动
    /// </summary>
    public bool CanUnlockAch()
    {
        return SteamIntegration.instance != null && SteamClient.IsValid;
    }

    /// <summary>
    /// 成就是否已解锁；Steam 没有启动时视为未解锁
    /// </summary>
    public bool IsAchUnlock(string achId)
    {
        if (!CanUnlockAch())
        {
            return false;
        }
        return SteamIntegration.instance.IsThisAchievementUnlocked(achId);
    }

    /// <summary>
    /// 解锁成就。needCheck 为 true 时先查询，已解锁的不再重复解锁；调用前已经查过的传 false
    /// </summary>
    public void UnlockAch(string achId, bool needCheck = true)
    {
        if (!CanUnlockAch())
        {
            Debug.Log("没有初始化steam！成就 " + achId + " 未解锁");
            return;
        }
        if (needCheck && IsAchUnlock(achId))
        {
            return;
        }
        SteamIntegration.instance.UnLockAchievement(achId);
    }

    /// <summary>
    /// 清除全部成就（作弊器用）
    /// </summary>
    public void AllClear()
    {
        if (!CanUnlockAch())
        {
            Debug.Log("没有初始化steam！");
            return;
        }
        foreach (string achId in AllAchID)
        {
            SteamIntegration.instance.ClearAchievementStatus(achId);
        }
    }
}
