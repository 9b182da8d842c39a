using System.Collections.Generic;

/// <summary>
/// KPI 配置表（DataManager.LoadJsonToKPI 反序列化）。
/// </summary>
public class KPIData
{
    /// <summary>
    /// Field names must match the JSON keys for deserialization to fill them.
    /// </summary>
    public List<List<int>> YearDatas;               //每年各回合的KPI
    public List<int> BossKPI;                       //Boss年KPI
    public List<float> ForeseeKPIMultiplier;        //预知模式KPI倍率
    public List<float> ForeseeBossKPIMultiplier;    //预知模式Boss年KPI倍率
}
