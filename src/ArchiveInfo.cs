/*
 * Serializable archive record: a name, two flags and accumulated play time.
 */
using Manager;
using UnityEngine;

[System.Serializable]
public class ArchiveInfo // 存档信息
{
    public string Name;
    public bool NeedGuide;
    public bool canUploadData;
    public float TotalGameTime;
}
