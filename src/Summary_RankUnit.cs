/*
 * Builds one row of the rank list. SetData looks up the display name in the Card or Pendant table,
 * depending on isCard, using the key "<name>-Name". It also stores the formatted amount with a
 * sprite tag appended. Display stretches the row out horizontally and, once the stretch time has
 * passed, hands the stored amount text to Text_Reveal.
 */
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class Summary_RankUnit : MonoBehaviour
{
    [Header("引用")]
    public TextMeshProUGUI TMP_Name;
    [Header("引用")]
    public TextMeshProUGUI TMP_Money;
    public bool isCard;
    public Display_UIText_Reveal Text_Reveal;
    Sequence seq;
    public float Duration_FrameOut;

    public void CompleteAni(){
        if (seq != null && seq.IsActive())
        {
            seq.Complete();
        }
        Text_Reveal.CompleteAni();
    }


    public void SetData(string name, int money){
        if (isCard)
        {
            TMP_Name.text = LocalizationSettings.StringDatabase.GetLocalizedString("Card", name +"-Name");
        }else {
            TMP_Name.text = LocalizationSettings.StringDatabase.GetLocalizedString("Pendant", name +"-Name");
        }
        moneyContent = Common.CommonFunc.FormatNumber(money) + "<sprite=0>";
        TMP_Money.text = moneyContent;
    }

    /// <summary>
    /// Holds the text that Display reveals; until SetData runs, this default is what would appear.
    /// </summary>
    string moneyContent = "2154345<sprite=0>";

    [Button]
    public void InitDisplay(){
        transform.localScale = new Vector3(0, 1, 1);
        TMP_Money.text = "";
    }

    [Button]
    public void Display(float delay = 0) {
        // Rows hidden by SetData skip both the stretch and the reveal, so they stay at the zero
        // width set by InitDisplay.
        if (!gameObject.activeInHierarchy) {
            return;
        }
        if (seq != null && seq.IsActive()) {
            seq.Kill();
        }
        seq = DOTween.Sequence();
        seq.AppendInterval(delay);
        seq.Append(transform.DOScaleX(1, Duration_FrameOut).SetEase(Ease.OutBack));
        seq.JoinCallback(() => FMODUnity.RuntimeManager.PlayOneShot("event:/Summary/Outline"));
        // The reveal is scheduled by Text_Reveal itself, not by seq, so killing seq does not
        // cancel it.
        Text_Reveal.Display(moneyContent, delay + Duration_FrameOut);
    }
}
