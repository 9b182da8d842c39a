/*
 * One card row in the sell bag. Init caches the text colours and fills in name, price and category
 * art. Pointer enter and exit scale the row and show or hide a pooled Disp_Card preview. Row
 * clicks and toggle clicks both go through OnClick, which flips IsWaitForSell and adds the card to
 * SellManager's wait list or removes it. Cards with Category "Derivative" are stacks:
 * DerivativeCount is how many are in the bag and WaitSellDerivativeCount how many are queued.
 * UpdateDerivativeData keeps the selected state in step with the queued count.
 */
using DG.Tweening;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.UI;


public class Sell_Card : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public CardInfo Card;
    public int Index;
    public bool IsWaitForSell = false;
    /// <summary>
    /// Original cards can be sold only in endless mode, and CannotSell blocks any card.
    /// </summary>
    private bool CanSell => (!Card.IsOriginCard || GameFlowManager.instance.isEndlessMode) && !Card.CannotSell;
    [Header("引用")]
    public Image Image_TypeBG;
    public Image Image_NameBG;
    public TextMeshProUGUI TMP_Type;
    public TextMeshProUGUI TMP_TimeLabel;
    public TextMeshProUGUI TMP_Name;
    public TextMeshProUGUI TMP_Price;
    public GameObject ChosenBG;
    public Toggle Toggle_Choose;
    public Color ChosenColor;
    public LocalizedString LocalizedStr_CannotSell;
    private string Str_CannotSell;

    private Disp_Card CardDisp;
    public Transform Pivot_CardDisp;
    private Color Color_Type;
    private Color Color_Name;
    private Color Color_TimeLabel;
    private Color Color_Price;

    private Sequence seq_Card;
    public float cardDuration;
    [Header("衍生物")]
    public GameObject GO_DerivativeCount;
    public TextMeshProUGUI TMP_DerivativeCount; // 背包中的额外元素
    public TextMeshProUGUI TMP_WaitSellDerivativeCount;
    public int DerivativeCount = 0;
    public int WaitSellDerivativeCount = 0;
    public void Init(CardInfo card, int index)
    {
        Str_CannotSell = LocalizedStr_CannotSell.GetLocalizedString();
        Card = card;
        Index = index;
        // These cached colours are what UpdateSellDisplay restores on unselect, so Init must run
        // before any sell state change.
        Color_Type = TMP_Type.color;
        Color_Name = TMP_Name.color;
        Color_TimeLabel = TMP_TimeLabel.color;
        Color_Price = TMP_Price.color;
        Toggle_Choose.gameObject.SetActive(CanSell);
        SetDerivativeData();
        UpdateView();
    }
    private void UpdateView()
    {
        // Category must name a CardCategory value or Enum.Parse throws; the resulting integer
        // indexes both CategoryDic and SellBag_TypeBG.
        int CategoryIndex = (int)System.Enum.Parse(typeof(CardCategory), Card.Category);
        TMP_Type.text = ImageManager.instance.CategoryDic[CategoryIndex];
        TMP_Name.text = Card.Name;
        TMP_TimeLabel.text = Card.TimeLabel.ToString();
        TMP_Price.text = CanSell ? Card.SellPrice.ToString() : Str_CannotSell;
        Image_TypeBG.sprite = SellManager.instance.SellBag_TypeBG[CategoryIndex];
        // Level is 1-based: level 1 uses sprite 0.
        Image_NameBG.sprite = SellManager.instance.SellBag_NameBG[Card.Level - 1];
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnEnter();
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        OnExit();
    }

    public bool isDerivative => Card.Category == "Derivative";
    public void SetDerivativeData()
    {
        GO_DerivativeCount.SetActive(isDerivative);
        // Derivative rows are taller (165 against 98) to make room for the count widget.
        GetComponent<RectTransform>().sizeDelta = isDerivative ? new Vector2(100, 165) : new Vector2(100, 98);

        if (!isDerivative)
            return;
        // A new derivative row holds one item with none queued.
        DerivativeCount = 1;
        WaitSellDerivativeCount = 0;
        UpdateDerivativeData();
    }
    /// <summary>
    /// After a sale (bySell) the row just drops to unselected without calling SellManager.
    /// Otherwise a queued count of zero unselects the row and a positive count selects it.
    /// </summary>
    private void UpdateDerivativeData(bool bySell = false)
    {
        UpdateDerivativeDisplay();
        if (bySell)
        {
            ChangeSellState(false);
            return;
        }
        
        if( WaitSellDerivativeCount == 0 )
        {
            // Removes the card only if it is currently waiting, so an unselected row triggers no
            // removal.
            if (IsWaitForSell)
                SellManager.instance.RemoveSellWaitCard(Card, true);
            ChangeSellState(false);
        } else if( 0 < WaitSellDerivativeCount )
        {
            ChangeSellState(true);
        }
    }
    private void UpdateDerivativeDisplay()
    {
        TMP_DerivativeCount.text = $"×{DerivativeCount}";
        TMP_WaitSellDerivativeCount.text = $"{WaitSellDerivativeCount}";
    }

    /// <summary>
    /// Changes only the stack size; the queued count is kept, and UpdateDerivativeData reselects or
    /// unselects from it.
    /// </summary>
    public void AddDerivative(int num=1)
    {
        DerivativeCount += num;
        UpdateDerivativeData();
    }
    public void RemoveDerivative(int num=1)
    {
        DerivativeCount -= num;
        UpdateDerivativeData();
    }
    public void SellDerivative(int num=1)
    {
        DerivativeCount -= num;
        WaitSellDerivativeCount = 0;
        UpdateDerivativeData(true);
    }


    /// <summary>
    /// 设置存在扩展物可出售
    /// </summary>
    public void AllDerivativeWaitSell(bool sellState)
    {
        if(sellState)
            WaitSellDerivativeCount = DerivativeCount;
        else
            WaitSellDerivativeCount = 0;
        UpdateDerivativeData();
    }
    /// <summary>
    /// 可出售衍生物增加
    /// </summary>
    public void AddDerivativeWaitSell()
    {
        // The clamp caps the queue at the stack: with 3 in the bag and 3 queued, another add stays
        // at 3 but still resends the count to SellManager.
        WaitSellDerivativeCount = Mathf.Clamp(WaitSellDerivativeCount + 1, 0, DerivativeCount);
        SellManager.instance.AddSellWaitCard(Card, Index, WaitSellDerivativeCount);
        UpdateDerivativeData();
    }
    /// <summary>
    /// 可出售衍生物减少
    /// </summary>
    public void SubDerivativeWaitSell()
    {
        WaitSellDerivativeCount = Mathf.Clamp(WaitSellDerivativeCount-1, 0, DerivativeCount);
        // Only a positive count is resent; reaching zero is handled in UpdateDerivativeData, which
        // removes the card if it was waiting.
        if(WaitSellDerivativeCount>0) 
            SellManager.instance.AddSellWaitCard(Card, Index, WaitSellDerivativeCount);
        UpdateDerivativeData();
    }
    /// <summary>
    /// 卡包传入出售
    /// </summary>
    public void OnClick(bool sellState, bool needSFX = true)
    {
        // Does nothing when the state already matches or the card cannot be sold, so repeated
        // toggle events never register the card twice.
        if (IsWaitForSell == sellState || !CanSell) return;
        if (needSFX) RuntimeManager.PlayOneShot("event:/SellPage/SellPage_Toggle_Choose_Click");
        if (!sellState)
        {
            ChangeSellState(sellState);
            // IsWaitForSell is already false here, so clearing the queue makes
            // UpdateDerivativeData skip its own removal, leaving the single RemoveSellWaitCard
            // call below.
            if(isDerivative) AllDerivativeWaitSell(sellState);
            SellManager.instance.RemoveSellWaitCard(Card, true);
        }
        else
        {
            ChangeSellState(sellState);
            // Queues the whole stack before registering so SellManager receives the full count;
            // non-derivative cards send 0.
            if (isDerivative) AllDerivativeWaitSell(sellState);
            SellManager.instance.AddSellWaitCard(Card, Index, WaitSellDerivativeCount);
        }
    }
    private void OnEnter()
    {
        if (seq_Card != null && seq_Card.IsActive()) seq_Card.Kill();
        seq_Card = DOTween.Sequence();
        seq_Card.Append(transform.DOScale(1.03f, cardDuration).SetEase(Ease.InOutQuad));
        // The preview comes from a shared pool; OnExit hands this same instance back through
        // Disappear, so enter and exit must come in pairs.
        CardDisp = DisplayCardPool.Instance.GetFromPool();
        CardDisp.SetDataAppear(Pivot_CardDisp.position, Card, false);
    }
    private void OnExit()
    {
        if (seq_Card != null && seq_Card.IsActive()) seq_Card.Kill();
        seq_Card = DOTween.Sequence();
        seq_Card.Append(transform.DOScale(1f, cardDuration / 2f).SetEase(Ease.InOutQuad));
        CardDisp.Disappear(true);
    }
    public void CancelSell()
    {
        // Clears the flag and visuals without telling SellManager; for derivatives the queue then
        // resets, and UpdateDerivativeData skips removal because the flag is already false.
        IsWaitForSell = false;
        UpdateSellDisplay();
        if (isDerivative) AllDerivativeWaitSell(false);
    }
    public void ChangeSellState(bool sellState)
    {
        if (IsWaitForSell == sellState)
            return;
        IsWaitForSell = sellState;
        UpdateSellDisplay();
    }
    public void ResetState()
    {
        ChangeSellState(false);
    }
    
    private void UpdateSellDisplay()
    {
        ChosenBG.SetActive(IsWaitForSell);
        Toggle_Choose.isOn = IsWaitForSell;
        TMP_Name.color = IsWaitForSell ? ChosenColor : Color_Name;
        TMP_Type.color = IsWaitForSell ? ChosenColor : Color_Type;
        TMP_TimeLabel.color= IsWaitForSell ? ChosenColor : Color_TimeLabel;
        TMP_Price.color= IsWaitForSell ? ChosenColor : Color_Price;
    }

    public void Destroy(float delay = 0.5f)
    {
        // The row goes back to SellManager's pool after delay seconds, defaulting to 0.5, rather
        // than being destroyed.
        DOVirtual.DelayedCall(delay, () =>
        {
            SellManager.instance.ReturnBagCardToPool(this);
        });
    }

    /// <summary>
    /// 背包中直接点击卡牌可出售
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        // A click on the row body inverts the current selection.
        OnClick(!IsWaitForSell); 
    }
    /// <summary>
    /// 通过toggle点击可出售
    /// </summary>
    public void OnToggleClick(bool sellState)
    {
        OnClick(sellState);
    }
}
