/*
 * Serializable data holders: a named group of pendants, and a level's experience threshold with
 * the card and pendant IDs it unlocks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Class_PendantCollection
{
    public string Name;
    public List<PendantInfo> Pendant = new List<PendantInfo>();
    public Class_PendantCollection()
    {

    }
}

[Serializable]
public class Class_UnlockLevel
{
    public int Level;
    public int NextLevelExp;
    public List<string> UnlockCardID;
    public List<string> UnlockPendantID;
}
