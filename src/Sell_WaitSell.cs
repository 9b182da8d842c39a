/*
 * One row of the waiting-to-sell list, showing a card's name, time label, price and level art,
 * plus a stack count for derivative cards. Delete asks SellManager to drop the card from the wait
 * list. Destroy removes the GameObject outright, unlike the pooled bag rows. SetDerivative
 * overwrites the shown count.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Sell_WaitSell : MonoBehaviour
{
    public CardInfo Card;
    public WaitCardIdentifier Identifier;

    [Header("引用")]
    public Image Image_NameBG;
    public TextMeshProUGUI TMP_TimeLabel;
    public TextMeshProUGUI TMP_Name;
    public TextMeshProUGUI TMP_Price;
    [Header("衍生物")]
    public GameObject GO_DerivativeCount;
    public TextMeshProUGUI TMP_DerivativeCount; // 背包中的额外元素
    public int DerivativeCount = 0;
    public void Init(CardInfo card, WaitCardIdentifier identifier)
    {
        Card = card;
        Identifier = identifier;

        SetDerivativeData();
        UpdateView();
    }

    private void UpdateView()
    {
        TMP_Name.text = Card.Name;
        TMP_TimeLabel.text = Card.TimeLabel.ToString();
        TMP_Price.text = Card.SellPrice.ToString();
        // Level is a 1-based index into WaitSell_NameBG.
        Image_NameBG.sprite = SellManager.instance.WaitSell_NameBG[Card.Level - 1];
    }

    /// <summary>
    /// 从待出售移出
    /// </summary>
    public void Delete()
    {
        // Only asks SellManager to remove the card; this row does not destroy itself here.
        SellManager.instance.RemoveSellWaitCard(Card, false);
    }

    public void Destroy()
    {
        // With a GameObject argument, this resolves to the static UnityEngine.Object.Destroy
        // rather than recursing into this method.
        Destroy(gameObject);
    }

    public bool isDerivative => Card.Category == "Derivative";
    public void SetDerivativeData()
    {
        GO_DerivativeCount.SetActive(isDerivative);
        GetComponent<RectTransform>().sizeDelta = isDerivative?new Vector2(100, 158):new Vector2(100, 100);
        if (!isDerivative)
            return;
        // Shows one until SetDerivative replaces the count.
        DerivativeCount = 1;
        UpdateDerivativeData();
    }
    private void UpdateDerivativeData()
    {
        TMP_DerivativeCount.text = $"×{DerivativeCount}";
    }

    public void SetDerivative(int num)
    {
        DerivativeCount = num;
        UpdateDerivativeData();
    }
}
