/*
 * Preview screen that steps through the card collection and shows one card at a time. Awake loads
 * the character sprite labels, and Start records the card count and shows the card at Index.
 * Previous and Next wrap around, and a card can also be chosen by ID.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Test_Local_Card : MonoBehaviour
{
    public Drag_HandCard HandCard;
    public Drag_LandItem LandItem;
    public int Index;
    public TMP_InputField InputField;
    public TextMeshProUGUI TMP_ID;
    public Button Btn_ApplyItem;
    private int cardNum;

    void Awake()
    {
        AddressableAssetManager.instance.LoadSpritesByLabels(new[] { "Character-StrongGrow", "Character-All", "Character-Animal", "Character-Blood" }, true);
    }

    void Start()
    {
        // The count is read only once, so cards added to the collection later are not reachable by
        // Previous and Next.
        cardNum = DataManager.instance._cardCollection.Cards.Count;
        SetCard(DataManager.instance._cardCollection.Cards[Index]);
    }

    public void SetCard(CardInfo card)
    {
        // The apply button is enabled only for Item cards, which matches the check in ApplyToLand.
        Btn_ApplyItem.interactable = card.Category == "Item";
        TMP_ID.text = card.ID;
        HandCard.thisCardInfo = card;
        HandCard.UpdateView();
        HandCard.Disp_Card.SubCardAppear();
    }

    public void Larger()
    {
        HandCard.AniLarger();
    }

    public void Smaller()
    {
        HandCard.AniSmaller();
    }

    public void Previous()
    {
        if (Index <= 0)
            Index = cardNum - 1;
        else
            Index--;
        SetCard(DataManager.instance._cardCollection.Cards[Index]);
    }

    public void Next()
    {
        // Index wraps around. With 5 cards, Next from 4 goes to 0, and Previous from 0 goes to 4.
        Index = (Index + 1) % cardNum;
        SetCard(DataManager.instance._cardCollection.Cards[Index]);
    }

    public void ApplyToLand()
    {
        if (HandCard.thisCardInfo.Category == "Item")
        {
            LandItem.SetData(LandItem.ParentLand, new Vector2(0, 2.22f), HandCard.thisCardInfo);
        }
    }

    /// <summary>
    /// 显示对应array的卡片
    /// </summary>
    public void OnShowcardClick()
    {
        CardInfo card = DataManager.instance.GetCardByID(InputField.text, false);

        // An unknown ID makes IndexOf return -1, and nothing is displayed. Next then continues
        // from index 0.
        Index = DataManager.instance._cardCollection.Cards.IndexOf(card);
        if(card != null )
        {
            SetCard(card);
        }
    }
}
