/*
 * Draws one row of the end summary. SetData takes the row's value and score and reads the
 * localized format string. InitDisplay collapses the row horizontally and clears its text. Display
 * scales the row back out with a sound, while Display_UIText_Reveal reveals the formatted text.
 * CompleteAni jumps both animations to their end. SetData must run before Display, because Display
 * formats with the FormatContent that SetData fills.
 */
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

[System.Serializable]
public class DisplayHandle
{
    public string UnitName;
    public string FormatString;
    public string Data;
    public int BaseScore;
    public float MultiScore;
    public int NowScore;
    public UnityEvent ActionEvent;
}
public class Summary_Entry : MonoBehaviour
{
    public Vector3 OriginScale;
    public float Duration_FrameOut;

    public string FormatContent;

    public LocalizedString LocalizedFormatContent;

    private string Data;
    [Header("引用")]
    public Display_UIText_Reveal Text_Reveal;
    public TextMeshProUGUI TMP;


    public TextMeshProUGUI TMP_Score;

    public GameObject GO_Score;
    private int NowScore;
    private void Start()
    {
    }
    Sequence seq;
    public void CompleteAni()
    {
        if (seq != null && seq.IsActive())
        {
            seq.Complete();
        }
        Text_Reveal.CompleteAni();
    }
    public void SetData(string data,int score,float multi)
    {
        // Overwrites the Inspector's FormatContent on every call. The format needs a {0} slot for
        // Data.
        FormatContent = LocalizedFormatContent.GetLocalizedString();
        Data = data;
        NowScore = score;
        // For example, score 120 with multi 1.5 gives "+120<size=15>(x1.5)</size>". A score of
        // zero or less leaves the score text empty.
        if (NowScore > 0)
        {
            TMP_Score.text=string.Format("+{0}<size=15>(x{1})</size>", NowScore, multi);
        }
        else
        {
            TMP_Score.text = "";
        }
    }

    [Button]
    public void InitDisplay()
    {
        // Only x is zeroed, so Display can grow the row sideways back to OriginScale.x.
        transform.localScale =new Vector3(0,OriginScale.y, OriginScale.z);
        GO_Score.SetActive(false);
        TMP.text = "";
    }
    [Button]
    public void Display(float delay = 0)
    {
        // The previous sequence is killed so a repeated Display restarts from the interval instead
        // of stacking tweens.
        if (seq != null && seq.IsActive())
        {
            seq.Kill();
        }
        seq = DOTween.Sequence();
        seq.AppendInterval(delay);
        seq.Append(transform.DOScaleX(OriginScale.x, Duration_FrameOut).SetEase(Ease.OutBack));
        // The callback is joined to the scale tween, so the sound plays when the row starts
        // growing, after the delay.
        seq.JoinCallback(()=> 
        FMODUnity.RuntimeManager.PlayOneShot("event:/Summary/Outline"));
        // The reveal gets delay plus Duration_FrameOut as its time argument.
        Text_Reveal.Display(string.Format(FormatContent, Data), Duration_FrameOut+delay);
    }
}
