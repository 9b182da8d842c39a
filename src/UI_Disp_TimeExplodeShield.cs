/*
 * Turns the shield indicator on or off from OnTimeExplodeShieldChange events. The hasShield flag
 * makes only transitions act: a positive value while unshielded shows a message, fades the circle
 * to blue and swaps the outline. A negative value while shielded reverses this, and zero or a
 * repeated sign is ignored. Each transition refreshes the health bar tip.
 */
using DG.Tweening;
using Manager;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public class UI_Disp_TimeExplodeShield : MonoBehaviour
{

    public Image RedCircle;
    public Outline RedOutline;
    public Color Color_HasnotShield_Red;
    public Color Color_HasShield_Blue;
    public Color Color_HasShield_Outline;
    public Color Color_HasnotShield_Outline;
    public UI_Disp_HealthBar HealthBar;
    public float Duration;
    
    private bool hasShield;
    private Sequence seq;

    private void Start()
    {
        EventManager.AddListener<OnTimeExplodeShieldChange>(ChangeTimeExplodeShield);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<OnTimeExplodeShieldChange>(ChangeTimeExplodeShield);
    }

    public void ChangeTimeExplodeShield(OnTimeExplodeShieldChange evt)
    {
        if (evt.Value > 0 && !hasShield)
        {
            Message.instance.AddMessage(LocalizationSettings.StringDatabase.GetLocalizedString("UI",tableEntryReference:"Message-ThisRoundNoTEPunish"));
            hasShield = true;
            // Killing the running fade makes a quick reversal start from the current circle color;
            // the outline color changes at once, and only the fill fades over Duration.
            if(seq != null && seq.IsActive())
            {
                seq.Kill();
            }
            seq = DOTween.Sequence();
            seq.Append(RedCircle.DOColor(Color_HasShield_Blue, Duration).SetEase(Ease.InQuad));
            RedOutline.effectColor = Color_HasShield_Outline;
            HealthBar.UpdateTip();
        }
        else if (evt.Value < 0 && hasShield)
        {
            hasShield = false;
            if(seq != null && seq.IsActive())
            {
                seq.Kill();
            }
            seq = DOTween.Sequence();
            seq.Append((RedCircle.DOColor(Color_HasnotShield_Red, Duration).SetEase(Ease.InQuad)));
            RedOutline.effectColor = Color_HasnotShield_Outline;
            HealthBar.UpdateTip();
        }
    }
}
