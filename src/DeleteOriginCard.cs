/*
 * Lets the player pick a set number of original-deck cards from the bag and the discard pile, and
 * remove them. Each time the panel is enabled, UpdateView builds one Disp_OriginCard per
 * qualifying card. Each display reports clicks back through Choose and Cancel, which keep
 * NowChosenNum and WaitForDeleteOriginCards in step. Btn_Confirm is enabled only at exactly
 * NeedDeleteNum picks. Confirm deletes the picks from their source, destroys every display and
 * hides the panel.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DeleteOriginCard : MonoBehaviour
{
    public Transform OriginCardParent;
    public Disp_OriginCard Prefab_OriginCard;
    
    /// <summary>
    /// Holds every display built by UpdateView; only Confirm empties it.
    /// </summary>
    public List<Disp_OriginCard> OriginCards=new List<Disp_OriginCard>();

    public int NowChosenNum=0;
    public int NeedDeleteNum=1;
    public Button Btn_Confirm;
    public List<Disp_OriginCard> WaitForDeleteOriginCards = new List<Disp_OriginCard>();

    private void OnEnable()
    {
        WaitForDeleteOriginCards.Clear();
        UpdateView();
    }

    public void UpdateView()
    {
        NowChosenNum = 0;
        //卡包里的原始卡牌
        foreach (var cardInfo in BagManager.Instance.allCardsInBag)
        {
            if (DataManager.instance.OriginDeckData.IsOriginCard(cardInfo.ID))
            {
                Disp_OriginCard nowOriginCard = Instantiate(Prefab_OriginCard, OriginCardParent);
                nowOriginCard.SetData(cardInfo);
                // Origin 1 marks a bag card; Disp_OriginCard.Delete sends any other value to the
                // discard pile.
                nowOriginCard.Origin = 1;
                nowOriginCard.Parent = this;
                OriginCards.Add(nowOriginCard);
            }
        }
        
        //弃牌堆里的原始卡牌
        foreach (var cardInfo in CardManager.Instance.DiscardCards)
        {
            if (DataManager.instance.OriginDeckData.IsOriginCard(cardInfo.ID))
            {
                Disp_OriginCard nowOriginCard = Instantiate(Prefab_OriginCard, OriginCardParent);
                nowOriginCard.SetData(cardInfo);
                nowOriginCard.Origin = 2;
                nowOriginCard.Parent = this;
                OriginCards.Add(nowOriginCard);
            }
        }
        
    }

    public bool Choose(Disp_OriginCard originCard)
    {
        // At the limit the oldest pick is dropped first: with NeedDeleteNum 1, picking A then B
        // deselects A, whose Cancel brings the count to 0 before B raises it back to 1.
        if (NowChosenNum >= NeedDeleteNum)
        {
            WaitForDeleteOriginCards[0].ChangeChosenState(false);
        }

        NowChosenNum++;
        Btn_Confirm.interactable = NowChosenNum == NeedDeleteNum;
        WaitForDeleteOriginCards.Add(originCard);
        return true;
    }

    public void Cancel(Disp_OriginCard originCard)
    {
        if (WaitForDeleteOriginCards.Contains(originCard))
        {
            NowChosenNum--;
            Btn_Confirm.interactable = false;
            WaitForDeleteOriginCards.Remove(originCard);
        }
    }

    public void Confirm()
    {
        for (int i = WaitForDeleteOriginCards.Count - 1; i >= 0; i--)
        {
            WaitForDeleteOriginCards[i].Delete();
        }

        // Every display goes, chosen or not, so reopening the panel rebuilds it from the updated
        // bag and discard pile.
        for (int i = OriginCards.Count - 1; i >= 0; i--)
        {
            Destroy(OriginCards[i].gameObject);
        }
        
        OriginCards.Clear();
        
        gameObject.SetActive(false);
    }
}
