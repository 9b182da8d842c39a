/*
 * Holds a per-name evolution chance and an ordered chain of names. JudgeEvolution rolls
 * CommonFunc.RandomInt(1,100) against a name's chance, and GetNextName returns the following name
 * in the chain.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;
using System;

[Serializable]
public class ChickenPossibility
{
    public string Name;
    public int Possibility;
}

[CreateAssetMenu(fileName = "Data", menuName = "Data/ChickenPossibility", order = 2)]
public class ChickenPossibilityData : ScriptableObject
{
    public List<ChickenPossibility> chickenPossibilities;
    public List<string> chickenNames;
    public int FindPossibility(string name)
    {
        foreach(ChickenPossibility chickenPossibility in chickenPossibilities)
        {
            if(chickenPossibility.Name == name)
            {
                return chickenPossibility.Possibility;
            }
        }
        // Names with no entry get a chance of 0.
        return 0;
    }

    public bool JudgeEvolution(string name)
    {
        if(!name.Contains("鸡")) { return false; }
        int rand = CommonFunc.RandomInt(1,100);
        Debug.Log("鸡进化随机数：" + rand.ToString());
        int possibility = FindPossibility(name);
        // Example: a chance of 30 succeeds when the roll is 30 or less.
        if(rand <= possibility)
        {
            return true;
        }
        return false;
    }

    public string GetNextName(string name)
    {
        int index = chickenNames.IndexOf(name);
        // Returns the entry after the match; a name not in the list gives index -1, so the first
        // entry is returned.
        return chickenNames[index + 1];
    }
}
