/*
 * Serializable records of a finished run: per-tile land state, per-node logs, and a run summary
 * that builds a one-line localized abstract for listings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization;

[Serializable]
public class RecordLandSave
{
    public int x;
    public int y;
    public bool isActive;
    public string itemID;
}

[Serializable]
public class NodeRecord
{
    /// <summary>
    /// Whether this node was shown as unknown is kept apart from its real type.
    /// </summary>
    public MapNodeType Type;
    public string Log;
    public bool IsUnknow;
    public void Init(MapNodeType type, bool isUnknow = false)
    {
        Type = type;
        Log = "";
        IsUnknow = isUnknow;
    }

    public void AppendLog(string log)
    {
        // Each call adds one line ending in a newline; a null Log acts as empty in string
        // concatenation.
        Log = Log + log + "\n";
    }
}

[Serializable]
public class Class_GameRecord
{
    //游戏记录类
    public DateTime GameDate;                       //游戏结束时间
    public bool IsPassed;                           //游戏是否通关
    public string CharacterID;                      //人物ID
    public int PassedYear;                          //过了最后一年
    public int Score;                               //一局游戏的积分
    public int JobIndex;                            //职业数值
    public float RealTime;                          //运行时间
    public string Seed;                             //种子
    public long Income;                             //团队收益
    public int TotalKPI;                            //总KPI
    public int DifficultyIndex;                     //难度列表序号
    public bool IsPredict;                          //本局游戏是否开启卜算
    public string BeginEffectID;                    //开局圣地ID
    public List<string> Pendants;                   //开局卡包附赠卡片ID
    public Dictionary<string, int> RepeatNum;
    public List<string> Cards;
    public Dictionary<string, int> Derivatives;
    public List<RecordLandSave> LandSaves;          //存储地块状态
    public List<NodeRecord> NodeRecords;            //存储节点记录

    /// <summary>
    /// Joins the end date, the localized character name from the "UI" table under "Character-" +
    /// CharacterID + "Name", and the "AnyYear" string used as a format with PassedYear as {0}.
    /// </summary>
    public string GetAbstract()
    {
        StringBuilder sb = new StringBuilder();
        // '/' in a custom format is the culture's date separator, so the output can differ by
        // culture.
        sb.Append(GameDate.ToString("yyyy/MM/dd HH:mm"));
        sb.Append("    ");
        sb.Append(LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Character-" + CharacterID + "Name"));
        sb.Append("  ");
        sb.AppendFormat(LocalizationSettings.StringDatabase.GetLocalizedString("UI", "AnyYear"), PassedYear);
        return sb.ToString();
    }
}
