/*
 * Holds designer-edited difficulty settings as a Unity ScriptableObject asset, with one
 * DifficultyDataClass entry per difficulty level; NaughtyAttributes Label attributes give each
 * field its inspector caption.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

[System.Serializable]
public class DifficultyDataClass
{
    [Label("难度ID")] public string ID;
    [Label("描述")] public string Description;
    [Label("血量 NL")] public int Health;
    [Label("时间爆炸惩罚 L")] public int HealthPunish;
    [Label("地图结点生成概率 L")] public int[] MapTypeRate;
    [Label("初始地块序号 NL")] public int[] OriginLandIndex;
    [Label("卡包价格 L")] public int[] CardPackPrices;
    [Label("挂件价格 L")] public int[] PendantPrices;   
    [Label("刷新价格增长 L")] public int RefreshPriceInterval;
    [Label("回血价格 L")] public int HealthPrice;
    [Label("回血价格增长值 L")] public int HealthPricePlusInterval;
    [Label("KPI灾年系数 L")] public List<float> KPIDisasterMultiplier;
    [Label("KPI每层系数 L")] public List<float> KPIStageMultiplier;
    [Label("时间爆炸护盾 L")] public bool HaveHealthShield;
    [Label("年终奖Boss奖励金币 L")] public int[] BossAwardMoney;
    [Label("年终奖灾年奖励金币 L")] public int[] DisasterAwardMoney;
    [Label("年终奖普通年奖励金币 L")] public int[] NormalAwardMoney;
    [Label("灾年阶段起始点")] public int DisasterStageStart;
    [Label("Boss阶段起始点")] public int BossStageStart;
}

/// <summary>
/// Adds a Data/DifficultyData entry to the asset creation menu, so the list can be filled in the
/// editor.
/// </summary>
[CreateAssetMenu(fileName = "Data", menuName = "Data/DifficultyData", order = 2)]
public class DifficultyData : ScriptableObject
{
    [Header("NL:读档无需读取  L:读档无需读取")]
    public List<DifficultyDataClass> DifficultyDatas;
}
