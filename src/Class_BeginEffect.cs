/*
 * Holds a begin effect's text and unlock state; unlocked only when UnLocked is 1.
 */
using UnityEngine;
[System.Serializable]
public class Class_BeginEffect
{
    public string ID;
    public string EffectDescription;
    public string EffectString;
    [Header("解锁相关")]
    public int UnLocked; // 是否已解锁
    public string UnlockCondition; // 解锁条件
    public int StarCount; // 解锁所需星级

    public bool UnlockByStar => StarCount > 0;
    public bool isUnLocked => UnLocked == 1;
}
