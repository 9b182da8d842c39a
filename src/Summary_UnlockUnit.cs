/*
 * Displays one unlocked item. SetData stores the type, prefix and content key, then builds the
 * text as the prefix followed by the name looked up for that type. It tints the frame, header and
 * text with the given color and moves the firework effect to a random horizontal spot. Display
 * activates the object with a pop-in delay and schedules the firework 0.1 after that delay.
 * CompleteAni finishes the pop-in and halts the firework.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public class Summary_UnlockUnit : MonoBehaviour
{
    public TextMeshProUGUI TMP_Content;
    public Image Frame;
    public Image Header;
    public Disp_Appear_Pop PopUp;
    public ParticleSystem VFX_Firework;
    public Transform Rect_VFX;

    private string str_Content;
    private string str_Header;
    public UnlockType unlockType;

    Tween tweener_Firework;

    public void SetData(UnlockType type, Color color,string header, string content)
    {
        str_Header = header;
        str_Content = content;
        // unlockType must be set before GetContentResult runs, because that lookup branches on it.
        unlockType = type;
        TMP_Content.text = str_Header + GetContentResult();
        Frame.color = color;
        Header.color = color;
        TMP_Content.color = color;
        // The int overload of Random.Range excludes the upper bound, so x falls between -373 and
        // 315.
        float x = Random.Range(-373, 316);
        Rect_VFX.localPosition = new Vector2(x, Rect_VFX.localPosition.y);
    }

    /// <summary>
    /// Card and Pendant look up "&lt;content&gt;-Name" in their own tables. Skin and BeginEffect
    /// look up the raw key in the BagSkin and BeginEffect tables. Character looks up
    /// "CharacterName-&lt;content&gt;" in the UI table. Any other type gives an empty string.
    /// </summary>
    string GetContentResult()
    {
        string result = "";
        switch (unlockType)
        {
            case UnlockType.Card:
                result = LocalizationSettings.StringDatabase.GetLocalizedString("Card", str_Content + "-Name");
                break;
            case UnlockType.Pendant:
                result = LocalizationSettings.StringDatabase.GetLocalizedString("Pendant", str_Content + "-Name");
                break;
            case UnlockType.Skin:
                result = LocalizationSettings.StringDatabase.GetLocalizedString("BagSkin", str_Content);
                break;
            case UnlockType.BeginEffect:
                result = LocalizationSettings.StringDatabase.GetLocalizedString("BeginEffect", str_Content);
                break;
            case UnlockType.Character:
                result = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "CharacterName-"+str_Content);
                break;
        }
        return result;
    }

    public void Display(float delay = 0)
    {
        PopUp.Delay = delay;
        gameObject.SetActive(true);
        // Kills a firework call still pending from an earlier Display so that the firework plays
        // only once.
        if (tweener_Firework != null && tweener_Firework.IsActive()) {
            tweener_Firework.Kill();
        }
        tweener_Firework = DOVirtual.DelayedCall(delay + 0.1f, () => VFX_Firework.Play());
    }

    public void CompleteAni()
    {
        // Completing the pending call plays the firework at once, and Stop then halts its
        // emission, so skipping ahead leaves no firework running.
        if (tweener_Firework != null && tweener_Firework.IsActive()) {
            tweener_Firework.Complete();
        }
        VFX_Firework.Stop();
        PopUp.CompleteAni();
    }
}
