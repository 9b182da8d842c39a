/*
 * Shows health as a fraction on an MMProgressBar with a "health/limit" label, switches the bar
 * between shielded and normal looks, and fades a hover tip built from localized strings. Only an
 * instance marked isMainDisplay loads those strings and runs Init in Start. The remembered
 * ShieldState decides whether a shield change is applied and whether a health drop sets the fill
 * helper's alpha to 0.
 */
using UnityEngine;
using MoreMountains.Tools;
using DG.Tweening;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using NaughtyAttributes;

public class UI_Disp_HealthBar : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
{
    public float Duration = 0.2f;
    public float Value ;


    public MMProgressBar Bar;
    public UI_Disp_KPI_SliderColor Green;
    public Sprite HealthFill_Green;
    public Sprite HealthFill_Blue;
     public TextMeshProUGUI TMP_Health;
     
     private Tweener FillTweener;

     public Sequence HealthShieldSeq;

     public CanvasGroup Tip;
     public TextMeshProUGUI TipText;
     private string Str_HealthShield;
     private string Str_TimeExplode;
     private Tweener TipAlpha;
     
     public bool isMainDisplay;
     
     private float oldValue;
     /// <summary>
     /// Changes only through HealthShieldSetState, which ignores calls while GameFlowManager
     /// reports no health shield.
     /// </summary>
     private bool ShieldState=true;
     
     
     
     
     [Header("每年的时间爆炸护盾")]
     public Animator Ani_HealthShield;

     public Image BarBG;
     public Sprite BarBG_Normal;
     public Sprite BarBG_Shield;
    void Start()
    {
        if (isMainDisplay)
        {
            Init();
            Str_HealthShield = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "HealthTip-Shield");
            Str_TimeExplode = LocalizationSettings.StringDatabase.GetLocalizedString("Entry", "Entry-5");
            UpdateTip();
        }
    }

    public void UpdateTip()
    {
        if (Tip != null)
        {
            // The tip is the localized label followed by rich text: a sprite glyph and the
            // HealthPunish amount in bold colour, e.g. "-5" for a punish of 5.
            TipText.text = Str_TimeExplode + string.Format( "：<sprite=0> <b><color=#FF4646>-{0}</color></b>", GameFlowManager.instance.HealthPunish);
            // The shield note shows when ProtectTimeExplode plus one for an active yearly shield
            // is above 0, e.g. 0 protections with the yearly shield gives 1.
            if (GameFlowManager.instance.ProtectTimeExplode + (GameFlowManager.instance.isYearTimeExplodeShiled ? 1 : 0)  > 0)
            {
                TipText.text += "<size=30>(" + Str_HealthShield + ")</size>";
            }
        }
    }
    public int TestVal1,TestVal2;
    [Button]
    public void Test()
    {
        SetFillValue(TestVal1,TestVal2);
    }
    public void SetFillValue( float health, float healthLimit)
    {
        // e.g. 30 over 120 gives 0.25; with healthLimit 0 the float division yields Infinity, or
        // NaN when health is also 0.
        float Val=health / (float)healthLimit;
        oldValue = Value;
        Value = Val;
        UpdateFillView(health,healthLimit);
    }
    public void UpdateFillView(float health, float healthLimit)
    {
        Bar.UpdateBar(Value,0f,1f);
        TMP_Health.text =
            string.Format("{0}/{1}", health, healthLimit);
       
        // Only a decrease while the shield is off sets the fill helper's alpha to 0; gains and
        // equal values leave it as is.
        if (oldValue > Value)
        {
            if (!ShieldState)
            {
               Green.SetAlpha(0);
               
            }
        }

    }

  
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (Tip==null)
        {
            return;
        }
        
        UpdateTip();
        TipAppear();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (Tip==null)
        {
            return;
        }
        TipDisappear();
    }
    
    public void TipAppear()
    {

        
            if (TipAlpha != null && TipAlpha.IsActive())
            {
                TipAlpha.Kill();
            }

            // Killing the previous fade first lets a fast enter and exit reverse from the current
            // alpha.
            TipAlpha = Tip.DOFade(1, 0.1f).SetEase(Ease.Linear);
        


    }

    public void TipDisappear()
    {

           
            if (TipAlpha != null && TipAlpha.IsActive())
            {
                TipAlpha.Kill();
            }

            TipAlpha = Tip.DOFade(0, 0.1f).SetEase(Ease.Linear);


        
    }

    public void HealthShieldSetState(bool active)
    {
        // A repeat call with the current state returns at once, so the appear or disappear
        // animation is not replayed.
        if (ShieldState == active)
        {
            return;
        }

        if (!GameFlowManager.instance.HaveHealthShield)
        {
            return;
        }
        ShieldState = active ;
       
            Green.NeedUpdateWithAplha = !active;
           
        if (active)
        {
            BarBG.sprite = BarBG_Shield;
            Ani_HealthShield.Play("Shelter_Appear");
          
           Green.SetColor(new Color(233 / 255f, 233 / 255f, 233 / 255f, 1f));
           
           Green.SetSprite(HealthFill_Blue);
        }
        else
        {
            BarBG.sprite = BarBG_Normal;
            Ani_HealthShield.Play("Shelter_Disappear");
            Green.SetColor(new Color(1f, 1f, 1f, 1f));
            Green.SetSprite(HealthFill_Green);
        }
        UpdateTip();
    }
    /// <summary>
    /// Sets the look from HaveHealthShield alone without touching ShieldState, so the two can
    /// disagree until HealthShieldSetState runs.
    /// </summary>
    public void Init()
    {
  
        if (GameFlowManager.instance.HaveHealthShield)
        {
            BarBG.sprite = BarBG_Shield;
            Ani_HealthShield.Play("Shelter_Appear");
            Green.SetColor(new Color(233 / 255f, 233 / 255f, 233 / 255f, 1f));
           
            Green.SetSprite(HealthFill_Blue);
        }
        else
        {
            BarBG.sprite = BarBG_Normal;
            Ani_HealthShield.Play("Shelter_Disappear");
            Green.SetColor(new Color(1f, 1f, 1f, 1f));
            Green.SetSprite(HealthFill_Green);
        }
        UpdateTip();
    }
}
