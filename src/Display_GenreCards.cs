/*
 * Shows a row of genre cards that swaps between card groups with a slide-out, slide-in animation.
 * The card data in AllCards is resolved once through DataManager. ChangeToIndex then slides the
 * row to GoalX, swaps each Genre_Card's data at the midpoint and slides it back to 0. Init parks
 * the row at -GoalX with a group loaded so OriginAni can slide it in, and the detail methods drive
 * one shared Disp_Card popup.
 */
using DG.Tweening;
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One group per genre; InitCards reads each entry's ID and replaces the entry with DataManager's
/// card.
/// </summary>
[Serializable]
public class GenreCardList
{
    public List<CardInfo> Cards = new List<CardInfo>();
}
public class Display_GenreCards : MonoBehaviour
{
    [Header("数据")]
    public List<GenreCardList> AllCards;
    public Genre_Card[] CardList;

    public RectTransform RectTransform;
    public float GoalX;
    public float Duration;

    Sequence seq;
    private bool hasInit = false;

    public Disp_Card CardDisplay;
    // Start is called before the first frame update
    public void Start()
    {
        InitCards();
    }

    private void InitCards() 
    {
        // The flag keeps the lookup to a single pass whether Start or Init runs first.
        if (hasInit) 
        {
            return;
        }
        for (int i = 0; i < AllCards.Count; i++)
        {
            for (int j = 0; j < AllCards[i].Cards.Count; j++)
            {
                AllCards[i].Cards[j] = DataManager.instance.GetCardByID(AllCards[i].Cards[j].ID, true);
            }
        }
        hasInit = true;
    }

    /// <summary>
    /// 切换到index
    /// </summary>
    /// <param name="index"></param>
    public void ChangeToIndex(int index)
    {
        if (seq != null && seq.IsActive())
        {
            seq.Kill(false);
        }

        seq = DOTween.Sequence();
        // OnLeaveFinish fires when the first half ends and jumps the row to -GoalX, so the second
        // half slides in from the other side. With GoalX 800, the row goes 0 to 800, jumps to
        // -800, then returns to 0. If the sequence is killed before that point, the data swap is
        // skipped.
        seq.Append(RectTransform.DOAnchorPosX(GoalX, Duration / 2).OnComplete(() => OnLeaveFinish(index)));
        seq.Append(RectTransform.DOAnchorPosX(0, Duration / 2));

    }

    private void OnLeaveFinish(int index)
    {
        RectTransform.anchoredPosition = new Vector2(-GoalX, 0);
        for (int i = 0; i < CardList.Length; i++)
        {
            // Each Genre_Card takes the card at the same position, so every group needs at least
            // CardList.Length cards.
            CardList[i].SetData(AllCards[index].Cards[i]);
        }
    }
    public void Init(int index)
    {
        if (!hasInit) 
        {        
            InitCards();        
        }

        RectTransform.anchoredPosition = new Vector2(-GoalX, 0);
        for (int i = 0; i < CardList.Length; i++)
        {
            CardList[i].SetData(AllCards[index].Cards[i]);
        }
    }

    public void OriginAni()
    {
        RectTransform.DOAnchorPosX(0, Duration / 2);
    }

    public void ShowCardDetail(CardInfo card, Vector2 pos)
    {
        CardDisplay.UpdateView(card);
        CardDisplay.transform.position = pos;
        CardDisplay.Appear(0);
    }

    public void CloseDetail()
    {
        CardDisplay.Disappear();
    }
}
