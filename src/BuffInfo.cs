/*
 * Builds a buff from either a behaviour's Result strings or one comma-separated string, keeping
 * its range, condition, value name and goal value in one tuple. A buff is global when its range is
 * Global or contains Next (and, for the string form, CardCollection). Add and Remove send global
 * buffs to BuffManager and others to each land in AffectLands.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BuffInfo
{
    [SerializeField]public (string rangeString, string condition, string valueName, string goalValue) BuffString;
    public List<Land> AffectLands;

    public bool IsGlobal;
    public bool IsChangeVal => BuffString.valueName != "";

    public BuffInfo(BehaviourInfo behaviour)
    {
        foreach (var item in behaviour.Result)
        {
            // Drops the first five characters and the last one, then needs at least four comma
            // fields; each item overwrites BuffString, so the last item's fields remain, while
            // IsGlobal stays true once any item sets it.
            var strinf = item.Substring(5, item.Length - 6).Split(',');
            BuffString = (strinf[0], strinf[1], strinf[2], strinf[3]);

            if (strinf[0]=="Global" ||strinf[0].Contains("Next"))
            {
                IsGlobal = true;
            }
        }
    }

    public BuffInfo(string input)
    {
        var strinf = input.Split(',');

        // Any other count keeps only the first two fields with empty value fields, so IsChangeVal
        // is false; at least two fields are needed.
        if (strinf.Length==4)
        {
            BuffString = (strinf[0], strinf[1], strinf[2], strinf[3]);
        }
        else
        {
            BuffString = (strinf[0], strinf[1], "", "");
        }

        if (strinf[0] == "Global" || strinf[0].Contains("Next")  || strinf[0].Contains("CardCollection"))
        {
            IsGlobal = true;
        }
    }

    /// <summary>
    /// Non-global buffs need AffectLands assigned before this call.
    /// </summary>
    public void Add()
    {
        if (IsGlobal)
        {
            BuffManager.instance.AddBuff(this);
        }
        else
        {
            foreach (var item in AffectLands)
            {
                item.AddBuffEffect(this);
            }
        }
    }
    
    public void Remove(bool needDeleteSelf = false)
    {
        if (IsGlobal)
        {
            BuffManager.instance.RemoveBuff(this);
        }
        else
        {
            // Clearing after removal makes a repeated Remove touch no lands.
            if (AffectLands == null) return;

            foreach (var item in AffectLands)
            {
                item.RemoveBuffEffect(this, needDeleteSelf);
            }
            AffectLands.Clear();
        }
    }
}
