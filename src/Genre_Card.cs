using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A card shown for a genre on the character page: its picture, and its card detail while the
/// pointer is over it.
/// </summary>
public class Genre_Card : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public CardInfo thisCardInfo;

    [Header("引用")]
    public Image Image_Pic;
    [Tooltip("不填则取父物体上的Display_GenreCards")] public Display_GenreCards GenreCards;
    [Tooltip("详情相对卡牌的偏移")] public Vector2 DetailOffset;

    void Awake()
    {
        if (GenreCards == null)
            GenreCards = GetComponentInParent<Display_GenreCards>();
    }

    public void SetData(CardInfo card)
    {
        thisCardInfo = card;
        Image_Pic.sprite = ImageManager.instance.GetPictureByID(card.ID);
        Image_Pic.SetNativeSize();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (thisCardInfo == null)
            return;
        GenreCards.ShowCardDetail(thisCardInfo, (Vector2)transform.position + DetailOffset);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (thisCardInfo == null)
            return;
        GenreCards.CloseDetail();
    }
}
