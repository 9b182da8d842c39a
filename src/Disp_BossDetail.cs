/*
 * Fills and shows a boss pendant's detail panel, optionally with a preview card. SetData fills the
 * texts and looks up the preview card. Appear and Disappear toggle visibility and share one delay
 * tween, so a Disappear before the delay ends cancels the card's appear animation.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class Disp_BossDetail : MonoBehaviour
{

    [Header("前端引用")] 
    public TextMeshProUGUI TMP_Name;
    public TextMeshProUGUI TMP_Desc;
    public Transform Pivot_CardDisp;
    
    public CanvasGroup CanvasGroup;
    public Disp_Card CardDisplay;
    
    
    private PendantInfo pendantInfo;
    
    private CardInfo SubCard;
    private bool hasSubCard;

    private Tween _appearDelayTween;
    
    public void SetData(PendantInfo pendantInfo)
    {
        this.pendantInfo = pendantInfo;
        TMP_Name.text = pendantInfo.Name;
        // Breaks the description after every full-width or ASCII semicolon and keeps the
        // semicolon.
        TMP_Desc.text = pendantInfo.EffectDescription.Replace("；", "； \n").Replace(";", "; \n");
        
        if (pendantInfo.TemplateEffectDescription.Contains("|"))
        {
            hasSubCard = true;
            // The segment after the first '|', up to any next one, is taken as the preview card's
            // name.
            SubCard=DataManager.instance.GetCardByName(pendantInfo.TemplateEffectDescription.Split('|')[1], false);
            CardDisplay.gameObject.SetActive(true);
            CardDisplay.UpdateView(SubCard,true);
            return;
        }

        hasSubCard = false;
        CardDisplay.gameObject.SetActive(false);
    }

    public void Appear()
    {
        CanvasGroup.alpha=1;
        if (!hasSubCard) return;
        CardDisplay.UpdateView(SubCard,true);
        if (_appearDelayTween != null && _appearDelayTween.IsActive()) _appearDelayTween.Kill();
        // Passing true runs the 0.6 s delay on unscaled time, so a paused or slowed time scale
        // doesn't hold the card back.
        _appearDelayTween=DOVirtual.DelayedCall(0.6f, () =>
        {
            CardDisplay.Appear(0);
        }, true);
    }

    public void Disappear()
    {
        CanvasGroup.alpha=0;
        if (_appearDelayTween != null && _appearDelayTween.IsActive()) _appearDelayTween.Kill();
        CardDisplay.Disappear(false);
    }
}
