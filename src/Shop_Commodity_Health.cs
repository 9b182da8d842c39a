/*
 * Sells healing in the shop: each purchase restores HealPercent of the maximum health. OriginSet
 * resets the item for a shop visit, pricing the first heal from HealthPrice and the increment from
 * HealthPlusInterval. Later heals cost Interval × (stage+1) × purchases × Discount. Purchase
 * refuses at full health or short money, charges through base.Purchase, heals, then raises the
 * price. The health bar follows OnHealthChange events, from Start until OnDestroy, and refreshes
 * on enable. Hover starts a timer that picks a free or paid hover state for the shop character.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using Manager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Settings;
using TMPro;

public class Shop_Commodity_Health : Shop_Commodity
{
    [Header("Health")] public float HealPercent;
    public int Interval;
    public int OriginPrice;

    public UI_Disp_HealthBar HealthBar;
    public CanvasGroup HealthBarCanvasGroup;

    public GameObject PriceUpTip;
    public GameObject FreeTip;

    Tweener HealthBarTweener;

    [SerializeField] private float hoverTime = 0.5f;
    private Coroutine hoverCoroutine;
    private bool frogStateChanged = false;

    /// <summary>
    /// base.Start runs first so the price label and hover scale are set before this price is shown.
    /// </summary>
    public override void Start()
    {
        base.Start();
        UpdatePrice();
        EventManager.AddListener<OnHealthChange>(OnHealthChange);
    }

    void OnDestroy()
    {
        EventManager.RemoveListener<OnHealthChange>(OnHealthChange);
    }

    private void OnHealthChange(OnHealthChange evt)
    {
        UpdateHealthView();
    }

    /// <summary>
    /// OnEnable can run before Start, so the bar is refreshed here as well as by the listener.
    /// </summary>
    void OnEnable()
    {
        UpdateHealthView();
    }

    /// <summary>
    /// Purchases since the last OriginSet; 0 selects the HealthPrice formula in SetPrice.
    /// </summary>
    private int times = 0;

    public void OriginSet()
    {
        times = 0;
        // SetPrice runs before Interval is read here, which is harmless because times 0 does not
        // use Interval.
        SetPrice();
        Interval = Shop_SharedItem.instance.HealthPricePlusInterval;
        PriceUpTip.SetActive(false);
        FreeTip.SetActive(true);
        UpdateHealthView();
    }

    public override void Purchase()
    {
        // Full health blocks the sale before money is checked, with its own failure state.
        if (GameFlowManager.instance.Health >= GameFlowManager.instance.HealthLimit)
        {
            Shop_SharedItem.instance.ChangeFrogState("HealthBuy-Fail");
            return;
        }

        // A free heal skips the money check.
        if (Price > 0 && GameFlowManager.instance.Money < Price)
        {
            CannotAffordMoney();
            return;
        }

        Shop_SharedItem.instance.ChangeFrogState("HealthBuy-Success");
        if (FreeTip.activeInHierarchy)
        {
            FreeTip.SetActive(false);
        }

        base.Purchase();

        // Heal is truncated, e.g. HealthLimit 50 × 0.25 = 12.5 heals 12; the source label comes
        // from the localized "Shop" entry.
        GameFlowManager.instance.ChangeHealth((int)(GameFlowManager.instance.HealthLimit * HealPercent),
            LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Shop"), false);
        UpdateHealthView();

        // Counting first makes the new price use the raised count, e.g. Interval 10, stage 1,
        // Discount 1 gives 20 after one buy and 40 after two.
        times++;
        SetPrice();
        PriceUpTip.SetActive(true);
    }

    public override void UpdatePrice()
    {
        TMP_Price.text = "<sprite=0>" + Price.ToString();
    }

    public override void SetPrice()
    {
        if (times == 0)
        {
            // Casting truncates the discounted price, e.g. 37.8 becomes 37.
            Price = (int)(Shop_SharedItem.instance.HealthPrice * (GameFlowManager.instance.GameStage + 1) *
                          Shop_SharedItem.instance.Discount);
        }
        else
        {
            Price = (int)(Interval * (GameFlowManager.instance.GameStage + 1) * times * Shop_SharedItem.instance.Discount);
        }

        UpdatePrice();
    }

    private void UpdateHealthView()
    {
        HealthBar.SetFillValue(GameFlowManager.instance.Health, GameFlowManager.instance.HealthLimit);
    }

    /// <summary>
    /// No interaction check here; the base handler applies it to the scale effect, but the timer
    /// starts regardless.
    /// </summary>
    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (hoverCoroutine == null)
        {
            hoverCoroutine = StartCoroutine(HoverTimer());
        }
        
        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (hoverCoroutine != null)
        {
            StopCoroutine(hoverCoroutine);
            hoverCoroutine = null;
        }
        frogStateChanged = false;
        base.OnPointerExit(eventData);
    }

    IEnumerator HoverTimer()
    {
        frogStateChanged = false;
        yield return new WaitForSeconds(hoverTime);
        if (!frogStateChanged)
        {
            if (Price == 0)
            {
                Shop_SharedItem.instance.ChangeFrogState("HealthHover-Free");
            }
            else
            {
                Shop_SharedItem.instance.ChangeFrogState("HealthHover");
            }
            frogStateChanged = true;
        }
        
        hoverCoroutine = null;
    }
    /// <summary>
    /// Fades the bar's canvas group to fully visible over 0.1 s, killing any fade in progress
    /// first.
    /// </summary>
    public void HealthBarAppear()
    {
        if (HealthBarTweener != null && HealthBarTweener.IsActive()) HealthBarTweener.Kill();

        HealthBarTweener = HealthBarCanvasGroup.DOFade(1, 0.1f).SetEase(Ease.InSine);
    }

    public void HealthBarDisappear()
    {
        if (HealthBarTweener != null && HealthBarTweener.IsActive()) HealthBarTweener.Kill();

        HealthBarTweener = HealthBarCanvasGroup.DOFade(0, 0.1f).SetEase(Ease.InSine);
    }
}
