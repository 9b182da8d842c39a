/*
 * Declares the plain serializable containers for saved state: player settings, plus one snapshot
 * class per game manager, which are read and written through ES3 under keys such as "MapManager".
 * Each class carries only public fields and has no behaviour, so restoring the state is left to
 * the code that loads it. Field initializers, as in Class_Setting, set the values a newly
 * constructed instance starts with; a loaded instance takes the stored values instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

// 注册游戏存档
// *警示: 如果继承了MonoBehavior会导致出问题
[Serializable]
public class Class_GameSave
{
}
/// <summary>
/// A new instance starts with every toggle off, LanguageIndex 0, DerivativeMaxNum 5 and each volume
/// at 50.
/// </summary>
[Serializable]
public class Class_Setting
{
    public int LanguageIndex;
    public bool isExplosionChanceDisplay;
    public bool isNeedShortcut;
    public bool isShowShortcutTip;
    public bool isDrawDependOnSeed;
    public bool isFreeDragScreen;
    public bool CloseMoneyVFX;
    public bool CloseDerivativeBagVFX;
    public int DerivativeMaxNum = 5;
    public int ViewModeIndex = 2; // 0表示低清晰度，1表示中等清晰度，2表示高清晰度
    public Vector2Int Resolution = new Vector2Int(1920, 1080); // 1920x1080
    public int MaxFPSIndex = 1; // 0表示30fps，1表示60fps
    public float MainVolume = 50;
    public float MusicVolume = 50;
    public float SoundVolume = 50;
}
/// <summary>
/// The arrays and collections in this snapshot have no initializer, so they are null on a fresh
/// instance until the saving code fills them.
/// </summary>
[Serializable]
public class Class_GameFlowManagerSave
{
    public int GameStage;
    public int EndlessStage;
    /// <summary>
    /// GameFlowManager has a field of the same name, which LoadGame sets to true when a new game
    /// starts with an empty seed string; otherwise LoadGame fills its Seed from the entered string.
    /// </summary>
    public bool NeedRandomSeed;
    public int Seed;
    public bool IsPassed;
    public ulong[] RandomState;
    public int RandomCounter;
    public int Money;
    public int ContinuousSaftyRound;
    public int TimeLabelLimit;
    public int NowRoundTimeLabel;
    public int TempTimeLabelLimit;
    public int ProtectTimeExplode;
    public bool isYearTimeExplodeShiled;
    public int RemainTempTimeLabelLimit;
    public int HealthLimit;
    public bool IsHealthLimitTempChange;
    public int HealthLimitOffset;
    public int HealthTempOffset;
    public int Health;
    public int TempRoundNum;
    public int TempYearNum;
    public int PassedRounds;
    public int PassedYears;
    public int NowStageYear;
    public int GoalNeedMoney;
    public float KPIMultiplier;
    public int[] PulledCounterLabel;

    public int ThisRoundPlacedItemNum;
    public int ThisRoundConsumeNum;
    public int ThisRoundSpellNum;
    public int PlacedItemNum;
    public int ConsumeNum;
    public int TransferedInsectsNum;
    public int ThisRoundInsectANDFungiNum;
    public int InsectANDFungiNum;
    public int ThisRoundHealthSub;
    public int ThisRoundDerivativeNum;
    public int ThisYearHealthAdd;
    public int ThisYearDerivativeNum;
    public int DerivativeNum;
    public int TimeExplodeNum;
    public int TimeExplodeResultTimes;
    public int ThisRoundActivatedTimeLabel;
    public int DrawTimes;
    public int PlayTimes;
    public int ConsumeTimes;
    public int RoundEndTimes;
    public int RoundBeginTimes;
    public int TimeExplodeTimes;
    public int TimeSafeTimes;
    public int PlaceTimes;
    public int DestroyTimes;
    public int GrowTimes;
    public int HarvestTimes;
    public int YearBeginTimes;
    public int YearEndTimes;
    public PendantInfo Disaster;
    public bool isDisasterYear;
    public bool isBoss;
    public int BossYear;  // 0代表不是boss轮
    public float WholeGameKPIMultiplier;
    public float WholeGameKPIDisasterMultiplier;
    public List<bool> TimeScaleAward_IsUpgrade;
    public List<int> TimeScaleAward_ForbiddenRound;
    public List<int> TimeScaleAward_ForbiddenYear;
    public bool isEndlessMode;
}
[Serializable]
public class Class_BagManagerSave
{
    public List<CardInfo> BagCardInfos;
    public Dictionary<string, int> Derivatives;
    public bool IsInOtherUI;
    public bool _canDraw;
}
[Serializable]
public class Class_CardManagerSave
{
    public int CannotPlayCard;
    public int BackBagNum;
    public List<CardInfo> HandCards;
    public List<CardInfo> DiscardCards;
}
[Serializable]
public class Class_PendantManagerSave
{
    public List<PendantInfo> allPendant;
    public List<int> PendantLevelMaxNum;
    public Dictionary<string,int> RepeatNum;
    public List<int> PendantLevelNowNum;
    public HashSet<string> HaveGainPendantID;
    public HashSet<string> HaveGainDisasterID;
}
[Serializable]
public class Class_BuffManagerSave
{
    /// <summary>
    /// Buff entries are stored as unnamed tuples; the meaning of each int and bool element comes
    /// from the code that fills them.
    /// </summary>
    public List<(BuffInfo, int, bool)> YearBuffs;
    public List<(BuffInfo, int, bool)> RoundBuffs;
    public List<(BuffInfo, int)> DrawBuffs;
    /// <summary>
    /// Element names such as CardName and Peak exist only in C# source; at runtime the fields are
    /// Item1, Item2 and so on.
    /// </summary>
    public (string CardName, int Peak) NextDrawCondition;
    public (string CardName, bool IsLarger, int Num) NextDrawPeak;
    public List<string> NextDrawTimeExplodeResults;
    public List<string> ThisRoundTimeExplodeResults;
    public List<(string, int)> NextEveryRoundResults;
}
[Serializable]
public class Class_LandManagerSave
{
    public int ExpandLandCostIndex;
    public List<LandSaveData> LandList;
    public int Row;
    public int Colume;
    public int GlobalGrowPeriod;
    public int RoundMaxHarvestCount;
}

/// <summary>
/// One land cell as saved: its x and y position, whether it is active, and the card placed on it.
/// </summary>
[Serializable]
public class LandSaveData
{
    public int x;
    public int y;
    public bool isActive;
    public CardInfo item;
}
[Serializable]
public class Class_MapManagerSave
{
    public List<PendantInfo> BossData;
    public Dictionary<Vector2Int, List<Vector2Int>> Map;
    public List<MapNode> Nodes;
    public Dictionary<Vector2Int, (bool, bool)> MapNodesActive;
    /// <summary>
    /// LoadGame reads this when the saved node type is Event, to rebuild that event's page.
    /// </summary>
    public string EventID;
    public Vector3 ContentPos;
    public List<string> UsedEventID;
    public int NowNodeIndexX;
    public float NowNodePosX;
    public MapNodeType NowNodeType;
    public int[] NowEndlessTypeRate;
    public PendantInfo NextBossData;
}
[Serializable]
public class Class_AwardSave
{
    public float[] NowPendantPossibility;
    public float[] NowCardPossibility;
}
