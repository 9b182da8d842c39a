/*
 * Shows whether a card can be sold or discarded. SetData caches the localized reason strings on
 * its first call, stores the card and the land flag, then refreshes the view. The sign of
 * sellPriceInGame decides between the price display and a reason text. The move and discard
 * objects are updated only for land items.
 */
using Common;
using DG.Tweening;
using FMODUnity;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class FastDiscardAndSell : MonoBehaviour
{
    [Header("引用")]
    public Button Btn_FastDiscard;
    public Button Btn_FastSell;
    public TextMeshProUGUI TMP_SellPrice;
    public GameObject CannotSell;
    public GameObject Sell;
    public GameObject CannotMove;
    public GameObject Discard;
    public TextMeshProUGUI TMP_CannotSell;
    [Header("本地化")]
    public UnityEngine.Localization.LocalizedString LocalStr_CannotSell;
    [Header("本地化")]
    public UnityEngine.Localization.LocalizedString LocalStr_OriginDeck;
    [Header("本地化")]
    public UnityEngine.Localization.LocalizedString LocalStr_Harsh;
    private string str_CannotSell;
    private string str_OriginDeck;
    private string str_Harsh;
    private CardInfo _card;
    private bool hasInit = false;
    private bool _isLandItem;
    /// <summary>
    /// Each string is read once and then reused for every later SetData call, because hasInit is
    /// never cleared.
    /// </summary>
    private void Init()
    {
        hasInit = true;
        str_CannotSell = LocalStr_CannotSell.GetLocalizedString();
        str_OriginDeck = LocalStr_OriginDeck.GetLocalizedString();
        str_Harsh = LocalStr_Harsh.GetLocalizedString();
    }

    public void SetData(CardInfo card, bool isLandItem = false)
    {
        if (!hasInit)
            Init();
        _card = card;
        _isLandItem = isLandItem;
        UpdateView();
    }
    private void UpdateView()
    {
        // Zero still counts as sellable. Any negative price hides the price and shows CannotSell.
        // For example, -2 selects the origin-deck text. A negative value other than -1, -2 or -3
        // leaves TMP_CannotSell with whatever text it last held.
        bool canSell = _card.sellPriceInGame >= 0;
        CannotSell.SetActive(!canSell);
        Sell.SetActive(canSell);
        if (canSell)
        {
            TMP_SellPrice.text = string.Format("{0}<sprite=0>",_card.sellPriceInGame);
        }
        else
        {
            TMP_SellPrice.text = "";
            switch (_card.sellPriceInGame)
            {
                case -1:
                    TMP_CannotSell.text = str_CannotSell;
                    break;
                case -2:
                    TMP_CannotSell.text = str_OriginDeck;
                    break;
                case -3:
                    TMP_CannotSell.text = str_Harsh;
                    break;
            }
        }
        // For non-land items, CannotMove and Discard keep whatever active state they already had.
        if (!_isLandItem)
            return;
        // When the card's CannotMove flag is true, the CannotMove object is shown and Discard is
        // hidden; when false, the reverse.
        bool canMove = _card.CannotMove;
        CannotMove.SetActive(canMove);
        Discard.SetActive(!canMove);
    }
}
