/*
 * Wraps a Disp_Card for the discard screen. SetData stores the card and renders it with its sub
 * card hidden, and hovering shows or hides that sub card. A click made while CardManager is
 * choosing discards asks it to toggle this card's selection.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 用于弃牌界面的卡牌显示
/// </summary>
public class Disp_DiscardCard : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public CardInfo thisCardInfo;
    [Header("Set")] public Disp_Card Disp_Card;
    public GameObject Chosen_Outline;

    public void SetData(CardInfo cardInfo)
    {
        this.thisCardInfo = cardInfo;
        UpdateView();
    }

    public void UpdateView()
    {
        Disp_Card.UpdateView(thisCardInfo);
        // Disp_Card.UpdateView fades in any sub card, so it is hidden again here and appears only
        // on hover.
        Disp_Card.SubCardDisappear();
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if(CardManager.Instance.IsChoosingDiscardCard)
        {
            // The outline follows the returned flag, so CardManager decides whether this card
            // counts as chosen.
            bool result = CardManager.Instance.ChooseDiscardCard(this);
            if (result)
            {
                Chosen_Outline.SetActive(true);
            }
            else
            {
                Chosen_Outline.SetActive(false);
            }
        }
       
    }
    

    public void OnPointerEnter(PointerEventData eventData)
    {
        Disp_Card.SubCardAppear();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Disp_Card.SubCardDisappear();
    }
}
