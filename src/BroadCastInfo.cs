/*
 * Serializable record holding two strings, two colors and a flag, filled by one constructor so
 * instances can be built in code or edited in the inspector.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using Newtonsoft.Json;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

[System.Serializable]
public class BroadCastInfo
{
    public string Count;
    public string Name;
    public Color beginColor;
    public Color LightColor;
    public bool isBgein;

    public BroadCastInfo(string Count, string Name, Color beginColor, Color lightColor, bool isBgein)
    {
        this.Count = Count;
        this.Name = Name;
        this.beginColor = beginColor;
        // No this. prefix is needed here because the parameter lightColor differs in case from the
        // field.
        LightColor = lightColor;
        this.isBgein = isBgein;
    }
}
