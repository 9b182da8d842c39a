/*
 * Holds one bag skin's display data and unlock state, filled in one step by Init, with unlocking
 * read as either an int flag or a star requirement.
 */
using UnityEngine;

[System.Serializable]
public class Class_BagSkin
{
    public string SkinName;
    public string Name;
    public bool IsFavorite;
    public string Controduction;
    [Header("解锁相关")]
    public int UnLocked; // 是否已解锁
    public string UnlockCondition; // 解锁条件
    public int StarCount; // 解锁所需星级

    /// <summary>
    /// A star count of zero or less means the skin is not unlocked by stars.
    /// </summary>
    public bool UnlockByStar => StarCount > 0;
    /// <summary>
    /// Only the value 1 counts as unlocked.
    /// </summary>
    public bool isUnLocked => UnLocked == 1;

    public void Init(string skinName, string name, int unlock, bool isFavorite, string unlockCondition, int starCount, string controduction)
    {
        SkinName = skinName;
        Name = name;
        UnLocked = unlock;
        IsFavorite = isFavorite;
        UnlockCondition = unlockCondition;
        StarCount=starCount;
        Controduction = controduction;
    }
}
