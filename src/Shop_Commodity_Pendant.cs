/*
 * A shop slot that sells one pendant. SetPendant shows the art by ID at native size, copies the
 * name, and by default prices the pendant by level. Purchase blocks a second buy and rejects short
 * money unless the pendant is free. It then sets the shop character's state and marks the slot
 * sold. Next it hands the pendant to PendantManager and leaves the charge to base.Purchase. Hover
 * shows the pendant detail at DetailOffset and starts a timer that sets a hover state once after
 * hoverTime; exit cancels it.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Shop_Commodity_Pendant : Shop_Commodity_MouseRotate
{
    [Header("挂件")] public PendantInfo Pendant;

    [Tooltip("生成器")] public Shop_Generate Generater;

    public Image PendantPicture;

    public Vector3 DetailOffset;

    public GameObject GO_FreeTip;
    public bool IsPurchased = false;
    
    [SerializeField] private float hoverTime = 0.5f;
    private Coroutine hoverCoroutine;
    private bool frogStateChanged = false;

    public void SetPendant(PendantInfo pendant, bool setPrice = true)
    {
        rectTransform.gameObject.SetActive(true);
        PendantPicture.sprite = ImageManager.instance.GetPictureByID(pendant.ID);
        // Native size makes the image match the sprite's pixel size, since pendant art varies.
        PendantPicture.SetNativeSize();
        IsPurchased = false;
        this.Pendant = pendant;
        Name = pendant.Name;
        // Passing false keeps the current Price instead of the level price.
        if (setPrice)
        {
            Price = Shop_SharedItem.instance.GetPendantPrice(pendant.Level);
        }
        UpdatePrice();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Purchased pendants ignore hover, so no detail or hover state is shown for a sold slot.
        if (!Shop_SharedItem.instance.CanInteract || IsPurchased)
        {
            return;
        }

        if (hoverCoroutine == null)
        {
            hoverCoroutine = StartCoroutine(HoverTimer());
        }
        
        RuntimeManager.PlayOneShot("event:/Shop/Pendant_Hover");

        base.OnPointerEnter(eventData);

        // Detail appears at the slot position shifted by DetailOffset.
        PendantManager.instance.DisplayPendantDetail(Pendant, transform.position + DetailOffset);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (!Shop_SharedItem.instance.CanInteract)
        {
            return;
        }

        if (hoverCoroutine != null)
        {
            StopCoroutine(hoverCoroutine);
            hoverCoroutine = null;
        }
        frogStateChanged = false;
        
        base.OnPointerExit(eventData);

        PendantManager.instance.CloseDisplayPendantDetail();
    }

    public override void Purchase()
    {
        if (IsPurchased) return;
        // Free pendants skip the money check.
        if (GameFlowManager.instance.Money < Price && Price > 0)
        {
            CannotAffordMoney();
            return;
        }
        RuntimeManager.PlayOneShot("event:/Pack/TakePendant");

        Shop_SharedItem.instance.ChangeFrogState("PendantBuy");

        IsPurchased = true;
        // Showing sold out hides the art, which keeps the free tip off in any later UpdatePrice.
        DisplaySellOut();
        //Gain
        PendantManager.instance.AddPendant(Pendant);

        GO_FreeTip.SetActive(false);
        
        base.Purchase();
    }

    public void DisplaySellOut()
    {
        TMP_Price.text = "<size=90>" + Shop_SharedItem.instance.Str_SoldOut + "</size>";
        rectTransform.gameObject.SetActive(false);
    }

    private IEnumerator HoverTimer()
    {
        frogStateChanged = false;
        yield return new WaitForSeconds(hoverTime);
        if (!frogStateChanged)
        {
            Shop_SharedItem.instance.ChangeFrogState("PendantHover");
            frogStateChanged = true;
        }
        
        hoverCoroutine = null;
    }

    public override void UpdatePrice()
    {
        TMP_Price.text = "<sprite=0>" + Price.ToString();
        // The free tip needs a zero price and the art active.
        GO_FreeTip.SetActive(Price == 0 && rectTransform.gameObject.activeInHierarchy);
    }

    public override void SetPrice()
    {
        // Replaces any price kept by SetPendant(…, false) with the level price.
        Price = Shop_SharedItem.instance.GetPendantPrice(Pendant.Level);
        UpdatePrice();
    }
}
