using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mutable per-effect record; AffectedCards starts empty, never null.
/// </summary>
public class EffectResultData //用于暂时储存Effect结果
{
    public string Result; //结果
    public List<CardInfo> AffectedCards = new List<CardInfo>(); //被影响的卡片
    public int MoneyChange; //金钱变化
    public bool TriggeredCombo = false; //触发了连击
    public string Log; //日志
}
