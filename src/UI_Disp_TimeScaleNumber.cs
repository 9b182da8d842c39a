/*
 * Displays a time-scale number that pulses in colour and scale on Appear and dims on Disappear.
 * isAppear makes repeated calls of either method do nothing, and each call kills the previous
 * sequence first.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_Disp_TimeScaleNumber : MonoBehaviour
{
    public int num;

    Sequence seq;
    private TextMeshProUGUI TMP;
    bool isAppear = false;
    private void Awake()
    {
        TMP = GetComponent<TextMeshProUGUI>();
    }


    public void SetText(int num)
    {
        if (TMP == null) TMP = GetComponent<TextMeshProUGUI>();
        this.num = num;
        
        TMP.text = num.ToString();
    }

    public void Disappear()
    {
        if (!isAppear) return;
        isAppear = false;
        
        if (seq != null && seq.IsActive()) seq.Kill();
        seq = DOTween.Sequence();
        seq.Append(TMP.DOColor(new Color(153f / 255f, 129f / 255f, 112f / 255f), .1f));

        transform.localScale=Vector3.one;

    }

    public void Appear()
    {
        if (isAppear) return;
        isAppear = true;
        
        if (seq != null && seq.IsActive()) seq.Kill();
        seq = DOTween.Sequence();
        seq.Append(TMP.DOColor(new Color(208f / 255f, 188f / 255f, 188f / 255f), .4f));

        seq.Join(transform.DOScale(1.4f, .25f).SetEase(Ease.OutSine));
        // Append starts after the 0.4 s colour fade, so the scale drops back to 1 between 0.4 s
        // and 0.55 s.
        seq.Append(transform.DOScale(1f, .15f).SetEase(Ease.OutSine));
        
    }
}
