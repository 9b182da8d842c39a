/*
 * One selectable card in the deletion panel. A click toggles its chosen state through the owning
 * DeleteOriginCard, which may also deselect it when another card takes its slot. Hovering shows or
 * hides the card's sub-card, and Delete removes the card from the bag or the discard pile
 * according to Origin.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Disp_OriginCard : MonoBehaviour,IPointerClickHandler
,IPointerEnterHandler,IPointerExitHandler
{
    public CardInfo thisCardInfo;

    public int Origin;
    public DeleteOriginCard Parent;

    [Header("Set")] 
    public Disp_Card Disp_Card;

    public GameObject Chosen_Outline;
    
    public void SetData(CardInfo cardInfo)
    {
        thisCardInfo = cardInfo;
        UpdateView();
    }

    public void UpdateView()
    {
        Disp_Card.UpdateView(thisCardInfo, false);
        Disp_Card.SubCardDisappear();
    }

    public void Destroy()
    {
        Destroy(this.gameObject);
    }

    public void Delete()
    {
        if (Origin == 1)
        {
            BagManager.Instance.DeleteBagCard(thisCardInfo);
        }
        else
        {
            CardManager.Instance.DeleteDiscardCard(thisCardInfo);
        }
    }
    
    private bool isChosen = false;
    public void OnPointerClick(PointerEventData eventData)
    {
        ChangeChosenState(!isChosen);
    }

    public void ChangeChosenState(bool chosen)
    {
        
        //可选中时
        if (chosen)
        {
            //Parent同意选中
            if (Parent.Choose(this))
            {
                isChosen = true;
                Chosen_Outline.SetActive(true);
            }
        }
        //不可选中时
        else
        {
            // Cancel ignores cards it never recorded, so deselecting works even after the parent
            // has already dropped this card.
            Parent.Cancel(this);
            Chosen_Outline.SetActive(false);
            isChosen = false;
        }
    }
    // 鼠标进入时调用
    public void OnPointerEnter(PointerEventData eventData)
    {
        Disp_Card.SubCardAppear();
    }

    // 鼠标离开时调用
    public void OnPointerExit(PointerEventData eventData)
    {
        Disp_Card.SubCardDisappear();
    }

}
