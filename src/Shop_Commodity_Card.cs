/*
 * A shop slot that sells one card. SetCard fills the hanging art, name and display, and by default
 * prices the card by level through Shop_SharedItem. Purchase blocks a second buy and rejects short
 * money unless the card is free. It then marks the slot sold, adds a fresh copy of the card by ID
 * to the bag, and leaves the charge to base.Purchase. Hover plays a sound and shows the sub-card,
 * and UpdatePrice shows a free tip for zero-priced cards.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using FMODUnity;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using TMPro;
using UnityEngine.UI;

public class Shop_Commodity_Card : Shop_Commodity_MouseRotate
{
    [Header("Card Var")] public Disp_Card CardDisplay;

    public CardInfo Card;

    public GameObject[] PurchaseNeedDisactive;

    public Shop_Generate Generater;
    public Image CardHanging;

    public GameObject GO_FreeTip;

    public bool IsPurchased = false;

    public void SetCard(CardInfo card, bool ResetPrice = true)
    {
        // Card.Level is 1-based: level 1 uses CardHanging[0].
        CardHanging.sprite = Generater.CardHanging[card.Level - 1];
        IsPurchased = false;
        Card = card;
        Name = card.Name;
        rectTransform.gameObject.SetActive(true);
        // Passing false keeps the current Price instead of the level price.
        if (ResetPrice)
        {
            Price = Shop_SharedItem.instance.GetCardPrice(Card.Level);
        }
        UpdatePrice();
        CardDisplay.UpdateView(Card);
        CardDisplay.SubCardDisappear();
        foreach (GameObject go in PurchaseNeedDisactive)
        {
            go.SetActive(true);
        }
    }

    public override void SetPrice()
    {
        Price = Shop_SharedItem.instance.GetCardPrice(Card.Level);
        UpdatePrice();
    }

    public override void Purchase()
    {
        if (IsPurchased) return;
        // Free cards skip the money check even when money is short.
        if (GameFlowManager.instance.Money < Price && Price > 0)
        {
            CannotAffordMoney();
            return;
        }
        RuntimeManager.PlayOneShot("event:/Pack/TakeCard");
        IsPurchased = true;

        DisplaySellOut();

        // The bag receives the card looked up by ID in DataManager, not the CardInfo stored on
        // this slot.
        BagManager.Instance.AddCard(DataManager.instance.GetCardByID(Card.ID), 1);

        GO_FreeTip.SetActive(false);

        base.Purchase();
    }

    public void DisplaySellOut()
    {
        TMP_Price.text = "<size=90>" + Shop_SharedItem.instance.Str_SoldOut + "</size>";
        rectTransform.gameObject.SetActive(false);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Purchased cards ignore hover, but exit still runs below so any scale or sub-card left
        // from before the sale is reset.
        if (!Shop_SharedItem.instance.CanInteract || IsPurchased)
        {
            return;
        }
        RuntimeManager.PlayOneShot("event:/Pack/Choice_Card_MouseEnter");
        base.OnPointerEnter(eventData);
        CardDisplay.SubCardAppear();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (!Shop_SharedItem.instance.CanInteract)
        {
            return;
        }
        base.OnPointerExit(eventData);
        CardDisplay.SubCardDisappear();
    }
    public override void UpdatePrice()
    {
        TMP_Price.text = "<sprite=0>" + Price.ToString();
        // The free tip needs a zero price and the card art active; after DisplaySellOut hides the
        // art it stays off.
        GO_FreeTip.SetActive(Price == 0 && rectTransform.gameObject.activeInHierarchy);
    }
}
