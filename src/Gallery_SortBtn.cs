/*
 * Draws one sort button and forwards clicks to the gallery manager's ChangeSort with this button's
 * sortName, which must match a key that the current page's Sort handles.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Gallery_SortBtn : MonoBehaviour, IPointerClickHandler
{
    public GameObject Btn;
    public string sortName;
    public Image Image_Frame;
    public Image Image_Triangle;
    public TextMeshProUGUI TMP_Name;
    public Sprite Sprite_Frame_Green;
    public Sprite Sprite_Frame_Yellow;
    public Sprite Sprite_Triangle_Green;
    public Sprite Sprite_Triangle_Yellow;

    public Color TextColor_Green;
    public Color TextColor_Yellow;
    public void Set(bool isChoose, bool nextAscending)
    {
        if (isChoose)
        {
            Image_Frame.sprite = Sprite_Frame_Yellow;
            Image_Triangle.sprite = Sprite_Triangle_Yellow;
            TMP_Name.color = TextColor_Yellow;
            // nextAscending is the direction the next click will sort in, because the handler
            // flips its flag before calling; a chosen button turns the triangle to 0 degrees for
            // ascending and 180 for descending.
            Image_Triangle.transform.rotation = nextAscending ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(0, 0, 180);
        }
        else
        {
            Image_Frame.sprite = Sprite_Frame_Green;
            Image_Triangle.sprite = Sprite_Triangle_Green;
            TMP_Name.color = TextColor_Green;
            // Unchosen buttons use the opposite rotation for the same flag.
            Image_Triangle.transform.rotation = nextAscending ? Quaternion.Euler(0, 0, 180) : Quaternion.Euler(0, 0, 0);
        }
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        GalleryManager.instance.ChangeSort(sortName);
    }
}
