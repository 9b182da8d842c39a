/*
 * A shop card pack that awards a card of at least guaranteeLevel when bought. OnEnable creates its
 * two FMOD event instances once and clears the purchased flag; Active re-shows a sold pack.
 * Purchase charges through base.Purchase, then plays its sound, shows the sold-out text, hides the
 * art and asks AwardManager for the card. Hovering shows the pack detail and starts a timer that
 * changes the shop character's state once after hoverTime. SetPrice replaces the price and resets
 * the label colour; ChangePrice adds to it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using FMODUnity;
using FMOD.Studio;
using TMPro;
using UnityEngine.UI;

public class Shop_Commodity_CardPack : Shop_Commodity_MouseRotate
{
    /// <summary>
    /// 该卡包最低保证的稀有度等级
    /// </summary>
    public int guaranteeLevel = 1;

    public Shop_Generate Generater;
    
    public Image Image_CardPack;

    public GameObject PriceUpTip;

    private bool IsPurchased;

    [Header("音效")]
    private EventInstance SFX_EnterORExit;
    private EventInstance SFX_Purchase;

    public EventReference SFX_EnterORExitEventPath;
    public EventReference SFX_PurchaseEventPath;

    [SerializeField] private float hoverTime = 0.5f;
    private Coroutine hoverCoroutine;
    private bool frogStateChanged = false;

    private void OnEnable()
    {
        // isValid guards keep re-enables from creating extra event instances; the same instances
        // are restarted on each use.
        if (!SFX_EnterORExit.isValid())
        {
            SFX_EnterORExit = RuntimeManager.CreateInstance(SFX_EnterORExitEventPath);
        }

        if (!SFX_Purchase.isValid())
        {
            SFX_Purchase = RuntimeManager.CreateInstance(SFX_PurchaseEventPath);
        }

        IsPurchased = false;
    }

    public override void Purchase()
    {
        if (IsPurchased) return;
        if (GameFlowManager.instance.Money < Price)
        {
            CannotAffordMoney();
            return;
        }

        base.Purchase();
        
        SFX_Purchase.start();

        IsPurchased = true;

        TMP_Price.text = "<size=90>" + Shop_SharedItem.instance.Str_SoldOut + "</size>";

        rectTransform.gameObject.SetActive(false);

        AwardManager.instance.AwardCard(guaranteeLevel);
    }

    public void Active()
    {
        IsPurchased = false;
        rectTransform.gameObject.SetActive(true);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (!Shop_SharedItem.instance.CanInteract)
        {
            return;
        }
        
        // Only one hover timer runs at a time; a second enter while it is pending does not start
        // another.
        if (hoverCoroutine == null)
        {
            hoverCoroutine = StartCoroutine(HoverTimer());
        }
        
        SFX_EnterORExit.start();

        // Detail is placed at the pack's world position and labelled with its guaranteed level.
        Shop_SharedItem.instance.DetailAppear(transform.position, BoxAwardType.CardPack, guaranteeLevel);


        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        // Exit has no interaction check, so the pending timer is always cancelled and the flag
        // cleared even when interaction is off.
        if (hoverCoroutine != null)
        {
            StopCoroutine(hoverCoroutine);
            hoverCoroutine = null;
        }
        frogStateChanged = false;
        
        Shop_SharedItem.instance.DetailDisappear();

        base.OnPointerExit(eventData);
    }

    public void SetPrice(int price)
    {
        Price = price;
        TMP_Price.text = "<sprite=0>" + Price.ToString();
        // Unlike ChangePrice, this also resets the label colour to black.
        TMP_Price.color = Color.black;
    }

    public void SetLevel(int level, Sprite sprite)
    {
        guaranteeLevel = level;
        Image_CardPack.sprite = sprite;
    }

    public void ChangePrice(int price)
    {
        // Adds a delta, e.g. Price 50 with ChangePrice(10) becomes 60; a negative value lowers it.
        Price += price;
        TMP_Price.text = "<sprite=0>" + Price.ToString();
    }

    IEnumerator HoverTimer()
    {
        frogStateChanged = false;
        yield return new WaitForSeconds(hoverTime);
        // The flag stops a second state change within one hover; exit clears it for the next
        // hover.
        if (!frogStateChanged)
        {
            Shop_SharedItem.instance.ChangeFrogState("CardPackHover");
            frogStateChanged = true;
        }
        
        hoverCoroutine = null;
    }
}
