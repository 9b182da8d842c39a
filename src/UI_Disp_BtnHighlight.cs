/*
 * Swaps this Image to a highlight sprite while the pointer is over it and back to the sprite it
 * had in Start when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_Disp_BtnHighlight : MonoBehaviour ,IPointerEnterHandler,IPointerExitHandler
{
    public Sprite Highlight;
    private Sprite _originSprite;

    private Image _image;
    void Start()
    {
        _image = GetComponent<Image>();
        _originSprite = GetComponent<Image>().sprite;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _image.sprite = Highlight;
        // SetNativeSize lets the two sprites differ in size, the rect following each one.
        _image.SetNativeSize();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _image.sprite = _originSprite;
        _image.SetNativeSize();
    }
}
